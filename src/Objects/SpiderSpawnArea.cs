/*
 * Marks a rectangular spider spawn region with a facing direction. It takes no part in collision,
 * is outlined only in debug drawing, and gives the top centre of its area as the respawn point.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MelneTia.Engine.Core.Objects;

namespace MelneTia.Objects
{
    class SpiderSpawnArea : Object2D
    {
		public Rectangle _area;
		public readonly bool FacingLeft;
		public SpiderSpawnArea(bool facingLeft, Rectangle area) : base(null)
		{
			ignoresCollision = true;
			_area = area;
			FacingLeft = facingLeft;
		}

        /// <summary>
        /// Left empty, so the area never becomes collision bounds.
        /// </summary>
        public override void CalculateCollisionBounds()
        {
                       
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
			if (HeroGame.DrawDebug)
			{
				spriteBatch.DrawRectangle(_area, Color.GreenYellow);
			}
        }

		public Vector2 GetRespawnPoint()
		{
			// Example: an area at (100, 200) of size 50×30 gives the point (125, 200).
			return new Vector2(_area.Center.X, _area.Top);
		}
    }
}
