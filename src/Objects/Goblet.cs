/*
 * Spawns a goblet that flies up and to the left under gravity. When it hits a solid tile it flags
 * itself for removal and bursts into nine particles, each drawing one cell of its texture cut into
 * a 3 by 3 grid.
 */
using MelneTia;
using MelneTia.Scenes;
using Microsoft.Xna.Framework;
using System.Collections.Generic;

namespace MelneTia.Objects
{
    class Goblet : DynamicObject
    {
        private List<Rectangle> _sources;

        public Goblet() : base(Loader.LoadTexture("Enemies/bossSorcerer/goblet", Loader.ContentGroup.LEVEL))
        {
            // A 3 by 3 cut gives nine source rectangles, matching indices 0 to 8 used in
            // OnCollide.
            _sources = Engine.Utils.JewUtils.ShatterSource(texture, 3, 3);
            ApplyGravity = true;
            Velocity.X = -3f;
            Velocity.Y = -3f;
        }

        public override void OnCollide(Engine.Tilemap.Tile tile)
        {
            // Tiles that are not solid are ignored, so the goblet keeps flying through them.
            if (!tile.solid) return;
            kill = true;

            for (int i = 0; i < 9; i++)
            {
                // Alpha 1.5 with a decay of 0.025 gives 60 decay steps before it reaches zero.
                var particle = new MelneTia.Engine.Core.Particles.Particle(texture, RNG.NextVector2(collisionBounds))
                {
                    velocity = RNG.NextVector2(-3f, 3f, -3f, -.5f),
                    acceleration = new Vector2(0f, .5f),
                    alphaDecay = 0.025f,
                    alpha = 1.5f,
                    rotation = RNG.NextFloat(-0.2f, 0.2f)
                };
                particle.ChangeSourceRect(_sources[i]);
                Sandbox.Self.particleLayers[3].AddSimpleParticle(particle);
            }
        }
    }
}
