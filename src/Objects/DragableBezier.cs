/*
 * Holds the control points of a Bezier curve and evaluates it by repeated linear interpolation.
 * When DrawableAndDragable is set, points can be picked up with the mouse and dragged in world
 * space. Draw then shows the points, the control polygon, the curve, and a preview square whose
 * curve parameter follows the mouse's X position.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework;

using MelneTia.Core;
using MelneTia.Engine.Core;

namespace MelneTia.Objects
{
    //Interface flutuante que permitia criar os bezier a partir da visualizacao do jogador
    class DragableBezier
    {
        List<Vector2> points;
        int? dragging;

        public bool DrawableAndDragable;

        public float Velocity;
        public int NumBolinhas;


        /// <summary>
        /// Points are spaced 20 pixels apart along X. This constructor leaves Velocity at 0 and
        /// DrawableAndDragable false.
        /// </summary>
        public DragableBezier(Vector2 pos,int numPoints)
        {
            points = new List<Vector2>();
            for(int i=0;i<numPoints;i++)
            {
                points.Add(pos + new Vector2(20*i,0));
            }
        }
        public DragableBezier(List<Vector2> points,float velocity,int numBolinhas = 0)
        {
            this.points = points;
            this.Velocity = velocity;
            this.NumBolinhas = numBolinhas;
            DrawableAndDragable = false;
        }

		public void Update(Engine.Core.Camera2D camera)
		{
            if (DrawableAndDragable)
            {
                if (Controller.MouseLeftPressed())
                {
                    for (int i = 0; i < points.Count(); i++)
                    {
                        // Converts the mouse from screen to world space by adding the camera
                        // position and subtracting (320, 180), treating the camera position as the
                        // view centre.
                        Vector2 mouseWorld = Controller.MousePosition + camera.position - new Vector2(320, 180);
                        if (new Rectangle(mouseWorld.intX(), mouseWorld.intY(), 1, 1).Intersects(new Rectangle(points[i].intX() - 5, points[i].intY() - 5, 10, 10)))
                        {
                            // The loop does not stop at the first hit, so when several 10×10
                            // handles overlap, the last one wins.
                            dragging = i;
                        }
                    }
                }

                if (dragging != null)
                {
                    // The grabbed point follows the mouse every frame until the button is
                    // released.
                    points[(int)dragging] = Controller.MousePosition + camera.position - new Vector2(320, 180);
                    if (Controller.MouseLeftReleased())
                    {
                        getString();
                        dragging = null;
                    }
                }
            }
		}
        public Vector2 getPosition(float time)
        {
            return Bezier(points, time);
        }

		/// <summary>
		/// Each pass replaces n points with the n-1 lerps between neighbours until one point
		/// remains. Example: three points at fraction 0.5 become two midpoints, then the midpoint
		/// of those. An empty list makes First throw.
		/// </summary>
		Vector2 Bezier(List<Vector2> pointList, float fraction)
		{
			if (pointList.Count() > 1)
			{
				List<Vector2> interpolated = new List<Vector2>();
				for (int i = 0; i < pointList.Count() - 1; i++)
				{
					interpolated.Add(Vector2.Lerp(pointList[i], pointList[i + 1], fraction));
				}
				return Bezier(interpolated, fraction);
			}
			return pointList.First();
		}

        /// <summary>
        /// Builds a line of "new Vector2(x, y), " entries, one per point, using integer
        /// coordinates.
        /// </summary>
        public void getString()
        {
            string _out = "";
            foreach(Vector2 p in points)
            {
                _out += "new Vector2(" + p.intX() + ", "+p.intY() + "), ";
            }
        }

		public void Draw(SpriteBatch spriteBatch)
		{        
            if (DrawableAndDragable)
            {
                for (int i = 0; i < points.Count(); i++)
                {
                    spriteBatch.DrawRectangle(new Rectangle(points[i].intX() - 5, points[i].intY() - 5, 10, 10), Color.Red);
                    if (i < points.Count() - 1)
                    {
                        LineBatch.DrawLine(spriteBatch, Color.Orange, points[i], points[i + 1]);
                    }
                }

                // The curve is drawn as about 100 straight segments with a step of 0.01 in the
                // parameter.
                for (float i = 0; i < 0.99; i += 0.01f)
                {
                    LineBatch.DrawLine(spriteBatch, Color.OrangeRed, getPosition(i), getPosition(i + 0.01f));

                }

                // Maps mouse X to a parameter from 0 at the left edge to 1 at the back buffer's
                // right edge.
                float theta = (float)Controller.MouseX / (float)HeroGame.Self.Graphics.PreferredBackBufferWidth;
                    
                spriteBatch.DrawRectangle(new Rectangle(getPosition(theta).intX() - 5, getPosition(theta).intY() - 5, 10, 10), Color.GreenYellow);
            }
		}
    }
}
