/*
 * An animated particle that spawns 60 units from a point near the hero and is pulled in toward the
 * hero over its lifetime, shrinking and fading as it goes. Each Update moves it with the hero's
 * velocity and then interpolates toward the target by a fraction that grows 0.03 per update. It
 * reaches the target and reports itself finished after 34 updates.
 */
namespace MelneTia.Objects.Particles
{
    using System;
    using MelneTia.Core;
    using MelneTia.Engine.Core.Particles;
    using MelneTia.Scenes;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;

    public class LightChargeParticle : AnimatedParticle
    {
        private Hero hero;
        private float distance = 60;
        /// <summary>
        /// Static and rewritten in Update from the hero's facing, so a new particle's spawn
        /// position uses whatever value the last update of any instance left.
        /// </summary>
        private static Vector2 offsetEspada = new Vector2(-5, 0f);
        private static Vector2 creationOffset = new Vector2(0, -5);
        private float counter;
        private float anfleF;
        private Vector2 randomOffset;
        private int whoa;
        private float initialScale;
        private float factor;

        public LightChargeParticle(float factor)
            : base(
            Loader.LoadTexture("Particles/lightCharge", Loader.ContentGroup.LEVEL),
            Sandbox.Self.hero.Position,
            4,
            4,
            Animation.LoopType.InfiniteLoop)
        {
            this.factor = factor;
            this.hero = Sandbox.Self.hero;
            this.counter = 0f;

            this.scale = 1f;
            this.whoa = RNG.NextInt(0, 4) * 4;
            this.initialScale = RNG.NextFloat(0.6f, 1.1f);
            this.initialScale *= factor;
            this.randomOffset = new Vector2(0, RNG.NextInt(-15, 5));
            this.angle = MathHelper.ToRadians(RNG.NextInt(0, 360));
            this.rotation = RNG.NextFloat(-0.36f, -0.3f);


            this.animation.origin = new Vector2(this.animation.spriteSheet.Width / 8, this.animation.spriteSheet.Height / 2);

            this.anfleF = MathHelper.ToRadians(RNG.NextInt(0, 360));

            // A point 60 units away along the random angle; angle 0 gives (0, 60).
            Vector2 vector2 = new Vector2((float)Math.Sin(angle), (float)Math.Cos(angle)) * distance;

            this.position += vector2 + offsetEspada + this.animation.origin + creationOffset;
        }

        public override void Update()
        {
            this.counter += 0.03f;

            if (this.hero.animation.flip == SpriteEffects.FlipHorizontally)
            {
                offsetEspada.X = -5;
            }
            else
            {
                offsetEspada.X = 0;
            }

            offsetEspada.Y = 6;

            this.position += this.hero.Velocity;
            // Because the lerp fraction is counter itself, each update covers a growing share of
            // the remaining gap. At counter 1 the particle sits exactly on the target.
            this.position = Vector2.Lerp(this.position, this.hero.Position + offsetEspada + this.animation.origin + this.randomOffset, this.counter);
            this.animation.Scales = MathHelper.Lerp(this.initialScale + 0.3f, -0.1f, this.counter);
            this.animation.Scales = MathHelper.Clamp(this.animation.scale.X, 0f, 1.1f);
            // Alpha starts at 1.4 times factor, stays above factor until counter passes about
            // 0.29, then falls linearly to 0.
            this.alpha = MathHelper.Lerp(1.4f, 0f, this.counter) * this.factor;
            base.Update();
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            base.Draw(spriteBatch);
        }

        public override bool IsKill()
        {
            // 34 updates of 0.03 bring counter to 1.02, the first value at or above 1.
            return this.counter >= 1f;
        }
    }
}
