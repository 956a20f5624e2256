/*
 * Tooltip item for a plain text run: it loads the c64_8 bitmap font, measures the string once and
 * draws it in white scaled by alpha.
 */
using System;
using BmFont;
using MelneTia.Objects;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using MelneTia.Core;
using static MelneTia.Core.Controller;

namespace MelneTia.HUD
{
    public class TextRenderer : ToolTipItem
    {
        private FontRenderer font;
        public int totalWidth;
        private string text;

        public TextRenderer(string text)
            : base()
        {
            this.font = new FontRenderer(FontLoader.Load(new System.IO.StreamReader("Content/Fonts/c64_8.fnt").BaseStream), Loader.LoadTexture("Fonts/c64_8_0", Loader.ContentGroup.HUD));
            // The width is measured once because the text never changes; Floor drops fractions, so
            // 37.6 pixels reports 37.
            totalWidth = (int)Math.Floor(font.MeasureString(text));
            this.text = text;
        }
        public void Draw(SpriteBatch spriteBatch, float alpha, Vector2 position)
        {
            font.DrawText(spriteBatch, position, text, Color.White * alpha, FontRenderer.TextAlignment.Left, 0);
        }

        public override int GetWidth()
        {
            return totalWidth;
        }
    }
}
