/*
 * Invisible anchor region for the hookshot, fixed to the rectangle given at construction. It never
 * collides with solids, ignores collision, and Enabled returns true here, with subclasses able to
 * override it.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MelneTia.Scenes;
using MelneTia.Engine.Core.Particles;
using MelneTia.Engine.Core;

namespace MelneTia.Objects.GameObjects
{
    class HookshotTarget : Object2D
    {

        public HookshotTarget(Rectangle area) : base(null)
        {
            this.collisionBounds = area;
            this.collidesWithSolid = false;
            this.ignoresCollision = true;
        }

        public override void CalculateCollisionBounds()
        {
            // The bounds are never recomputed from Position, so the constructor's rectangle stays
            // in force.
            return;
        }

        public virtual bool Enabled()
        {
            return true;
        }
    }
  
}
