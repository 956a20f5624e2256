/*
 * Declares an animated level object whose sprite sheet is chosen by the constructor flag, which
 * plays one looping animation and computes no collision bounds.
 */
using MelneTia.Core;
using MelneTia.Objects;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using MelneTia.Objects.GameObjects;
using MelneTia.Scenes;
using Microsoft.Xna.Framework;
using MelneTia.Engine.Core;

namespace MelneTia.Engine.Core
{
    class AlienShip : AnimatedObject
    {
        public AlienShip(bool cut73 = false)
            : base(Loader.LoadTexture(cut73 ? "Objects/nave_ss_2" :"Objects/nave_ss", Loader.ContentGroup.LEVEL))
        {
            // Each frame is cut as a 416 by 368 pixel cell of the sheet, and the animation repeats
            // forever without a completion callback.
            animation.AddAnimationC("default", 416, 368, 9, 3, Animation.LoopType.InfiniteLoop, 0, 0, 0, 0, null);
            animation.SetAnimation("default", false);
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);
        }

        /// <summary>
        /// The empty override replaces the base calculation, so this object never gets collision
        /// bounds of its own.
        /// </summary>
        public override void CalculateCollisionBounds() {}
    }
}
