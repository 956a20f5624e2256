/*
 * Implements a solid rectangular barrier that also blocks ethereal objects.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MelneTia.Scenes;

namespace MelneTia.Objects.GameObjects
{
    class GridBarrier : Object2D
    {
        Rectangle bounds;

        public GridBarrier(Rectangle bounds) : base(null)
        {
            this.bounds = bounds;
            isSolid = true;
            ignoresEthereal = true;
        }

        public override void CalculateCollisionBounds()
        {
            collisionBounds = bounds;
        }

        public override void OnCollide(Object2D otherObject)
        {
            if (otherObject is Hero)
            {
                Hero h = (Hero)otherObject;
                // While an ethereal hero touches the barrier with an EtherealCounter between 1 and
                // 5, the counter is held at 5, so it cannot fall below 5 through that range while
                // contact lasts.
                if (h.ethereal && ((float)h.EtherealCounter).Between(1, 5))
                {
                    h.EtherealCounter = 5;
                }
            }
            base.OnCollide(otherObject);
        }
    }
}
