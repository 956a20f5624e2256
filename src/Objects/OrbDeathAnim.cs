/*
 * Plays a one-shot burst animation from the missile hit sheet on sprite layer 4, ignores solids,
 * and flags itself for removal once that animation reports finished.
 */
using MelneTia.Core;
using MelneTia.Scenes;
using Microsoft.Xna.Framework;

namespace MelneTia.Objects;

class OrbDeathAnim : AnimatedObject
{
    public OrbDeathAnim() : base(Loader.LoadTexture("Enemies/bossSorcerer/magicMissile/mpHit", Loader.ContentGroup.LEVEL))
    {
        animation.AddAnimationC("default", 47, 53, 4, 6, Animation.LoopType.LoopOnce);
        animation.SetAnimation("default", false);
        isSolid = false;
        collidesWithSolid = false;
        spriteLayer = 4;
    }

    public override void Update(GameTime gameTime)
    {
        if (animation.currentAnimation.isFinished)
            kill = true;

        base.Update(gameTime);
    }
}
