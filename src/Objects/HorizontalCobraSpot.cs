/*
 * Places both barrel and particle spawns at the top centre of the spot's rectangle, and spreads
 * particles across the rectangle's full width. CreateBurstParticles adds the requested number of
 * particles at once. UpdateParticles adds at most one particle per call, and only while the
 * inherited generation counter stays above zero. Barrels leave the spot with an upward push and
 * head toward whichever side of the spot centre the hero is on.
 */
using System;
using MelneTia.Engine.Core.Particles;
using MelneTia.Scenes;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using MelneTia.Engine.Core;
using Color = Microsoft.Xna.Framework.Color;
using Point = System.Drawing.Point;
using Rectangle = Microsoft.Xna.Framework.Rectangle;

namespace MelneTia.Objects
{
    public class HorizontalCobraSpot : CobraSpot
    {

        /// <summary>
        /// Flipped on every UpdateParticles call, so a particle can be produced only on alternate
        /// calls.
        /// </summary>
        private bool skipParticle;

        public HorizontalCobraSpot(Rectangle area, string particles, bool initialPosition, bool leftSpot = false) : base(area, particles, initialPosition, leftSpot)
        {
            ignoresCollision = true;
        }

        public override void CreateBurstParticles(int amount)
        {
            for (int i = 0; i < amount; i++)
            {
                // Only the X of this point is used later in the loop, as the middle of the
                // horizontal spread.
                Vector2 center = GetSpawnPosition();
                
                Particle p = new Particle(particleTextures[RNG.NextInt(0, 4)], GetSpawnPosition());
                p.velocity.Y = RNG.NextFloat(-5, -1);
                p.velocity.X = RNG.NextFloat(-2.5f, 2.5f);
                p.alphaDecay = 0.0025f;
                p.angle = RNG.NextFloat(0, (float)Math.PI * 2);
                // The horizontal acceleration works against the starting drift: a velocity X of 2
                // gives -0.04 per step. The constant 0.15 on Y pulls the particle back down after
                // its negative-Y launch.
                p.acceleration = new Vector2(p.velocity.X * -0.02f, 0.15f);
                p.rotation = RNG.NextInt(0, 2) == 0 ? RNG.NextFloat(-0.2f, 0.2f) : 0;
                // Spreads the particle across the spot's width. Width/2 is integer division, so a
                // width of 65 gives a range of 32 on either side of the centre.
                p.position.X = RNG.NextFloat(center.X-Bounds.Width/2, center.X+Bounds.Width/2);
                
                Sandbox.Self.particleLayers[RNG.NextInt(3, 4)].AddSimpleParticle(p);
            }
        }

        public override Vector2 GetBarrelSpawnPosition()
        {
            return new Vector2(_bounds.Center.X, _bounds.Top);
        }

        public override Vector2 GetSpawnPosition()
        {
            return new Vector2(_bounds.Center.X, _bounds.Top);
        }

        public override void UpdateParticles()
        {
            skipParticle = !skipParticle;
            
            // The counter is decremented on every call before the toggle is tested, so it runs
            // down at full rate even on calls that skip the particle.
            if (--_particleGenerationCounter > 0 && skipParticle)
            {
                Vector2 center = GetSpawnPosition();

                Particle p = new Particle(particleTextures[RNG.NextInt(0, 4)], GetSpawnPosition());
                p.velocity.Y = RNG.NextFloat(-4, -1);
                p.velocity.X = RNG.NextFloat(-2, 2);
                p.alphaDecay = 0.0025f;
                p.angle = RNG.NextFloat(0, (float)Math.PI * 2);
                p.acceleration = new Vector2(p.velocity.X * -0.02f, 0.15f);
                p.rotation = RNG.NextInt(0, 2) == 0 ? RNG.NextFloat(-0.2f, 0.2f) : 0;
                p.position.X = RNG.NextFloat(center.X-Bounds.Width/2, center.X+Bounds.Width/2);

                Sandbox.Self.particleLayers[RNG.NextInt(3, 4)].AddSimpleParticle(p);
            }
        }

        protected override Vector2 GetBarrelExitVelocity()
        {
            // A hero left of the spot centre gets -2, otherwise +2, so the barrel heads toward the
            // hero. The -4 on Y launches it upward.
            float x = Sandbox.Self.hero.Position.X < _bounds.Center.X ? -2 : 2;
            return new Vector2(x, -4);
        }
    }

}
