/*
 * Turns collision of one named InvisibleWall on or off when the hero overlaps a fixed rectangle:
 * with enable true the wall blocks, with false it is ignored. Initialize looks up both the hero
 * and the wall, so Update depends on it having run first. The wall keeps its last setting after
 * the hero leaves the rectangle.
 */
using MelneTia.Core;
using MelneTia.Scenes;
using Microsoft.Xna.Framework;

namespace MelneTia.Objects.GameObjects
{
    class ArenaWallCheck : Object2D
    {

        private Hero _hero;
        private bool _enable;

        private InvisibleWall _invisibleWall;
        private string _wallName;

        public ArenaWallCheck(Rectangle area, string wallName, bool enable):base(null)
        {
            collisionBounds = area;
            _enable = enable;
            collidesWithSolid = true;
            _wallName = wallName;
        }

        public override void Initialize()
        {
            _hero = Sandbox.Self.hero;
            _invisibleWall = Sandbox.Self.GetObjectByName<InvisibleWall>(_wallName);
            base.Initialize();
        }

        /// <summary>
        /// Left empty so the area assigned in the constructor is never recomputed from position or
        /// texture.
        /// </summary>
        public override void CalculateCollisionBounds()
        {
        }

        public void Reset()
        {
            collidesWithSolid = false;
        }

        public override void Update(GameTime gameTime)
        {
            if (collisionBounds.Intersects(_hero.collisionBounds))
            {
                if (_enable)
                {
                    _invisibleWall.ignoresCollision = false;
                }
                else
                {
                    _invisibleWall.ignoresCollision = true;
                }
            }
            base.Update(gameTime);
        }


    }
}
