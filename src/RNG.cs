using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace MelneTia
{
    public static class RNG
    {
        public static Random rand = new Random();

        // max exclusivo, como Random.Next
        public static int NextInt(int min, int max)
        {
            return rand.Next(min, max);
        }

        public static float NextFloat()
        {
            return (float)rand.NextDouble();
        }

        public static float NextFloat(float min, float max)
        {
            return min + (float)rand.NextDouble() * (max - min);
        }

        public static float NextFloat(Vector2 range)
        {
            return NextFloat(range.X, range.Y);
        }

        public static double NextDouble(double min, double max)
        {
            return min + rand.NextDouble() * (max - min);
        }

        public static bool NextBool()
        {
            return rand.Next(2) == 0;
        }

        public static bool NextBool(float chance)
        {
            return rand.NextDouble() < chance;
        }

        public static Vector2 NextVector2(Rectangle area)
        {
            return new Vector2(NextFloat(area.Left, area.Right), NextFloat(area.Top, area.Bottom));
        }

        public static Vector2 NextVector2(float minX, float maxX, float minY, float maxY)
        {
            return new Vector2(NextFloat(minX, maxX), NextFloat(minY, maxY));
        }

        public static Vector2 RandomPointInRadius(float x, float y, float radius)
        {
            float angle = NextFloat(0f, MathHelper.TwoPi);
            float distance = radius * (float)Math.Sqrt(rand.NextDouble());
            return new Vector2(x + (float)Math.Cos(angle) * distance, y + (float)Math.Sin(angle) * distance);
        }

        public static T RandomFromEnum<T>()
        {
            Array values = Enum.GetValues(typeof(T));
            return (T)values.GetValue(rand.Next(values.Length));
        }

        public static T WeightedRandom<T>(List<T> options, List<int> weights)
        {
            int total = 0;
            for (int i = 0; i < weights.Count; i++)
                total += weights[i];
            int roll = rand.Next(total);
            for (int i = 0; i < options.Count; i++)
            {
                if (roll < weights[i])
                    return options[i];
                roll -= weights[i];
            }
            return options[options.Count - 1];
        }
    }
}
