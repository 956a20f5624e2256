/*
 * Implements a wall torch that sits behind a DisappearingTile and only counts as lit once that
 * tile has started to fade. A hero fireball lights it through Burn. Update advances a flicker
 * phase and pushes intensity, radius and position into a point light, whose full setup comes from
 * GetLight.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Penumbra;
using System;
using MelneTia.Core;
using MelneTia.Engine.Core;
using MelneTia.Engine.Core.Particles;
using MelneTia.Engine.Tilemap;
using MelneTia.Objects.Particles;
using MelneTia.Objects.Projectiles;
using MelneTia.Scenes;
using MelneTia.Engine.Core.Objects;

namespace MelneTia.Objects.GameObjects
{
    class FakeWallTorch : Object2D, ILightSource, IBurnable
    {
        private bool _isLit;
        private float intensity;
        private float radius;
        private float counter;
        private DisappearingTile t;
        Core.Animation animation;

        /// <summary>
        /// Reads as lit only while the flag is set and the tile at this cell has alpha below 1; the
        /// setter swaps the animation only on a real change.
        /// </summary>
        bool isLit
        {
            get
            {
                return _isLit && t.alpha < 1;
            }
            set
            {
                if (_isLit != value)
                {
                    _isLit = value;
                    animation.SetAnimation(value ? "lit" : "unlit", false);
                }
            }
        }

        PointLight light = new PointLight();

        public FakeWallTorch(Vector2 initialPosition, float intensity, float radius, bool isLit) : base(null)
        {
            Position = initialPosition;
            collidesWithSolid = false;
            this.intensity = intensity;
            this.radius = radius;
            lowPriority = true;
            // The cell is Position divided by 16 on each axis; layer 3 must hold a
            // DisappearingTile there, otherwise t is null and reading isLit throws.
            int Tilex = Position.intX() / 16;
            int Tiley = Position.intY() / 16;
            t = Sandbox.Self.tilemap.layerList[3].tiles[Tilex, Tiley] as DisappearingTile;
            animation = new Core.Animation(Loader.LoadTexture("Objects/torch", Loader.ContentGroup.LEVEL));
            animation.AddAnimationC("unlit", 32, 32, 1, 32, Core.Animation.LoopType.FixedLastFrame);
            animation.AddAnimationC("lit", 32, 32, 4, 6, Core.Animation.LoopType.InfiniteLoop, 32);
            animation.SetAnimation("unlit", false);
            ignoresCollision = true;
            collidesWithSolid = false;
            // Runs last because the setter uses the animation; since _isLit starts false, passing
            // false leaves the "unlit" animation set above.
            this.isLit = isLit;
        }

        public override void Initialize()
        {
            collisionBounds = new Rectangle(Position.intX(), Position.intY(), 32, 32);
        }

        public override void CalculateCollisionBounds()
        {
            collisionBounds = new Rectangle(Position.intX(), Position.intY(), 32, 32);
        }

        public override void Update(GameTime gameTime)
        {
            animation.Update();
            // The flicker phase grows by 0.05 per update and wraps at 30; its sine moves intensity
            // by at most 0.05 either way.
            counter += 0.05f;
            counter %= 30f;
            UpdateLight();
            base.Update(gameTime);
        }

        public Light GetLight()
        {
            light.Color = new Color(255, 148, 190);
            light.Intensity = (intensity + (float)Math.Sin(counter) * 0.05f) * 1f;
            // Unlit torches keep a tiny scale: with radius 100 the scale is 200 when lit and 15
            // when not, though Enabled is false then.
            light.SetScale = (radius * (isLit ? 1 : 0.075f)) * 2;
            light.Enabled = isLit;
            light.AutoControlEnabled = true;
            light.Position = collisionBounds.Center.ToVector2();
            light.ShadowType = Sandbox.Self.shadowtype;
            return light;
        }

        public void UpdateLight()
        {
            // Only the per-frame fields are refreshed here, and only when lighting is on; colour,
            // shadow type and auto control come from GetLight.
            if (!Sandbox.Self.EnableLighting)
                return;
            light.Intensity = (intensity + (float)Math.Sin(counter) * 0.05f) * 1f;
            light.SetScale = (radius * (isLit ? 1 : 0.075f)) * 2;
            light.Enabled = isLit;
            light.Position = collisionBounds.Center.ToVector2();
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            animation.Draw(spriteBatch, Position);
        }

        public void Burn(HeroFireball fireball)
        {
            isLit = true;
        }

        public bool GetBurnHurtImmunity(HeroFireball fireball) { return false; }
    }
}
