/*
 * Draws a texture stretched into a fixed rectangle, and each Trigger toggles it between shown and
 * hidden.
 */
using Microsoft.Xna.Framework;
using MelneTia.Core;
using MelneTia.Scenes;

namespace MelneTia.Objects
{
    class TextureObject : Object2D
    {
        private Rectangle area;
        public TextureObject(string texture, int spriteLayer, Rectangle area):
            base(
                Loader.LoadTexture(texture, Loader.ContentGroup.LEVEL)
                )
        {
            this.area = area;
            this.spriteLayer = spriteLayer;
            visible = true;
        }
        public override void Trigger()
        {
            base.Trigger();
            visible = !visible;
        }
        public override void Draw(Microsoft.Xna.Framework.Graphics.SpriteBatch spriteBatch)
        {
            if (visible)
            {
                // The texture is scaled to fill area whatever its own size.
                spriteBatch.Draw(texture, area, Color.White);
            }
        }
    }
}
