/*
 * Polyline slope from a tilemap object that pushes the hero or a pushable ice box down its incline
 * while they stand on ice on its surface. The constructor moves the points to world space, finds
 * their bounding box and works out the slope direction. OnCollide uses GetPoint to find the
 * surface height under the object's centre.
 */
using MelneTia.Engine.Utils;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;
using System.Collections.Generic;
using System.Linq;

namespace MelneTia.Objects.GameObjects
{
    class SlipperySlope : Object2D
    {
        public List<Vector2> points;

        Rectangle bounds;

        bool downLeft;


        public SlipperySlope(DumaCommon.Engine.Tilemap.ObjectTemplate template, Vector2 position) : base(null)
        {
            points = template.Polyline;
            Position = position;
            points.Offset(position);
            // Integer bounding box of all the points, which is later inflated into the collision
            // box.
            int minX = int.MaxValue, minY = int.MaxValue;
            int maxX = int.MinValue, maxY = int.MinValue;
            foreach(Vector2 v in points)
            {
                if (minX > v.intX()) { minX = v.intX(); }
                if (minY > v.intY()) { minY = v.intY(); }
                if (maxX < v.intX()) { maxX = v.intX(); }
                if (maxY < v.intY()) { maxY = v.intY(); }
            }

            // Rotate is applied when the first point lies to the right of the second, before
            // downLeft is read from those two points.
            if(points[0].X > points[1].X)
            {
                points.Rotate();
            }

            collidesWithSolid = false;
            // Screen Y grows downward, so a first point lower than the second marks a slope that
            // falls toward the left.
            downLeft = points[0].Y > points[1].Y;
            bounds = new Rectangle(minX, minY, maxX - minX, maxY - minY);
        }

        public override void OnCollide(Object2D otherObject)
        {
           
                if (otherObject is Hero)
                {
                Point p = GetPoint((otherObject as Hero).collisionBounds.Center.X);
                // The surface point is raised 6 pixels for the hero, and 12 for the box, so it
                // lands inside an object resting on the slope. Only then, and only on ice, 0.1 per
                // update is added downward and along the slope.
                p.Y -= 6;
                    if ((otherObject as Hero).onIce && (otherObject as Hero).collisionBounds.Contains(p))
                    {
                        if (downLeft)
                        {
                            (otherObject as Hero).Velocity += new Vector2(-0.1f, 0.1f);
                        }
                        else
                        {
                            (otherObject as Hero).Velocity += new Vector2(0.1f, 0.1f);
                        }
                    }
                }
                if (otherObject is PushableIceBox)
                {
                Point p = GetPoint((otherObject as PushableIceBox).collisionBounds.Center.X);
                p.Y -= 12;
                if ((otherObject as PushableIceBox).onIce && (otherObject as PushableIceBox).collisionBounds.Contains(p))
                    {
                        if (downLeft)
                        {
                            (otherObject as PushableIceBox).Velocity += new Vector2(-0.1f, 0.1f);
                        }
                        else
                        {
                            (otherObject as PushableIceBox).Velocity += new Vector2(0.1f, 0.1f);
                        }
                    }
                }
            

            base.OnCollide(otherObject);
        }

        public override void CalculateCollisionBounds()
        {
            collisionBounds = bounds;
            // The box grows 32 on every side, so objects just above or beside the slope still
            // reach OnCollide.
            collisionBounds.Inflate(32, 32);
        }

        /// <summary>
        /// Linear interpolation on the first segment whose X span holds x, in either order. Points
        /// (0,100) and (40,120) give y 105 at x 10. If x lies outside every segment, Y stays 0.
        /// </summary>
        private Point GetPoint(float x)
        {
            Vector2 v = Vector2.Zero;
            v.X = x;
            Vector2 lastPoint, nextPoint;
            lastPoint = nextPoint = Vector2.Zero;
            for (int i = 0; i < points.Count - 1; i++)
            {
                if ((x >= points[i].X && x <= points[i + 1].X) || (x <= points[i].X && x >= points[i + 1].X))
                {

                    lastPoint = points[i];
                    nextPoint = points[i + 1];
                    v.Y = (nextPoint.Y - lastPoint.Y) * (x - lastPoint.X) / (nextPoint.X - lastPoint.X) + lastPoint.Y;
                    break;
                }
            }
            return v.ToPoint();
        }
    }
}
