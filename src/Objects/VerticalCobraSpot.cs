/*
 * Uses one vertical edge of the spot's rectangle, chosen by spawnLeft, for barrels 20 px above the
 * bottom and particles centred 20 px below it. Barrels exit upward toward that same side.
 * CreateBurstParticles adds nothing. UpdateParticles adds one particle on alternate calls while
 * the generation counter is above zero.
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
    public class VerticalCobraSpot : CobraSpot
    {
        /// <summary>
        /// Selects the left or right edge for spawn points, particle drift and barrel direction.
        /// </summary>
        private bool _spawnLeft;

        private bool skipParticle;

        public bool SpawnLeft => _spawnLeft;

        public VerticalCobraSpot(Rectangle area, string particles, bool initialPosition, bool spawnLeft, bool leftSpot = false) : base(area, particles, initialPosition, leftSpot)
        {
            _spawnLeft = spawnLeft;
            ignoresCollision = true;
        }

        public override void CreateBurstParticles(int amount)
        {
        }

        public override Vector2 GetSpawnPosition()
        {
            return new Vector2(_spawnLeft ? _bounds.Left : _bounds.Right, _bounds.Bottom + 20);
        }

        public override Vector2 GetBarrelSpawnPosition()
        {
            return new Vector2(_spawnLeft ? _bounds.Left : _bounds.Right, _bounds.Bottom-20);
        }

        public override void UpdateParticles()
        {
            skipParticle = !skipParticle;
            
            // The counter is decremented on every call, even when the toggle skips the particle.
            if (--_particleGenerationCounter > 0 && skipParticle)
            {
                Vector2 center = GetSpawnPosition();

                Particle p = new Particle(particleTextures[RNG.NextInt(0, 4)], GetSpawnPosition());
                p.velocity.Y = RNG.NextFloat(-3, -2);
                // Drifts toward the chosen side: spawning left gives a value between 0 and -2.5.
                p.velocity.X = RNG.NextFloat(0, SpawnLeft ? -2.5f : 2.5f);
                p.alphaDecay = 0.0025f;
                p.angle = RNG.NextFloat(0, (float)Math.PI * 2);
                p.acceleration = new Vector2(p.velocity.X * -0.02f, 0.15f);
                p.rotation = RNG.NextInt(0, 2) == 0 ? RNG.NextFloat(-0.2f, 0.2f) : 0;
                // Spreads Y over the rectangle's height around the spawn point, then shifts it up
                // 40 px. With height 100 and bottom 300, the spawn Y is 320, the range is 270 to
                // 370, and after the shift it is 230 to 330.
                p.position.Y = RNG.NextFloat(center.Y-Bounds.Height/2, center.Y+Bounds.Height/2);
                p.position.Y -= 40;
                
                Sandbox.Self.particleLayers[RNG.NextInt(3, 4)].AddSimpleParticle(p);
            }
        }

        protected override Vector2 GetBarrelExitVelocity()
        {
            // Direction follows the fixed spawn side, not the hero's position.
            float x = _spawnLeft ? -2 : 2;
            return new Vector2(x, -4);
        }
    }

}
