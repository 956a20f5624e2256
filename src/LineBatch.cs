using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace MelneTia
{
    public static class LineBatch
    {
        public static Texture2D _empty_texture;

        public static void Init(GraphicsDevice device)
        {
            _empty_texture = new Texture2D(device, 1, 1, false, SurfaceFormat.Color);
            _empty_texture.SetData(new[] { Color.White });
        }

        public static void DrawLine(SpriteBatch spriteBatch, Color color, Vector2 point1, Vector2 point2)
        {
            DrawLine(spriteBatch, color, point1, point2, 0f);
        }

        public static void DrawLine(SpriteBatch spriteBatch, Color color, Vector2 point1, Vector2 point2, float layer)
        {
            float angle = (float)Math.Atan2(point2.Y - point1.Y, point2.X - point1.X);
            float length = Vector2.Distance(point1, point2);
            spriteBatch.Draw(_empty_texture, point1, null, color, angle, Vector2.Zero, new Vector2(length, 1f), SpriteEffects.None, layer);
        }
    }
}
