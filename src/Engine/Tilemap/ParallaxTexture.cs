using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace MelneTia.Engine.Tilemap
{
    // Camada de imagem do mapa: 0 = parada na tela, 1 = anda junto com o mapa
    public class ParallaxTexture
    {
        public static float gambiarraOffset;

        public Texture2D texture;
        public float scrollSpeedX, scrollSpeedY;
        public Vector2 position;
        public bool fixOnTop;
        public bool LockY;
        public bool LoopY;

        public ParallaxTexture(string path, float scrollSpeedX, float scrollSpeedY, Vector2 position)
        {
            texture = Loader.LoadTexture(path, Loader.ContentGroup.LEVEL);
            this.scrollSpeedX = scrollSpeedX;
            this.scrollSpeedY = scrollSpeedY;
            this.position = position;
        }

        // cameraOffset: centro da camera; o spriteBatch ja usa a matriz da camera
        public void Draw(SpriteBatch spriteBatch, Vector2 cameraOffset)
        {
            Vector2 screen = cameraOffset - new Vector2(426, 180);

            float x = position.X + gambiarraOffset + screen.X * (1 - scrollSpeedX);
            float y = LockY ? screen.Y + position.Y : position.Y + screen.Y * (1 - scrollSpeedY);
            if (fixOnTop)
                y = Math.Min(y, screen.Y);

            int w = texture.Width, h = texture.Height;
            x += (float)Math.Floor((screen.X - x) / w) * w;
            float lastY = y;
            if (LoopY)
            {
                y += (float)Math.Floor((screen.Y - y) / h) * h;
                lastY = screen.Y + 360;
            }

            for (float j = y; j <= lastY; j += h)
                for (float i = x; i < screen.X + 853; i += w)
                    spriteBatch.Draw(texture, new Vector2((int)i, (int)j), Color.White);
        }
    }
}
