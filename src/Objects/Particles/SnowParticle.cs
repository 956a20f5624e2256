/*
 * Snow particle tinted dark green. On its first update only, its horizontal speed is pulled part
 * of the way toward -3 by a random factor.
 */
using MelneTia.Engine.Core.Particles;
using MelneTia.Scenes;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace MelneTia.Objects.Particles
{
    public class SnowParticle : Particle
    {
        public SnowParticle(Texture2D texture, Vector2 position) :
            base(texture, position)
        {
            color = Color.DarkGreen;
        }

        private bool speedFix;

        public override void Update()
        {
            if (!speedFix)
            {
                velocity.X = MathHelper.Lerp(velocity.X, -3, RNG.NextFloat());
                speedFix = true;
            }

            base.Update();
        }

        public override bool IsKill()
        {
            // Removed once Y passes 180 + camera Y or rises above -20 - camera Y.
            return position.Y > 180 + Sandbox.Self.cameraPosition.Y || position.Y < -20 - Sandbox.Self.cameraPosition.Y;
        }
    }
}
