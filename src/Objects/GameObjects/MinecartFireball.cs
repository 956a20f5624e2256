/*
 * A horizontal fireball used in the minecart stage. It appears 450 pixels to one side of a given
 * point and flies toward it at 2 pixels per update, hurting the hero on contact. Detonation stops
 * it, plays the explode animation (with a sound only when on screen) and marks it inactive. The
 * explode animation's end callback then removes it.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using MelneTia.Core;
using MelneTia.Engine.Core;
using MelneTia.Engine.Core.Objects;
using MelneTia.Objects.Enemies;
using MelneTia.Objects.Events;
using MelneTia.Objects.Particles;
using MelneTia.Objects.Projectiles;
using System;
using System.Collections.Generic;
using System.Linq;

namespace MelneTia.Objects.GameObjects
{
    class MinecartFireball :AnimatedProjectile
    {

        /// <summary>
        /// With left set, velocity X is +2 and the spawn point is 450 to the left, so the fireball
        /// comes in from the left heading right; otherwise it mirrors this.
        /// </summary>
        public MinecartFireball(bool left, int damage, Vector2 position) :base(Loader.LoadTexture("Particles/fireball"), new Vector2(left ? 2 : -2,0), damage, new Point(16, 8))
        {
            Position = position;
            Position.X += left ? -450 : 450;
            animation.AddAnimationC("default", 47, 35, 7, 2, Animation.LoopType.InfiniteLoop, 0, 0, 0, 0, null);
            // This callback is the only place here that removes the fireball, so it lives until
            // the explode animation has played once.
            animation.AddAnimationC("explode", 64, 64, 10, 2, Animation.LoopType.LoopOnce, 0, 70, 0, 0, () =>
            {
                kill = true;
            });

            OnDetonate = () =>
            {
                if(onScreen)
                {
                    // Checking the current animation keeps a second detonation during the
                    // explosion from replaying the sound.
                    if (animation.currentAnimation.name != "explode")
                    {
                        SoundManager.PlaySound("RedSnake_fireball", false, ChannelGroupManager.SceneFX).setVolume(0.48f);
                    }
                }

                animation.SetAnimation("explode", false);
                velocity = Vector2.Zero;
                // Clearing active makes OnCollideHero return early, so an exploding fireball deals
                // no more damage.
                active = false;
            };

            spriteLayer = 3;

            animation.SetAnimation("default");

            animation.flip = left ? SpriteEffects.None : SpriteEffects.FlipHorizontally;

            
            // Enemies are ignored, Projectile is taken off the ignore list, and other fireballs of
            // this same type are ignored.
            ignoredTypes.Add(typeof(Enemy));
            ignoredTypes.Remove(typeof(Projectile));

            offset = left ? new Point(6, 0) : new Point(-6, 0);

            ignoredTypes.Add(GetType());



        }

        public override void OnCollideHero(Hero hero)
        {
            // No damage once detonated or when the hero type is on the ignore list.
            if (!active || ignoredTypes.Contains(typeof(Hero))) return;

            hero.Hurt(agi, collisionBounds, true, true, 1, "", false, false);

            // Detonation after a hit depends on the inherited explodeOnHeroCollision flag.
            if (explodeOnHeroCollision)
            {
                Detonate();
            }

            
        }
    }
}
