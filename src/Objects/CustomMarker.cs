/*
 * An invisible rectangular marker whose collision bounds are always its area. It ignores
 * collisions with the types listed here and draws its outline only when debug drawing is on.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using MelneTia.Engine.Core.Objects;

namespace MelneTia.Objects
{
	class CustomMarker : Object2D
	{
		public Rectangle area;
		public CustomMarker(Rectangle area) : base(null)
		{
            this.area = area;
			collisionBounds = area;
			collidesWithSolid = false;
			// Projectiles of this type, water areas, invisible walls and coins are all excluded
			// from collision with this marker.
			ignoreCollisionWith.Add(typeof(Projectiles.PunchArrow));
            ignoreCollisionWith.Add(typeof(MelneTia.Objects.GameObjects.WaterArea));
            ignoreCollisionWith.Add(typeof(MelneTia.Objects.InvisibleWall));
            ignoreCollisionWith.Add(typeof(MelneTia.Objects.GameObjects.Coin));
			ignoresCollision = true;
		}

        public override void CalculateCollisionBounds()
        {
            // Resets the bounds to area on every recalculation, so Position has no effect on where
            // the marker sits.
            collisionBounds = area;
        }
        public override void Draw(SpriteBatch spriteBatch)
        {
			if (HeroGame.DrawDebug)
			{
				spriteBatch.DrawRectangle(area, color);
			}
        }
	}
}
