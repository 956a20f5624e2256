/*
 * An invisible, non-solid zone that, while armed, spawns a SpawnerBeam over the bounds of the
 * first Lift it touches, then disarms until Reset is called.
 */
namespace MelneTia.Objects.GameObjects
{
    using MelneTia.Core;
    using MelneTia.Engine.Utils;
    using MelneTia.Objects.Enemies;
    using MelneTia.Scenes;
    using Microsoft.Xna.Framework;

    internal class BeamTrigger : Object2D
    {
        private string _enemyClass = "";
        private bool _activated;
        public BeamTrigger(Rectangle area, string enemyClass) : base(null)
        {
            _enemyClass = enemyClass;
            collisionBounds = area;
            collidesWithSolid = false;
            _activated = true;
        }

        public void Reset()
        {
            _activated = true;
        }

        /// <summary>
        /// Left empty so the area given to the constructor stays the collision box and is never
        /// recomputed from a position or texture.
        /// </summary>
        public override void CalculateCollisionBounds() {}

        public override void OnCollide(Object2D otherObject)
        {
            if (!_activated)
                return;

            if(otherObject is Lift)
            {
                Sandbox.Self.AddObject(new SpawnerBeam(otherObject.collisionBounds, _enemyClass));
                _activated = false;
            }
            base.OnCollide(otherObject);
        }
    }
}
