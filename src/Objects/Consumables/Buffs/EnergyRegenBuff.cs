/*
 * Energy regeneration buff with a caller-chosen duration. Each update adds 0.5 / 60 energy to the
 * hero and, with 50% chance, spawns a rising energy particle; it has nothing to undo when it ends.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MelneTia.Scenes;
using MelneTia.Engine.Core.Particles;

namespace MelneTia.Objects.Consumables.Buffs
{
    class EnergyRegenBuff : Buff
    {

        public EnergyRegenBuff(int duration) : base(duration)
        {

        }

        public override void UpdateBuff()
        {
            // 1/60 * 0.5 ≈ 0.00833 per update, so 60 updates give 0.5 energy, and EnergyPot's 1200
            // updates give 10 in total.
            Sandbox.Self.hero.energy += 1f / 60f * 0.5f;

            Rectangle bounds = Sandbox.Self.hero.collisionBounds;
            bounds.Inflate(12, 0);

            for (int i = 0; i < 1; i++)
            {
                // Rolls below 0.5 skip the spawn, so about half the updates add a particle.
                if (RNG.NextFloat(0, 1) < 0.5f)
                    continue;
                Particle particle = new Particle(Loader.LoadTexture("Particles/energy_particle", Loader.ContentGroup.LEVEL), RNG.NextVector2(bounds));
                particle.alpha = RNG.NextFloat(2f, 4.5f);
                particle.alphaDecay = 0.1f;
                particle.velocity.Y = RNG.NextFloat(-0.5f, -1.25f);
                Sandbox.Self.particleLayers[RNG.NextInt((int)Particle.Layers.FgEffects, (int)Particle.Layers.FgLight)].AddSimpleParticle(particle);
            }

            base.UpdateBuff();
        }
    }
}
