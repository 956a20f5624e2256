using System;

namespace MelneTia
{
    // t: tempo atual, b: valor inicial, c: variação, d: duração
    public static class Tween
    {
        public static double Linear(double t, double b, double c, double d)
        {
            return c * t / d + b;
        }

        public static double QuadEaseIn(double t, double b, double c, double d)
        {
            return c * (t /= d) * t + b;
        }

        public static double QuadEaseOut(double t, double b, double c, double d)
        {
            return -c * (t /= d) * (t - 2) + b;
        }

        public static double QuadEaseInOut(double t, double b, double c, double d)
        {
            if ((t /= d / 2) < 1)
                return c / 2 * t * t + b;
            return -c / 2 * ((--t) * (t - 2) - 1) + b;
        }

        public static double CubicEaseIn(double t, double b, double c, double d)
        {
            return c * (t /= d) * t * t + b;
        }

        public static double CubicEaseOut(double t, double b, double c, double d)
        {
            return c * ((t = t / d - 1) * t * t + 1) + b;
        }

        public static double QuartEaseIn(double t, double b, double c, double d)
        {
            return c * (t /= d) * t * t * t + b;
        }

        public static double QuartEaseOut(double t, double b, double c, double d)
        {
            return -c * ((t = t / d - 1) * t * t * t - 1) + b;
        }

        public static double SineEaseOut(double t, double b, double c, double d)
        {
            return c * Math.Sin(t / d * (Math.PI / 2)) + b;
        }

        public static double ExpoEaseIn(double t, double b, double c, double d)
        {
            return t == 0 ? b : c * Math.Pow(2, 10 * (t / d - 1)) + b;
        }

        public static double ExpoEaseOut(double t, double b, double c, double d)
        {
            return t == d ? b + c : c * (-Math.Pow(2, -10 * t / d) + 1) + b;
        }

        public static double BackEaseIn(double t, double b, double c, double d)
        {
            return c * (t /= d) * t * ((1.70158 + 1) * t - 1.70158) + b;
        }

        public static double BackEaseOut(double t, double b, double c, double d)
        {
            return c * ((t = t / d - 1) * t * ((1.70158 + 1) * t + 1.70158) + 1) + b;
        }

        public static double BounceEaseOut(double t, double b, double c, double d)
        {
            if ((t /= d) < 1 / 2.75)
                return c * (7.5625 * t * t) + b;
            if (t < 2 / 2.75)
                return c * (7.5625 * (t -= 1.5 / 2.75) * t + 0.75) + b;
            if (t < 2.5 / 2.75)
                return c * (7.5625 * (t -= 2.25 / 2.75) * t + 0.9375) + b;
            return c * (7.5625 * (t -= 2.625 / 2.75) * t + 0.984375) + b;
        }

        // quiques mais baixos que BounceEaseOut
        public static double BounceEaseOutSoft(double t, double b, double c, double d)
        {
            if ((t /= d) < 1 / 2.75)
                return c * (7.5625 * t * t) + b;
            if (t < 2 / 2.75)
                return c * (3.025 * (t -= 1.5 / 2.75) * t + 0.9) + b;
            if (t < 2.5 / 2.75)
                return c * (3.025 * (t -= 2.25 / 2.75) * t + 0.975) + b;
            return c * (3.025 * (t -= 2.625 / 2.75) * t + 0.99375) + b;
        }
    }
}
