/*
 * Implements a small falling pickup that gives the hero energy. It falls at half gravity, slides
 * to a stop, fades during its last 30 updates and removes itself after 600. Touching the hero, or
 * an outside call to Collect through ICollectable, awards 1.5 energy once, plays a sound and
 * bursts sparkles. Being crushed removes it with no reward.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MelneTia.Engine.Core;
using MelneTia.Engine.Core.Objects;
using MelneTia.Engine.Core.Particles;
using MelneTia.Engine.Tilemap;
using MelneTia.Scenes;

namespace MelneTia.Objects.GameObjects
{
    class EnergyDrop : AnimatedDynamicObject, ICollectable
    {
        /// <summary>
        /// Updates left before the drop removes itself; counted down once per Update.
        /// </summary>
        public int durationCounter = 600;

        public EnergyDrop() : base(null, new Core.Animation(Loader.LoadTexture("Objects/drop_energy", Loader.ContentGroup.LEVEL)))
        {
            animation.AddAnimationC("idle", 11, 11, 2, 6, Core.Animation.LoopType.InfiniteLoop);
            animation.SetAnimation("idle", false);
            collidesWithSolid = true;
            ApplyGravity = true;
            isSolid = false;
            isHookable = true;
            gravityMultiplier = 0.5f;

            SoundManager.CreateSound("energy_drop", @"Content/Sound/All/mana_pot.ogg", FMOD.MODE.LOOP_OFF | FMOD.MODE._2D);
        }

        public override void OnCrushed(Facing direction)
        {
            kill = true;
            base.OnCrushed(direction);
        }

        public override void CalculateCollisionBounds()
        {
            collisionBounds = new Rectangle(Position.intX(), Position.intY(), 11, 11);
        }

        public override void Update(GameTime gameTime)
        {
            durationCounter--;

            // Fading starts when the counter drops below 30, so alpha falls by 0.025 on each of
            // the last 30 updates, 0.75 in all, before the kill at zero.
            if (durationCounter < 30)
            {
                alpha -= 0.025f;
            }
            if (durationCounter <= 0)
                kill = true;

            animation.alpha = alpha;

            // Horizontal speed is stepped toward zero by 0.015 each update, so a sideways speed of
            // 1.5 takes about 100 updates to die away.
            Velocity.X = Velocity.X.StepTowards(0, 0.015f);

            base.Update(gameTime);
        }

        public override void OnCollide(Tile tile)
        {
            // When a tile is found directly below, the drop has landed and its sideways motion
            // stops at once.
            if (PointCast(Facing.DOWN, tile))
            {
                Velocity.X = 0;
            }

            base.OnCollide(tile);
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            animation.Draw(spriteBatch, Position);
        }

        void AddExplodeParticles()
        {
            for (int i = 0, max = 2; i < max; i++)
            {
                var particle = new AnimatedParticle(Loader.LoadTexture("Particles/sparkle", Loader.ContentGroup.LEVEL), RNG.NextVector2(collisionBounds), 4, 4, Core.Animation.LoopType.InfiniteLoop);
                particle.alphaDecay = 0.1f;
                particle.alpha = 2;
                particle.angle = RNG.NextFloat() > 0.5f ? 0 : MathHelper.PiOver4;
                particle.color = Color.LightGreen;
                Sandbox.Self.particleLayers[4].AddSimpleParticle(particle);
            }
        }

        public override void OnCollide(Object2D otherObject)
        {
            if (otherObject is Hero && !kill)
            {
                Collect();
            }

            base.OnCollide(otherObject);
        }

        public void Collect()
        {
            // The kill check makes the reward one-time even if both OnCollide and an outside
            // Collect reach this method.
            if (kill)
                return;

            kill = true;
            Sandbox.Self.hero.energy += 1.5f;
            SoundManager.PlaySceneSoundFX("energy_drop", false);
            AddExplodeParticles();
        }
    }
}
