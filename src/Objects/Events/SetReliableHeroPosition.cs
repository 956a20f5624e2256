/*
 * Hands the hero a fixed position through ByPassLasyGroundPosition on every update in which the
 * hero overlaps a fixed rectangle. That position is the rectangle's horizontal center, 32 pixels
 * above its bottom. The bounds are set once in the constructor, and the empty
 * CalculateCollisionBounds keeps them from being recomputed. The rectangle is drawn only when
 * debug drawing is on.
 */
using MelneTia.Scenes;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace MelneTia.Objects.Events
{
    class SetReliableHeroPosition : Object2D
    {
        private Hero _hero;
        private Vector2 _reliablePosition;

        public SetReliableHeroPosition(Rectangle rect) : base(null)
        {
            _reliablePosition = new Vector2(rect.Center.X, rect.Bottom - 32);
            collisionBounds = rect;
            collidesWithSolid = false;
            ignoresCollision = true;
        }

        public override void Initialize()
        {
            _hero = Sandbox.Self.hero;
        }

        public override void Update(GameTime gameTime)
        {
            if (_hero.collisionBounds.Intersects(collisionBounds))
            {
                _hero.ByPassLasyGroundPosition(_reliablePosition);
            }
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            if (HeroGame.DrawDebug)
            {
                spriteBatch.DrawRectangle(collisionBounds, Color.Orange);
            }
        }

        public override void CalculateCollisionBounds()
        {
        }
    }
}
