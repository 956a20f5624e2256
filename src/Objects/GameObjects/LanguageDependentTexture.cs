/*
 * Draws one language-dependent texture, centred by half of the given area, with no collision
 * bounds. When ignorePortuguese is set and the current language prefix is "PT_BR", the base
 * constructor gets a null texture and Draw returns early, so nothing is drawn. A sprite layer of
 * -1 is stored as 0.
 */
using MelneTia.Engine;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace MelneTia.Objects.GameObjects
{
    class LanguageDependentTexture : Object2D
    {
        private bool _ignorePortuguese;
        private bool _ignoreDraw;
        public LanguageDependentTexture(string texturePath, Rectangle area, int spriteLayer = 0, bool ignorePortuguese = false)
            : base(LanguageDependentTexture.LoadTexture(texturePath, ignorePortuguese))
        {
            this._ignorePortuguese = ignorePortuguese;
            // Integer division, so odd sizes round down: a 33x20 area gives an offset of (16, 10).
            drawOffset = new Vector2(area.Width / 2, area.Height / 2);
            collidesWithSolid = false;
            ignoresCollision = false;
            ignoresCollision = false;
            if (spriteLayer != 0)
            {
                // -1 becomes 0 and is stored, while a 0 argument leaves the inherited spriteLayer
                // value untouched.
                if (spriteLayer == -1)
                    spriteLayer++;

                this.spriteLayer = spriteLayer;
            }

            if (ignorePortuguese && LanguageManager.GetCurrentLanguagePrefix() == "PT_BR")
            {
                // Goes with the null texture from LoadTexture: Draw then skips base drawing
                // entirely.
                this._ignoreDraw = true;
            }
        }

        /// <summary>
        /// Static because it runs as the base-constructor argument before _ignorePortuguese is set,
        /// so it checks the language itself.
        /// </summary>
        private static Texture2D LoadTexture(string texturePath, bool ignorePortuguese = false)
        {
            if (ignorePortuguese && LanguageManager.GetCurrentLanguagePrefix() == "PT_BR")
            {
                return null;
            }

            return Loader.LoadLanguageDependentTexture(texturePath);
        }

        public override void CalculateCollisionBounds()
        {
        }

        public virtual bool Enabled()
        {
            return true;
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            if (this._ignoreDraw)
                return;

            base.Draw(spriteBatch);
        }
    }
}
