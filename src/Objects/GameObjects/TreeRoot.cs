/*
 * A decoration drawn stretched over a given area that switches to its broken texture when
 * triggered. It takes no part in collision.
 */
using MelneTia.Core;
using MelneTia.Scenes;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace MelneTia.Objects.GameObjects
{
    class TreeRoot : Object2D
    {
        private Rectangle area;
        public TreeRoot(Rectangle area) : base(Loader.LoadTexture("Levels/2/Objects/root", Loader.ContentGroup.LEVEL))
        {
            this.spriteLayer = 1;
            this.area = area;
            ignoresCollision = true;
        }

        /// <summary>
        /// This is empty, so no collision bounds are computed from the texture.
        /// </summary>
        public override void CalculateCollisionBounds()
        {
        }
        public override void Trigger()
        {
            base.Trigger();
            this.texture = Loader.LoadTexture("Levels/2/Objects/root_broken", Loader.ContentGroup.LEVEL);
        }
        public override void Draw(SpriteBatch spriteBatch)
        {
            spriteBatch.Draw(texture, area, Color.White);
        }
    }
}
