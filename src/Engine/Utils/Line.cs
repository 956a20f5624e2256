using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace MelneTia.Engine.Utils
{
    // pontos inteiros de (x0, y0) até (x1, y1) (Bresenham)
    public class Line
    {
        public List<Point> points = new List<Point>();

        public Line(int x0, int y0, int x1, int y1)
        {
            int dx = Math.Abs(x1 - x0), sx = x0 < x1 ? 1 : -1;
            int dy = -Math.Abs(y1 - y0), sy = y0 < y1 ? 1 : -1;
            int err = dx + dy;
            while (true)
            {
                points.Add(new Point(x0, y0));
                if (x0 == x1 && y0 == y1)
                    break;
                int e2 = 2 * err;
                if (e2 >= dy) { err += dy; x0 += sx; }
                if (e2 <= dx) { err += dx; y0 += sy; }
            }
        }
    }
}
