/*
 * Makes a dynamic object that is drawn and sized by an Animation instead of a plain texture. The
 * constructor keeps a given animation, or builds one from the texture when none is given. Update
 * steps the animation before the base update runs. The collision rectangle is built from the
 * current frame size, scale and origin factor.
 */
using MelneTia.Core;
using MelneTia.Objects;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace MelneTia.Engine.Core.Objects
{
    class AnimatedDynamicObject:DynamicObject 
    {
        public Animation animation;

        public AnimatedDynamicObject(Texture2D texture, Animation animation)
            : base(texture)
        {
            if (animation != null) { this.animation = animation; return; }
            if (texture != null) this.animation = new Animation(texture);
        }

        public override void Update(GameTime gameTime)
        {
            if (animation != null) animation.Update();
            base.Update(gameTime);
        }

        public override void CalculateCollisionBounds()
        {
            // The origin factor places the box around Position. For example a 32x32 frame, factor
            // 0.5, scale 2 and Position (100,100) give X = 100 - 32*0.5*2 = 68 and width 64.
            collisionBounds = new Rectangle((int)(Position.X - animation.currentAnimation.frameSize.X * getOriginFactor().X * ScaleX),
                (int)(Position.Y - animation.currentAnimation.frameSize.Y * getOriginFactor().Y * ScaleY),
                (int)(animation.currentAnimation.frameSize.X * ScaleX),
                (int)(animation.currentAnimation.frameSize.Y * ScaleY));
            // Offset is added to all four values, so its Width and Height grow or shrink the box
            // rather than setting it.
            collisionBounds.X += Offset.X;
            collisionBounds.Y += Offset.Y;
            collisionBounds.Width += Offset.Width;
            collisionBounds.Height += Offset.Height;
        }
        public override void Draw(SpriteBatch spriteBatch)
        {
            animation.DrawCentered(spriteBatch, Position);
        }
    }
}
