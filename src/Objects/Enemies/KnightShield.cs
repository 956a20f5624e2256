/*
 * A gravity-free solid box whose bounds the owning Knight sets every frame. It hurts a touching
 * hero for 2 only when the upward PointCast against that hero succeeds, and it then defers to the
 * base collision handling.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace MelneTia.Objects.Enemies
{
    class KnightShield : DynamicObject
    {
        
        public KnightShield() : base(null)
        {
            ApplyGravity = false;
        }

        public override void CalculateCollisionBounds()
        {
            //collisionBounds is defined by the owning knight
        }

        public override void OnCollide(Object2D otherObject)
        {
            if (otherObject is Hero)
            {
                if(PointCast(Object2D.Facing.UP, otherObject))
                {
                    (otherObject as Hero).Hurt(2, collisionBounds);
                }
            }
            base.OnCollide(otherObject);
        }
    }
}
