/*
 * Makes a particle whose image is a horizontal strip of frames played as an animation. The base
 * gets a null texture, so drawing goes through the animation. Update runs base motion first, then
 * copies alpha, angle and colour into the animation so it draws with the particle's current state.
 */
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using MelneTia.Objects;
using MelneTia.Core;

namespace MelneTia.Engine.Core.Particles
{
    public class AnimatedParticle:Particle
    {
        public Animation animation;

        public AnimatedParticle(Texture2D texture, Vector2 position, int numFrames, int frameTime, Animation.LoopType loopType = Animation.LoopType.FixedLastFrame):base(null,position)
        {
            animation = new Animation(texture);
            // Frame width is the strip width divided by the frame count; a 256-pixel strip with 8
            // frames gives 32-pixel frames at full texture height.
            animation.AddAnimationC("particleAnim", texture.Width / numFrames, texture.Height, numFrames, frameTime, loopType);
            animation.SetAnimation("particleAnim", false);
        }
        
        public override void Update()
        {
            base.Update();
            animation.Update();
            animation.alpha = alpha;
            animation.rotation = angle;
            animation.drawColor = color;
        }

        public override bool IsKill()
        {
            // A non-looping animation that has finished kills the particle even when its alpha is
            // still above zero.
            return (animation.currentAnimation.loop != MelneTia.Core.Animation.LoopType.InfiniteLoop && animation.animationEnded) || base.IsKill();
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            animation.DrawCentered(spriteBatch, position);
        }
    }
}
