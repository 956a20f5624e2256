/*
 * Spookster throws these bones in an arc, and they fall under their own gravity. They pass through
 * terrain and enemies, and they bounce off the hero's shield. Each update adds downward speed,
 * slows fast horizontal motion, and marks the bone for removal once it has fallen far below the
 * hero. A shield hit places the bone just outside the shield edge it struck and sends it back off,
 * away from the hero.
 */
namespace MelneTia.Objects.Enemies
{
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;
    using Objects.Projectiles;
    using Scenes;
    using System;

    internal class BoneProjectile : AnimatedProjectile
    {
        public BoneProjectile(Vector2 velocity) : base(Loader.LoadTexture("Enemies/DLC_MORTOS/bone_proj", Loader.ContentGroup.LEVEL), velocity, 2, new Point(8, 8))
        {
            animation.AddAnimationC("idle", 25, 25, 4, 3, Core.Animation.LoopType.InfiniteLoop, 0, 0, 0, 0, null);
            animation.SetAnimation("idle", false);
            collidesWithSolid = false;
            isSolid           = false;
            // Enemy is ignored, so the bone does not hit the Spookster that threw it or any other
            // enemy on its way.
            ignoredTypes.Add(typeof(Enemy));
        }

        public override void Update(GameTime gameTime)
        {
            velocity.Y = velocity.Y + 0.1f;
            // Horizontal speed drops by 0.05 per update only while its magnitude is above 1, so
            // the bone keeps drifting sideways instead of stopping dead. For example, 4 slows to
            // about 1 after 60 updates.
            if (Math.Abs(velocity.X) > 1f)
            {
                this.velocity.X = this.velocity.X.StepTowards(0f, 0.05f);
            }
            // Once the bone is more than 600 units below the hero (Y grows downward here), it is
            // flagged for removal so stray bones do not pile up.
            if (Position.Y - Sandbox.Self.hero.Position.Y > 600f)
            {
                kill = true;
            }
            base.Update(gameTime);
        }

        public override void OnCollideShield(Hero hero)
        {
            SoundManager.PlaySceneSoundFX("Esqueleto Osso no Escudo", false).setVolume(0.67f);
            // A raised shield (state name contains "up") pops the bone up over the shield's top
            // edge with an upward speed of 3.
            if (hero.currentState.name.Contains("up"))
            {
                Position.Y = (float)hero.shieldBounds.Top + collisionBounds.Height / 2 - 5;
                velocity.Y = -3f;
            }
            else if (hero.animation.flip == SpriteEffects.FlipHorizontally)
            {
                // With the hero sprite flipped, the bone is moved 3 units past the shield's left
                // edge and sent left. Otherwise the next branch mirrors this to the right edge.
                Position.X = (float)hero.shieldBounds.Left - collisionBounds.Width / 2 - 3;
                velocity.Y = -1f;
                velocity.X = -3f;
            }
            else
            {
                Position.X = (float)hero.shieldBounds.Right + collisionBounds.Width / 2 + 3;
                velocity.Y = -1f;
                velocity.X = 3f;
            }
            base.OnCollideShield(hero);
        }

        /// <summary>
        /// The empty body means a Detonate call leaves the bone as it is.
        /// </summary>
        public override void Detonate()
        {
        }
    }
}
