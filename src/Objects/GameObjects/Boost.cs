/*
 * A fixed trigger rectangle that calls Boost on any MinecartHero touching it; its bounds are set
 * only in the constructor.
 */
using Microsoft.Xna.Framework;

using MelneTia.Scenes;
using MelneTia.Engine.Core;
using MelneTia.Objects.Enemies;

namespace MelneTia.Objects.GameObjects
{
    class Boost : Object2D
    {
        public Boost(Rectangle area):base(null)
        {
            collisionBounds = area;
            collidesWithSolid = false;
        }

        public override void CalculateCollisionBounds()
        {
            //Handled in constructor
        }

        public override void OnCollide(Object2D otherObject)
        {
            if (otherObject is MinecartHero)
                (otherObject as MinecartHero).Boost();

            base.OnCollide(otherObject);
        }
    }
}
