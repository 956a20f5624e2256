/*
 * Draws an object from a sprite-sheet animation rather than a base texture: Update advances the
 * animation once per call after the base update, and Draw, only while visible, centers the current
 * frame on Position plus drawOffset.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MelneTia.Core;

namespace MelneTia.Objects
{
    public class AnimatedObject : Object2D
    {
        public Animation animation;

        public AnimatedObject(Texture2D spriteSheet)
            : base(null)
        {
            animation = new Animation(spriteSheet);
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);
            animation.Update();
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            if (this.visible)
            {
                animation.DrawCentered(spriteBatch, Position + this.drawOffset);
            }
        }
    }
}
