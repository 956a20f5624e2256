/*
 * Makes the pillar a platform for the boss alone. It is not solid and skips minions and the hero.
 * While SimulateSolid is true, it stands the boss on its top edge and turns off the boss's
 * gravity.
 */
using MelneTia.Core;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MelneTia.Objects.Enemies;
using MelneTia.Scenes;

namespace MelneTia.Objects
{
    class PenguinPillar : Object2D
    {

        public bool SimulateSolid = true;

        public PenguinPillar()
            : base(Loader.LoadTexture("Enemies/DLC_MINIBOSS/genpenguin/genpenguin_pilar", Loader.ContentGroup.LEVEL))
        {

            isSolid = false;
            ignoreCollisionWith.Add(typeof(PenguinMinion));
            ignoreCollisionWith.Add(typeof(Hero));

            spriteLayer = 1;
        }


        public override void CalculateCollisionBounds()
        {
            if (texture == null)
            {
                collisionBounds = Rectangle.Empty;
                return;
            }

            // The hit box is a thin strip along the top: inset 30 pixels on each side, 3 pixels
            // down, and 10% of the texture height tall. A 200-wide texture at scale 1 gives a
            // 140-wide strip.
            collisionBounds = new Rectangle((int)(Position.X - Width * getOriginFactor().X) + 30,
                                    (int)(Position.Y - Height * getOriginFactor().Y) + 3,
                                    (int)(texture.Width * ScaleX) - 60,
                                (int)(texture.Height * 0.1f));
        }

        public override void OnCollide(Object2D otherObject)
        {
            if (!SimulateSolid)
                return;

            if (!(otherObject is PenguinBoss))
                return;

            var o = otherObject as PenguinBoss;

            // Snapping the boss to the strip's Top, with vertical speed zeroed and gravity off,
            // holds it on the pillar.
            o.Position.Y = collisionBounds.Top;
            o.Velocity.Y = 0;
            o.ApplyGravity = false;
        }
    }
}
