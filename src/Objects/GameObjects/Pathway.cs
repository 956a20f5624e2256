/*
 * Holds a map polyline moved to the object's position in PointList, for other code to read. It
 * ignores collisions and draws nothing.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MelneTia.Engine.Core.Objects;
using System.Collections.Generic;
using DumaCommon.Engine.Tilemap;

namespace MelneTia.Objects.GameObjects
{
    class Pathway : Object2D
    {

        public List<Vector2> PointList = new List<Vector2>();
        public Pathway(ObjectTemplate template, Vector2 position) : base((Texture2D)null)
        {
            collidesWithSolid = false;
            ignoresCollision = true;

            foreach(Vector2 point in template.Polyline)
            {
                // Each point is shifted into a new list, so the template's own points are left as
                // they are.
                PointList.Add(point + position);
            }

        }

        public override void Draw(SpriteBatch spriteBatch)
        {

        }
    }
}
