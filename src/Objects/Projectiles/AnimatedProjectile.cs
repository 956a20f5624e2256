/*
 * Adds a sprite-sheet Animation to a Projectile. The animation is advanced before the base update
 * and drawn centered on Position, with a blue collision box in debug mode. Detonate can be
 * replaced at runtime through OnDetonate.
 */
using MelneTia.Core;
using MelneTia.Scenes;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;

namespace MelneTia.Objects.Projectiles
{
    class AnimatedProjectile: Projectile
    {
        public Animation animation;

        public Action OnDetonate;

        public AnimatedProjectile(Texture2D spriteSheet, Vector2 velocity, int damage, Point size) : base(velocity, damage, spriteSheet, size)
        {
            animation = new Animation(spriteSheet);
        }

        public override void Update(GameTime gameTime)
        {
            animation.Update();
            base.Update(gameTime);
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            animation.DrawCentered(spriteBatch, Position);

            if (HeroGame.DrawDebug)
            {
                spriteBatch.DrawRectangle(collisionBounds, Color.Blue);
            }
        }

        /// <summary>
        /// A set OnDetonate runs instead of the base detonation, not in addition to it.
        /// </summary>
        public override void Detonate()
        {
            if (OnDetonate != null)
            {
                OnDetonate();
            }

            else
            {
                base.Detonate();
            }
        }
    }
}
