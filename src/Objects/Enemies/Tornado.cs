/*
 * Tornado hazard spawned at a fixed arena point. It fades in, lives for a given number of updates,
 * then fades out and removes itself. While more than half visible it drags the hero horizontally
 * toward its center every frame, and touching it keeps the hero's vertical speed at -1 or lower.
 * It emits ground smoke from both sides and is drawn as four stacked, growing copies of one
 * animation.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using static MelneTia.Core.Animation;
using MelneTia.Engine.Core.Particles;
using MelneTia.Engine.Core;
using MelneTia.Objects.GameObjects;
using MelneTia.Scenes;
using static MelneTia.HeroGame;
using MelneTia.src;

namespace MelneTia.Objects.Enemies
{
    class Tornado : AnimatedObject
    {
        private int duration;
        private int particleCounter1 = 0;
        private float sinCounter = 0;
        private Vector2 initialPosition;

        public Tornado(int duration, Vector2 pos) : base(Loader.LoadTexture("Enemies/bossEagle/tornado", Loader.ContentGroup.LEVEL))
        {
            this.initialPosition = pos;
            Position = pos;
            this.animation.AddAnimationC("idle", 0x88, 0x40, 5, 4, LoopType.InfiniteLoop, 0, 0, 0, 0);
            this.animation.SetAnimation("idle", false);
            this.duration = duration;
            this.animation.alpha = 0.1f;
            this.collidesWithSolid = false;

            SoundManager.CreateSound("tornado_eagle", "Content/Enemies/bossEagle/Eagle tornado.ogg", FMOD.MODE.LOOP_OFF | FMOD.MODE._2D);
            SoundManager.PlaySceneSoundFX("tornado_eagle");
        }

        public override void CalculateCollisionBounds()
        {
            this.collisionBounds = new Rectangle((int)this.Position.X, (int)this.Position.Y - 16, 32, 96).CenterOnTopLeft();
        }


        public override void OnCollide(Object2D otherObject)
        {
            if (otherObject is Hero)
            {
                // Only a falling or slow-rising hero is lifted to -1. A faster upward speed (more
                // negative) is left alone.
                if (Sandbox.Self.hero.Velocity.Y > -1.0f)
                    Sandbox.Self.hero.Velocity.Y = -1.0f;
            }
            base.OnCollide(otherObject);
        }

        public override void Update(GameTime gameTime)
        {
            duration--;

            particleCounter1++;
            if (particleCounter1 >= 3)
            {
                particleCounter1 = 0;
                this.AddSideParticle();
            }

            // Fading in from 0.1 reaches 1 after 18 updates. Once duration drops below zero, the
            // full fade-out takes 20 updates.
            if (duration < 0)
                animation.alpha -= 0.05f;
            else
                animation.alpha = ExtensionMethods.StepTowards(animation.alpha, 1, 0.05f);

            if (animation.alpha <= 0)
                kill = true;


            // Pull strength is 2 minus distance/120, clamped to 0.5–1.75. At 60 px it is 1.5,
            // within 30 px it caps at 1.75, and beyond 180 px it bottoms out at 0.5.
            float dragX = 2;
            dragX -= Vector2.Distance(Position, Sandbox.Self.hero.Position)/120;
            dragX = MathHelper.Clamp(dragX, 0.5f, 1.75f);

            // The pull starts once the fade-in passes 0.5, nine updates after spawning, and stops
            // partway through the fade-out.
            if (animation.alpha > 0.5f)
                Sandbox.Self.hero.Position.X = ExtensionMethods.StepTowards(Sandbox.Self.hero.Position.X, Position.X, dragX);

            base.Update(gameTime);
        }

        private void AddCenterParticle()
        {
            Vector2 pos = RNG.NextVector2(Position.X - 80, Position.X + 80, Position.Y - 40, Position.Y + 16);

            Particle p = new Particle(Loader.LoadTexture("Particles/smoke" + RNG.NextInt(1, 3), Loader.ContentGroup.LEVEL), pos);
            p.alpha = 0.5f;
            p.alphaDecay = 0.01f;
            p.scale = RNG.NextFloat(0.4f, 0.7f);
            p.scaleVariation = RNG.NextFloat(0.01f, 0.02f);
            p.velocity = RNG.NextVector2(-2, 2, -3, -2);
            p.color = new Color(239, 228, 176);

            Sandbox.Self.particleLayers[RNG.NextInt(1, 4)].AddSimpleParticle(p);
        }

        /// <summary>
        /// Two smoke bands at ground level, X 202–302 and 662–762, drift and accelerate toward each
        /// other. Their midpoint, 482, is where the bird places the tornado.
        /// </summary>
        private void AddSideParticle()
        {
            Vector2 pos = RNG.NextVector2(202, 302, 440, 460);
            Particle p = new Particle(Loader.LoadTexture("Particles/smokey", Loader.ContentGroup.LEVEL), pos);
            p.alpha = 0.5f;
            p.alphaDecay = 0.0075f;
            p.scale = RNG.NextFloat(0.05f, 0.2f);
            p.scaleVariation = 0.03f;
            p.velocity = RNG.NextVector2(0, 1, -1.25f, -0.25f);
            p.acceleration.X = 0.1f;
            p.acceleration.Y = -0.02f;
            p.color = Color.WhiteSmoke;
            p.angle = RNG.NextFloat(0, 3.14f);

            Sandbox.Self.particleLayers[RNG.NextInt(1, 4)].AddSimpleParticle(p);

            pos = RNG.NextVector2(202 + 460, 302 + 460, 440, 460);
            p = new Particle(Loader.LoadTexture("Particles/smokey", Loader.ContentGroup.LEVEL), pos);
            p.alpha = 0.5f;
            p.alphaDecay = 0.0075f;
            p.scale = RNG.NextFloat(0.05f, 0.2f);
            p.scaleVariation = 0.03f;
            p.velocity = RNG.NextVector2(-1, 0, -1.25f, -0.25f);
            p.acceleration.X = -0.1f;
            p.acceleration.Y = -0.02f;
            p.color = Color.WhiteSmoke;
            p.angle = RNG.NextFloat(0, 3.14f);

            Sandbox.Self.particleLayers[RNG.NextInt(1, 4)].AddSimpleParticle(p);
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            // Draws the same frame four times, each higher and larger, at scales 0.5, 1, 1.5 and
            // 1.7, so the copies stack into a funnel.
            Vector2 p = Position;
            animation.Scales = 0.5f;
            animation.DrawCentered(spriteBatch, p);
            p.Y -= 32;
            animation.Scales = 1f;
            animation.DrawCentered(spriteBatch, p);
            p.Y -= 32;
            animation.Scales = 1.5f;
            animation.DrawCentered(spriteBatch, p);
            p.Y -= 40;
            animation.Scales = 1.7f;
            animation.DrawCentered(spriteBatch, p);
        }
    }
}
