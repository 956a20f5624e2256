/*
 * A togglable wall that penguin minions and the penguin boss pass through, while other objects
 * collide with it as usual.
 */
using Microsoft.Xna.Framework;

namespace MelneTia.Objects
{
    class PenguinWall : Object2D
    {
        public Rectangle Area;
        public bool Active = true;
        public PenguinWall(Rectangle area, bool semiSolid, bool deactivate)
            : base(null)
        {
            // Area keeps the full rectangle so Trigger can restore it after the bounds were
            // emptied.
            collisionBounds = area;
            Area = area;

            if (deactivate)
            {
                Active = false;
                collisionBounds = Rectangle.Empty;
            }

            isSolid = !semiSolid;
            // semiSolid picks exactly one of the solid and semi-solid modes.
            isSemiSolid = semiSolid;

            ignoreCollisionWith.Add(typeof(PenguinMinion));
            ignoreCollisionWith.Add(typeof(PenguinBoss));
        }

        public override void CalculateCollisionBounds()
        {
            if (Active)
            {
                collisionBounds = Area;
            }
            else
            {
                collisionBounds = Rectangle.Empty;
            }
        }
        /// <summary>
        /// Each call flips Active and swaps the bounds between Area and empty.
        /// </summary>
        public override void Trigger()
        {
            if (Active)
            {
                Active = false;
                collisionBounds = Rectangle.Empty;
            }
            else
            {
                Active = true;
                collisionBounds = Area;
            }

        }
        public override void Draw(Microsoft.Xna.Framework.Graphics.SpriteBatch spriteBatch)
        {
            // Visible only as a debug outline.
            if (HeroGame.DrawDebug)
            {
                spriteBatch.DrawRectangle(collisionBounds, Color.Wheat);
            }
        }
        public override void OnCollide(Object2D otherObject)
        {
            base.OnCollide(otherObject);
        }
    }
}
