using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace BmFont
{
    // Desenha texto com uma fonte BMFont (descricao .fnt + textura da pagina)
    public class FontRenderer
    {
        public enum TextAlignment
        {
            Left,
            Center,
            Right
        }

        private Dictionary<char, FontChar> characterMap = new Dictionary<char, FontChar>();
        private FontFile fontFile;
        private Texture2D texture;

        // Pixels somados ao avanco de cada letra
        public int extraSpacing = 1;

        public FontRenderer(FontFile fontFile, Texture2D fontTexture)
        {
            this.fontFile = fontFile;
            texture = fontTexture;
            foreach (FontChar fontChar in fontFile.Chars)
            {
                characterMap[(char)fontChar.ID] = fontChar;
            }
        }

        public float MeasureString(string text)
        {
            float width = 0;
            foreach (char c in text)
            {
                FontChar fontChar;
                if (characterMap.TryGetValue(c, out fontChar))
                {
                    width += fontChar.XAdvance + extraSpacing;
                }
            }
            return width;
        }

        // lineHeight 0 usa a altura de linha da fonte; appearProgress (0 a 1) mostra so o comeco do texto
        public void DrawText(SpriteBatch spriteBatch, Vector2 position, string text, Color color, TextAlignment alignment = TextAlignment.Left, int lineHeight = 0, char lineSeparator = '|', float appearProgress = 1f)
        {
            if (lineHeight == 0)
            {
                lineHeight = fontFile.Common.LineHeight;
            }
            int charsLeft = appearProgress >= 1f ? text.Length : (int)(text.Length * MathHelper.Max(appearProgress, 0f));
            string[] lines = text.Split(lineSeparator);
            for (int i = 0; i < lines.Length && charsLeft > 0; i++)
            {
                string line = lines[i];
                float x = position.X;
                if (alignment == TextAlignment.Center)
                {
                    x -= (int)(MeasureString(line) / 2);
                }
                else if (alignment == TextAlignment.Right)
                {
                    x -= MeasureString(line);
                }
                float y = position.Y + i * lineHeight;
                foreach (char c in line)
                {
                    if (charsLeft-- <= 0)
                    {
                        break;
                    }
                    FontChar fontChar;
                    if (characterMap.TryGetValue(c, out fontChar))
                    {
                        Rectangle source = new Rectangle(fontChar.X, fontChar.Y, fontChar.Width, fontChar.Height);
                        spriteBatch.Draw(texture, new Vector2(x + fontChar.XOffset, y + fontChar.YOffset), source, color);
                        x += fontChar.XAdvance + extraSpacing;
                    }
                }
                charsLeft--;
            }
        }
    }
}
