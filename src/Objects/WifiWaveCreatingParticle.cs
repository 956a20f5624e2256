/*
 * A large boss shot that, on its first tile contact, lays a line of delayed WifiWaveAttack flames
 * along the arena floor on both sides of the impact. The _createdWave flag ensures only the first
 * tile contact spawns flames. Like the lemon shot, Detonate stops it, plays a one-shot explosion
 * whose last frame kills it, enlarges the light and fades it by 5% per update. After exploding, it
 * ignores collisions with objects and the hero.
 */
#region

using MelneTia.Core;
using MelneTia.Engine.Core.Objects;
using MelneTia.Engine.Tilemap;
using MelneTia.Objects.Enemies;
using MelneTia.Objects.Projectiles;
using MelneTia.Scenes;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Penumbra;

#endregion

namespace MelneTia.Objects
{
    internal class WifiWaveCreatingParticle : AnimatedProjectile, ILightSource
    {
        private Rectangle _arena;
        private bool _createdWave;
        /// <summary>
        /// Horizontal spacing between spawned flames. It must be positive, or the spawn loops never
        /// end.
        /// </summary>
        private int _waveDistance;
        /// <summary>
        /// Extra wait per flame. The flame at index i waits _waveDelay*i.
        /// </summary>
        private int _waveDelay;
        private bool _exploded;
        private int _lightSize = 20;
        private PointLight light = new PointLight();
        private float _lightIntensity = 1f;

        public WifiWaveCreatingParticle(Vector2 velocity, int waveDistance, int waveDelay, Rectangle arena)
            : base(Loader.LoadTexture("Enemies/bossWifi/big-projetill-roboteador-Sheet"), velocity, 4, new Point(2, 2))
        {
            _createdWave = false;
            _arena = arena;
            _waveDistance = waveDistance;
            _waveDelay = waveDelay;
            // The sheet is treated as 7 columns by 2 rows. Flight uses the first five frames of
            // row 0, and the explosion uses row 1.
            int width = animation.spriteSheet.Width/7;
            int height = animation.spriteSheet.Height/2;
            animation.AddAnimationC("fire", width, height, 5, 6, Animation.LoopType.InfiniteLoop, 0, 0, 0, 0);
            animation.AddAnimationC("explosion", width, height, 5, 6, Animation.LoopType.FixedLastFrame, 0, height, 0, 0,
                                    killObject);
            animation.SetAnimation("fire", false);

            setOrigin(0.5f, 0.5f);

            ignoredTypes.Add(typeof (Enemy));
            ignoredTypes.Add(typeof (WiFuriousBoss));
            agi = 8;
        }

        public override void Detonate()
        {
            animation.SetAnimation("explosion", false);
            _lightSize = 40;
            _exploded = true;
            velocity = Vector2.Zero;
        }

        public override void Update(GameTime gameTime)
        {
            if (_exploded)
            {
                _lightIntensity = MathHelper.Lerp(_lightIntensity, 0, 0.05f);
            }
            UpdateLight();
            base.Update(gameTime);
        }

        public override void OnCollide(Object2D otherObject)
        {
            if (_exploded) return;
            base.OnCollide(otherObject);
        }

        public override void OnCollideHero(Hero hero)
        {
            if (_exploded) return;
            base.OnCollideHero(hero);
        }

        public void killObject()
        {
            kill = true;
        }

        public override void OnCollide(Tile tile)
        {
            if (_createdWave) return;
            _createdWave = true;
            SoundManager.PlaySceneSoundFX("WifiFireWave");
            Controller.VibrateController(20);
            // For impact X 300, Left 100, spacing 60 and delay 10, flames go at 240, 180, 120 and
            // 60 with waits 0, 10, 20 and 30. The check happens before each step, so the last
            // flame can lie up to one spacing past the edge.
            float X = Position.X;
            int i = 0;
            while (X > _arena.Left)
            {
                X -= _waveDistance;
                // Placed at arena.Bottom. With the flame's bottom-center origin, it stands on the
                // floor line.
                Sandbox.Self.AddObject(new WifiWaveAttack(new Vector2(X, _arena.Bottom), _waveDelay*i));
                i++;
            }
            // The right side starts again from the impact point with a wait of 0, so the two
            // nearest flames go off together and the fire spreads outward in both directions.
            X = Position.X;
            i = 0;
            while (X < _arena.Right)
            {
                X += _waveDistance;
                Sandbox.Self.AddObject(new WifiWaveAttack(new Vector2(X, _arena.Bottom), _waveDelay*i));
                i++;
            }
            base.OnCollide(tile);
        }

        #region ILightSource Members

        public Light GetLight()
        {
            light.Color = new Color(60, 60, 255);
            light.Intensity = _lightIntensity;
            light.Scale = new Vector2(_lightSize)*5;
            light.Enabled = true;
            light.Position = Position;
            light.ShadowType = Sandbox.Self.shadowtype;
            light.Radius = 36;
            return light;
        }

        public void UpdateLight()
        {
            // With lighting off, the light keeps its last values.
            if (!Sandbox.Self.EnableLighting) return;
            light.Intensity = _lightIntensity;
            light.Scale = new Vector2(_lightSize)*5;
            light.Position = Position;
        }

        #endregion
    }
}
