namespace MelneTia.HUD
{
    // Medidas da tela virtual do jogo
    static class Layout
    {
        public static readonly Area FullSize = new Area(853, 360);

        public struct Area
        {
            public int Width;
            public int Height;

            public Area(int width, int height)
            {
                Width = width;
                Height = height;
            }

            public int WidthHalf => Width / 2;
            public int CenterX => Width / 2;
            public int CenterY => Height / 2;
        }
    }
}
