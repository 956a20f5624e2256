/*
 * Shows animated tubes that loop an idle animation until Shatter switches them to a broken frame
 * and scatters 13 GlassPart objects at random points inside area.
 */
using MelneTia.Core;
using Microsoft.Xna.Framework;

namespace MelneTia.Objects
{
    class Tubes : AnimatedObject
    {
        Rectangle area;
        public Tubes(Rectangle area) : base(Loader.LoadTexture("Objects/tubes", Loader.ContentGroup.LEVEL)) {

            this.area = area;
            // The sheet is split into five equal-width frames: idle loops the first four, and
            // shattered starts four frame widths in, at the fifth frame.
            animation.AddAnimationC("idle", animation.spriteSheet.Width / 5, animation.spriteSheet.Height, 4, 8, Animation.LoopType.InfiniteLoop, 0, 0, 0, 0, null);
            animation.AddAnimationC("shattered", animation.spriteSheet.Width / 5, animation.spriteSheet.Height, 1, 8, Animation.LoopType.FixedLastFrame, animation.spriteSheet.Width / 5 * 4, 0, 0, 0, null);
            animation.SetAnimation("idle", false);
            animation.origin = new Vector2(-32, -32);
            ignoresCollision = true;
            collidesWithSolid = false;
        }

        public void Shatter()
        {
            animation.SetAnimation("shattered", false);
            for(int i = 0; i < 13; i++)
            {
                Scenes.Sandbox.Self.AddObject(new GlassPart(RNG.NextInt(1, 4), RNG.NextVector2(area)));
            }
        }

    }
}
