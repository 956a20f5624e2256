/*
 * A one-shot lava splash effect. It is placed at a given point, optionally mirrored horizontally,
 * and ignores collisions. Update kills it once its LoopOnce animation finishes, so each splash
 * removes itself with no outside cleanup.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace MelneTia.Objects.GameObjects
{
    class LavaSplash : AnimatedObject
    {
        public LavaSplash(Vector2 position, bool inverted)
            : base(Loader.LoadTexture("Objects/splash_lava", Loader.ContentGroup.LEVEL))
        {
            Position = position;
            ignoresCollision = true;
            animation.AddAnimationC("splash", 32, 32, 7, 6, Core.Animation.LoopType.LoopOnce, 0, 0, 0, 0, null);
            animation.SetAnimation("splash", false);

            animation.flip = inverted ? SpriteEffects.FlipHorizontally : SpriteEffects.None;

            spriteLayer = 1;
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);

            if (animation.currentAnimation.isFinished)
                kill = true;
        }
    }
}
