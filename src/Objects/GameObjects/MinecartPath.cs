/*
 * A track built from a map polyline, offset to the object's position. Its collision box is the
 * polyline's bounding box grown by 20, then by another 32, on every side. When a live MinecartHero
 * overlaps it, it finds the segment under the cart's X and interpolates the track height there. If
 * that point lies in the cart's JumpBounds, it steers and snaps the cart onto the track. A cart
 * already held by another path is skipped until MinecartHero.PostUpdate lets it go.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MelneTia.Engine.Core.Objects;
using MelneTia.Objects.Enemies;
using DumaCommon.Engine.Tilemap;
using MelneTia.Objects.Events;

namespace MelneTia.Objects.GameObjects
{
    class MinecartPath : Object2D
    {
        public List<Vector2> points;

        private Rectangle bounds;
        private Point importantPoint;

        public MinecartPath(ObjectTemplate template, Vector2 position) : base((Texture2D)null)
        {
            points = template.Polyline;
            Position = position;

            collidesWithSolid = false;

            points.Offset(position);
            int minX, minY, maxX, maxY;
            // Starting at the extremes lets the first point set all four bounds.
            minX = minY = int.MaxValue;
            maxX = maxY = int.MinValue;
            foreach (Vector2 p in points)
            {
                if (minX > p.intX())
                    minX = p.intX();
                if (minY > p.intY())
                    minY = p.intY();
                if (maxX < p.intX())
                    maxX = p.intX();
                if (maxY < p.intY())
                    maxY = p.intY();
            }

            ignoreCollisionWith.Add(typeof(CrashArea));
            ignoreCollisionWith.Add(typeof(MinecartPath));
            ignoreCollisionWith.Add(typeof(Coin));
            ignoreCollisionWith.Add(typeof(Scorpion));
            ignoreCollisionWith.Add(typeof(ZombieSnake));
            ignoreCollisionWith.Add(typeof(CartObstacle));
            ignoreCollisionWith.Add(typeof(Boost));
            ignoreCollisionWith.Add(typeof(EventTrigger));
            ignoreCollisionWith.Add(typeof(MinecartFlyingSnake));          

            bounds = new Rectangle(
                minX,
                minY,
                maxX - minX,
                maxY - minY);
            // Grows each side by 20, so a 100-wide polyline gives a 140-wide rectangle.
            bounds.Inflate(20, 20);
        }

        public override void OnCollide(Object2D otherObject)
        {
            if (otherObject is MinecartHero)
            {
                MinecartHero cart = otherObject as MinecartHero;

                // A dead cart no longer follows any track.
                if (cart.Dead)
                    return;

                // Only one path steers a cart at a time: either the cart is free, or it is held by
                // this path.
                if (cart.CurrentPath == null || cart.CurrentPath == this)
                {
                    Vector2 p1, p2;
                    Point c = GetPoint(cart.GetCheckCoordinate().X, out p1, out p2);
                    importantPoint = c;

                  
                    // Steering and snapping happen only when the track point lies in the strip
                    // just below the cart, so a track passing far above or below is ignored.
                    if (cart.JumpBounds.Contains(c))
                    {                     
                        cart.CalculateDirection(p1, p2);

                        bool valid = cart.SetY(c.Y);
                        if (valid)
                        {
                            // The claim is made only when SetY accepted the snap, so a cart still
                            // rising from a jump stays unclaimed.
                            cart.CurrentPath = this;
                        }

                    }
                }
                
            }
            base.OnCollide(otherObject);
        }

        public override void CalculateCollisionBounds()
        {
            collisionBounds = bounds;
            // A further 32 on top of the stored 20 makes a margin of 52 pixels around the
            // polyline.
            collisionBounds.Inflate(32, 32);
        }

        /// <summary>
        /// Takes the first segment whose X range contains x, in either direction, and interpolates
        /// Y linearly. For example, p1 (0, 100), p2 (100, 50) and x = 40 give Y = (−50 × 40) / 100
        /// + 100 = 80. If no segment matches, the result is (x, 0) with both segment points zero.
        /// ToPoint truncates to whole pixels.
        /// </summary>
        Point GetPoint(float x, out Vector2 p1, out Vector2 p2)
        {
            Vector2 point = Vector2.Zero;
            point.X = x;

            p1 = p2 = Vector2.Zero;
            for(int i = 0; i < points.Count - 1; i++)
            {
                if ((x >= points[i].X && x <= points[i + 1].X) || (x <= points[i].X && x >= points[i + 1].X))
                {
                    p1 = points[i];
                    p2 = points[i + 1];
                    point.Y = ((p2.Y - p1.Y) * (x - p1.X)) / (p2.X - p1.X) + p1.Y;
                    break;
                }
            }
            
            return point.ToPoint();
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            base.Draw(spriteBatch);
        }
    }
}
