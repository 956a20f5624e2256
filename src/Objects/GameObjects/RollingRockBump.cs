/*
 * Kicks the first AztecRollingRock in the scene upward. On every frame that the rock's bounds
 * overlap the area while its center is right of the area's center, its vertical speed is set to
 * -7.
 */
using System.Linq;
using MelneTia.Core;
using MelneTia.Objects.Enemies;
using MelneTia.Objects.GameObjects;
using MelneTia.Scenes;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace MelneTia.Objects.GameObjects
{
    public class RollingRockBump : Object2D
    {
        private Rectangle _area;
        private AztecRollingRock _rollingrock;
        private bool _enabled;


        public RollingRockBump(Rectangle area) : base(null)
        {
            _area = area;
            lowPriority = true;
            ignoresCollision = true;
            _enabled = true;
        }

        public void Enable()
        {
            _enabled = true;
        }

        public override void Initialize()
        {
            // Null when the scene has no rolling rock, in which case Update does nothing.
            _rollingrock = Sandbox.Self.GetObjects<AztecRollingRock>().FirstOrDefault();
            base.Initialize();
        }

        public override void Update(GameTime gameTime)
        {
            if (_rollingrock == null) return;
            // Because of the center test, only a rock whose center lies in the right half of the
            // area is kicked.
            if (_area.Intersects(_rollingrock.collisionBounds) && _rollingrock.collisionBounds.Center.X > _area.Center.X)
            {
                _rollingrock.Velocity.Y = -7f;
                _enabled = false;
            }
        }

    }
}
