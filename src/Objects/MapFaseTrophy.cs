/*
 * Shows an animated trophy that rests on the last frame of its unlock animation, and can play a
 * squash-and-stretch pulse. After the unlock animation finishes, its callback switches back to
 * idle. PlayHeroEnterAnimation starts the pulse, and Update lets it die out. Setting invisivu
 * skips drawing.
 */
using MelneTia.Core;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;
namespace MelneTia.Objects
{
    internal class MapFaseTrophy : AnimatedObject
    {
        public MapFaseTrophy(Texture2D texture, Vector2 position, int frameWith, int frameHeight, Vector2 origin, int numFrames) : base(texture)
        {
            Position = position;
            animation.AddAnimationC("unlock", frameWith, frameHeight, numFrames, 3, Animation.LoopType.FixedLastFrame, 0, 0, 0, 0, delegate
            {
                animation.SetAnimation("idle", false);
            });
            // Idle holds frame numFrames-1, the final unlock frame, so switching from unlock to
            // idle shows no jump.
            animation.AddAnimationC("idle", frameWith, frameHeight, new int[] { numFrames - 1 }, 3, Animation.LoopType.InfiniteLoop, 0, 0, 0, 0, null);
            animation.SetAnimation("idle", false);
            animation.origin = origin;
        }

        public override void Update(GameTime gameTime)
        {
            // The pulse size eases 5.6% toward zero per update. X uses sin(-v) and Y uses sin(v),
            // so one axis stretches as the other squashes, by up to 30% right after
            // PlayHeroEnterAnimation.
            animationScale = MathHelper.Lerp(animationScale, 0f, 0.056f);
            animation.scale.X = 1f + (float)Math.Sin(-(double)variation) * animationScale;
            animation.scale.Y = 1f + (float)Math.Sin(variation) * animationScale;
            variation += 0.15f;
            base.Update(gameTime);
        }

        public void PlayHeroEnterAnimation()
        {
            animationScale = 0.3f;
            variation = 0f;
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            if (!invisivu)
            {
                animation.DrawCentered(spriteBatch, Position);
            }
        }

        private float animationScale;

        private float variation;

        public bool invisivu;
    }
}
