/*
 * Draws a template's polyline as deep pink line segments between consecutive points, shifted by
 * the object's placement position, with no texture or collision.
 */
using DumaCommon.Engine.Tilemap;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.Collections.Generic;

namespace MelneTia.Objects.GameObjects
{
    class LineVisualizer : Object2D
    {
        public List<Vector2> points;
        public LineVisualizer(ObjectTemplate template, Vector2 position) : base(null)
        {
            // The template's list object is assigned here, not copied.
            this.points = template.Polyline;
            this.Position = position;
            this.ignoresCollision = true;

            points.Offset(position);
        }

        public override void CalculateCollisionBounds()
        {
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            // Draws Count - 1 segments; a list with fewer than two points draws none.
            for (int i = 0; i < this.points.Count - 1; i++)
            {
                LineBatch.DrawLine(spriteBatch, Color.DeepPink, this.points[i], this.points[i + 1]);
            }

            base.Draw(spriteBatch);
        }
    }
}
