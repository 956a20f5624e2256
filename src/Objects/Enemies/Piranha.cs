/*
 * A piranha that waits underwater, then leaps at the hero when the hero passes almost directly
 * overhead or surfaces to swim on a timer. Three states each run once per update: underwater
 * counts ticks and picks the next state, and the swimming and jumping animations each carry an
 * action that returns it underwater. Contact damage and physical collision are tied to the jumping
 * state. Initialize must run before the first underwater update, because that update reads the
 * cached hero's position.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using MelneTia.Core;
using Microsoft.Xna.Framework.Audio;
using MelneTia.Objects.GameObjects;

namespace MelneTia.Objects.Enemies
{
    class Piranha : Enemy
    {
        int swimmingCounter;
        /// <summary>
        /// Ticks spent in the underwater state. It resets whenever the piranha leaves that state,
        /// so the 150-tick timer starts again on each return.
        /// </summary>
        int underwaterCounter;
        /// <summary>
        /// Horizontal distance in pixels, compared on X only, so the hero's height above the water
        /// does not matter.
        /// </summary>
        int attackDistance = 15;
        /// <summary>
        /// Ticks since the current jump began, which set the window in which the piranha can
        /// collide.
        /// </summary>
        int jumpingCounter;
        Hero hero;

        public Piranha()
            : base(null, new Animation(Loader.LoadTexture("Enemies/piranha", Loader.ContentGroup.LEVEL)))
        {
            // Both one-shot animations register an action that changes back to "underwater", which
            // is how swimming and jumping end; neither update method leaves its state on its own.
            animation.AddAnimationC("swimming", 32, 64, 10, 6, Animation.LoopType.LoopOnce, 0, 0, 0, 0, new System.Action( () => { ChangeState("underwater", true); }));
            animation.AddAnimationC("jumping", 32, 64, 12, 7, Animation.LoopType.LoopOnce, 320, 0, 0, 0, new System.Action(() => { ChangeState("underwater", true); }));
            animation.AddAnimationC("underwater", 32, 64, 1, 8, Animation.LoopType.LoopOnce, 688 + 16, 0, 0, 0);
            AddState("swimming", UpdateSwimming);
            AddState("jumping", UpdateJumping);
            AddState("underwater", UpdateUnderwater);
            ChangeState("underwater", true);
            HP = 1;
            NoDrop = true;
            ApplyGravity = false;
            // Starts ignoring collision so the submerged fish neither blocks nor touches anything;
            // UpdateJumping turns collision on only for part of a leap.
            ignoresCollision = true;
            ignoreCollisionWith.Add(typeof(InvisibleWall));
            ignoreCollisionWith.Add(typeof(Raft));
        }

        public override void Initialize()
        {
            // Cached once here because UpdateUnderwater reads it every tick.
            hero = Scenes.Sandbox.Self.hero;
            base.Initialize();
        }

        private void UpdateSwimming()
        {

        }

        private void UpdateUnderwater()
        {
            // Example: with the hero 20 px away on X, nothing happens until the counter reaches
            // 150 and the fish swims; at 10 px away it jumps at once and both counters restart.
            underwaterCounter++;
            if (Math.Abs(Position.X - hero.Position.X) < attackDistance)
            {
                underwaterCounter = 0;
                jumpingCounter = 0;
                ChangeState("jumping", true);
            }
            else if (underwaterCounter >= 150)
            {
                underwaterCounter = 0;
                ChangeState("swimming", true);
            }
        }

        private void UpdateJumping()
        {
            jumpingCounter++;
            // Collision is live from the 7th through the 49th tick of a jump, so the fish can only
            // hit or be hit while it is out of the water.
            if (jumpingCounter == 7)
            {
                ignoresCollision = false;
            }
            else if (jumpingCounter == 50)
            {
                ignoresCollision = true;
            }
        }

        public override bool Hurt(int damage, int invulTime = 0)
        {
            if (this.invulTime > 0)
            {
                return false;
            }
            // Any call sets a 300-tick window first, even one with zero damage, so a harmless hit
            // still blocks the next 300 ticks of hits.
            this.invulTime = 300;
            if (damage > 0)
            {
                // HP is never decremented; any positive damage kills the piranha outright.
                kill = true;
                Scenes.Sandbox.Self.AddObject(new DeathAnimation(collisionBounds.Center.ToVector2(), 1f));
                return true;
            }
            else
            {
                return false;
            }
        }

        public override void CalculateCollisionBounds()
        {
            // A fixed 10x10 box up and left of Position: at Position (100, 200) it spans X 88 to
            // 98 and Y 185 to 195.
            collisionBounds = new Rectangle((int)Position.X - 12, (int)Position.Y - 15, 10, 10);
        }

        public override void OnCollide(Object2D otherObject)
        {
            // Touching the hero only hurts it during a jump; the collision window in UpdateJumping
            // further limits when this can fire.
            if (otherObject is Hero && currentState.name == "jumping")
            {
                DamageHero(2, otherObject as Hero);
            }
            base.OnCollide(otherObject);
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            base.Draw(spriteBatch);
        }
    }
}
