/*
 * Shows the ship sprite as an animated object with one "default" animation, chosen at
 * construction; Update only defers to the base class.
 */
#region

using MelneTia.Core;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

#endregion

namespace MelneTia.Scenes
{
    internal class AlienShip : Objects.AnimatedObject
    {
        public AlienShip()
            : base(Loader.LoadTexture("Objects/nave_ss", Loader.ContentGroup.LEVEL))
        {
            this.animation.AddAnimationC("default", 416, 368, 9, 3);
            this.animation.SetAnimation("default");
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);
        }
        /// <summary>
        /// This override is empty, so the base class's collision bounds calculation never runs for
        /// this object.
        /// </summary>
        public override void CalculateCollisionBounds()
        {
        }
    }
}
