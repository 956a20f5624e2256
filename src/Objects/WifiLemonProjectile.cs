/*
 * Glowing blue enemy shots that ignore Enemy and WiFuriousBoss. Detonate stops the shot, plays a
 * one-shot explosion whose last frame calls killObject, and doubles the light size. From then on,
 * intensity fades by 7% per update and collisions with objects and the hero are ignored, so an
 * exploding shot can't hit again. The arc variant adds gravity and horizontal drag after each base
 * update, and detonates itself when it meets the hero's shield.
 */
#region

using MelneTia.Core;
using MelneTia.Engine.Core.Objects;
using MelneTia.Objects.Enemies;
using MelneTia.Objects.Projectiles;
using MelneTia.Scenes;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Penumbra;

#endregion

namespace MelneTia.Objects
{
    internal class WifiLemonProjectile : AnimatedProjectile, ILightSource
    {
        private PointLight light = new PointLight();
        private bool _exploded;
        private float _lightIntensity = 1f;
        /// <summary>
        /// The light scale is this value times 5: 50 in flight and 100 after detonation.
        /// </summary>
        private int _lightSize = 10;

        public WifiLemonProjectile(Vector2 velocity)
            : base(Loader.LoadTexture("Enemies/bossWifi/projetil-roboteador"), velocity, 4, new Point(2, 2))
        {
            int width = animation.spriteSheet.Width/5;
            int height = animation.spriteSheet.Height/2;

            animation.AddAnimationC("fire", width, height, 5, 6, Animation.LoopType.InfiniteLoop, 0, 0, 0, 0);
            animation.AddAnimationC("explosion", width, height, 5, 6, Animation.LoopType.FixedLastFrame, 0, height, 0, 0,
                                    killObject);
            animation.SetAnimation("fire", false);

            setOrigin(0.5f, 0.5f);

            ignoredTypes.Add(typeof (Enemy));
            ignoredTypes.Add(typeof (WiFuriousBoss));
            agi = 4;
        }

        public override void Detonate()
        {
            animation.SetAnimation("explosion", false);
            _exploded = true;
            _lightSize = 20;
            velocity = Vector2.Zero;
        }

        public override void Update(GameTime gameTime)
        {
            if (_exploded)
            {
                // Geometric fade, for example 1 → 0.93 → 0.865, so the glow dies out over the
                // explosion frames.
                _lightIntensity = MathHelper.Lerp(_lightIntensity, 0, 0.07f);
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

        /// <summary>
        /// Public so it can serve as the explosion animation's end callback.
        /// </summary>
        public void killObject()
        {
            kill = true;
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
            if (!Sandbox.Self.EnableLighting) return;
            light.Intensity = _lightIntensity;
            light.Scale = new Vector2(_lightSize)*5;
            light.Position = Position;
        }

        #endregion
    }

    internal class WifiLemonArcProjectile : WifiLemonProjectile
    {
        /// <summary>
        /// Added to the vertical velocity once per update.
        /// </summary>
        public float Gravity = 0.05f;
        /// <summary>
        /// Fraction of horizontal speed removed each update, so an X velocity of 4 becomes 3.98.
        /// </summary>
        public float AirDrag = 0.005f;

        public WifiLemonArcProjectile(Vector2 velocity)
            : base(velocity)
        {
            agi = 4;
        }

        public override void Update(GameTime gameTime)
        {
            // The base update moves the shot first, so gravity and drag only affect the next step.
            base.Update(gameTime);
            velocity.Y += Gravity;
            velocity.X = MathHelper.Lerp(velocity.X, 0, AirDrag);
        }

        public override void OnCollideShield(Hero hero)
        {
            // Detonates first, so the shot is already exploded and stopped when the base shield
            // handling runs.
            Detonate();
            base.OnCollideShield(hero);
        }
    }
}
