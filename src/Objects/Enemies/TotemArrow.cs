/*
 * A turret arrow that ignores wind areas. For its first 15 updates it passes through terrain and
 * turrets, which lets it clear the TotemTurret that fired it. On the 15th update it starts
 * colliding with solids and turrets, and it keeps doing so for the rest of its flight.
 */
namespace MelneTia.Objects.Enemies
{
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;
    using Objects.GameObjects;
    using Objects.Projectiles;
    using System;

    internal class TotemArrow : PunchArrow
    {
        public TotemArrow(Vector2 v, int d, Texture2D t, Point p) : base(v, d, t, p)
        {
            ignoredTypes.Add(typeof(WindArea));
            ignoreCollisionWith.Add(TotemTurretType);
            collidesWithSolid = false;
        }

        public override void Update(GameTime gameTime)
        {
            count++;
            // count keeps rising past 15, so this switch happens only once.
            if (count == 15)
            {
                collidesWithSolid = true;
                ignoreCollisionWith.Remove(TotemTurretType);
            }
            base.Update(gameTime);
        }

        private int count;

        private static Type TotemTurretType = typeof(TotemTurret);
    }
}
