using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace MelneTia.Engine.Utils
{
    public static class JewUtils
    {
        // divide a textura em columns x rows pedaços (fontes para partículas de estilhaços)
        public static List<Rectangle> ShatterSource(this Texture2D texture, int columns, int rows)
        {
            List<Rectangle> sources = new List<Rectangle>();
            int width = texture.Width / columns;
            int height = texture.Height / rows;
            for (int y = 0; y < rows; y++)
                for (int x = 0; x < columns; x++)
                    sources.Add(new Rectangle(x * width, y * height, width, height));
            return sources;
        }

        public static int RoundToNearestMultiple(this float n, int multiple)
        {
            return ExtensionMethods.RoundToNearestMultiple(n, multiple);
        }
    }
}
