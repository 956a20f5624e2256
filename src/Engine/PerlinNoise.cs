using System;

namespace MelneTia.Engine
{
    // ruído de Perlin em uma dimensão, entre -1 e 1
    public static class PerlinNoise
    {
        private static readonly int[] permutation = CreatePermutation();

        private static int[] CreatePermutation()
        {
            int[] p = new int[512];
            Random random = new Random(0);
            for (int i = 0; i < 256; i++)
                p[i] = i;
            for (int i = 255; i > 0; i--)
            {
                int j = random.Next(i + 1);
                (p[i], p[j]) = (p[j], p[i]);
            }
            for (int i = 0; i < 256; i++)
                p[256 + i] = p[i];
            return p;
        }

        public static float Noise(float x)
        {
            int xi = (int)Math.Floor(x) & 255;
            float xf = x - (float)Math.Floor(x);
            float u = xf * xf * xf * (xf * (xf * 6 - 15) + 10);
            float g0 = Gradient(permutation[xi], xf);
            float g1 = Gradient(permutation[xi + 1], xf - 1);
            return (g0 + u * (g1 - g0)) * 2f;
        }

        private static float Gradient(int hash, float x)
        {
            return (hash & 1) == 0 ? x : -x;
        }
    }
}
