/*
 * A Projectile that removes itself once it is more than maxDistance, 80 by default, from
 * initialPos; the creator must set initialPos because it is not taken from the spawn position.
 */
using MelneTia.Objects.Projectiles;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace MelneTia.Objects.Enemies
{
    class SpikeProjectile : Projectile {
        public Vector2 initialPos;
        int maxDistance;
        public SpikeProjectile(Vector2 v, int i, Texture2D t, Point p, int maxDistance = 80) : base(v, i, t, p) {
            this.maxDistance = maxDistance;
        }

        public override void Update(GameTime gameTime) {
            // This runs before base.Update, so the distance checked is the one reached by the
            // previous update.
            if (Vector2.Distance(Position, initialPos) > maxDistance) {
                kill = true;
            }
            base.Update(gameTime);
        }
    }
}
