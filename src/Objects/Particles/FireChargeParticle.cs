/*
 * Fire particle that spawns 30 away from the hero at a random angle, then is pulled toward a point
 * on the hero's sword side while it shrinks and fades. It dies after 34 updates. offsetEspada is
 * static, so every instance shares it, and each Update rewrites its X from the hero's flip.
 */
using MelneTia.Engine.Core.Particles;
using MelneTia.Scenes;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace MelneTia.Objects.Particles
{
    public class FireChargeParticle : AnimatedParticle
    {
        private Hero hero;
        private static Vector2 offsetEspada = new Vector2(-9, -9);
        private static Vector2 creationOffset = new Vector2(0, -5);
        private float counter;
        private float distance = 30;
        private float anfleF;
        private Vector2 randomOffset;
        private int whoa;
        private float initialScale;

        public FireChargeParticle()
            : base(Loader.LoadTexture("Particles/fireCharge7"), Sandbox.Self.hero.Position, 4, 4)
        {
            hero = Sandbox.Self.hero;
            counter = 0;
            scale = 1f;
            whoa = RNG.NextInt(0, 4) * 4;
            initialScale = RNG.NextFloat(.6f, 1.1f);

            randomOffset = new Vector2(0, RNG.NextInt(-15, 5));

            angle = MathHelper.ToRadians(RNG.NextInt(0, 360));

            rotation = RNG.NextFloat(-.36f, -.30f);
            animation.origin = new Vector2(animation.spriteSheet.Width / 8, animation.spriteSheet.Height / 2);
            anfleF = MathHelper.ToRadians(RNG.NextInt(0, 360));
            // Sin for X and Cos for Y of a random angle place the start on a circle of radius
            // distance.
            var pos = new Vector2((float)System.Math.Sin(angle), (float)System.Math.Cos(angle)) * distance;

            position += pos + offsetEspada + animation.origin + creationOffset;
        }

        public override void Update()
        {
            counter += .03f;
            if (hero.animation.flip == SpriteEffects.FlipHorizontally)
                offsetEspada.X = 4;
            else
                offsetEspada.X = -16;

            position += hero.Velocity;
            // The lerp weight is counter itself, so the pull grows every update. Adding
            // hero.Velocity first keeps the particle moving along with the hero.
            position = Vector2.Lerp(position, hero.Position + offsetEspada + animation.origin + randomOffset, counter);
            // Scale runs from initialScale + 0.3 toward -0.1 and is clamped to 0..1.1; alpha falls
            // from 1.4 to 0 over the same span.
            animation.Scales = MathHelper.Lerp(initialScale + .3f, -.1f, counter);
            animation.Scales = MathHelper.Clamp(animation.scale.X, 0, 1.1f);

            alpha = MathHelper.Lerp(1.4f, 0, counter);

            base.Update();
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            base.Draw(spriteBatch);
        }

        public override bool IsKill()
        {
            // counter gains 0.03 per update, so it first reaches 1 on the 34th update.
            return counter >= 1;
        }
    }
}
