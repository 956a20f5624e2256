/*
 * Strength buff lasting 1800 updates. It sets the hero's damageDealtFactor to 2 and color to
 * yellow, spawns a one-shot sword animation that follows 16 units above the hero's center, and
 * sometimes adds rising sword particles. On ending, it restores the defaults only when no other
 * DamageBuff remains.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MelneTia.Scenes;
using MelneTia.Engine.Core.Particles;
using static MelneTia.Core.Animation;

namespace MelneTia.Objects.Consumables.Buffs
{
    class DamageBuff : Buff
    {
        AnimatedParticle swordAnim = null;

        public DamageBuff() : base(30*60)
        {
            // Factor 2 doubles hit damage wherever damageDealtFactor scales it; against
            // GunDroneBoss the scale becomes 2 * 2.5 = 5.
            Sandbox.Self.hero.damageDealtFactor = 2f;

            swordAnim = new AnimatedParticle(Loader.LoadTexture("Particles/sword_anim", Loader.ContentGroup.LEVEL), Sandbox.Self.hero.Position, 8, 3, LoopType.LoopOnce);
            Sandbox.Self.particleLayers[(int)Particle.Layers.FgLight].AddSimpleParticle(swordAnim);

            Sandbox.Self.hero.color = Color.Yellow;
        }

        public override void UpdateBuff()
        {
            if (!swordAnim.IsKill())
            {
                swordAnim.position = Sandbox.Self.hero.collisionBounds.Center.ToVector2();
                // Raised by 16 so the sword animation sits above the hero's center.
                swordAnim.position.Y -= 16;
            }

            Rectangle bounds = Sandbox.Self.hero.collisionBounds;
            bounds.Inflate(12, 0);

            for (int i = 0; i < 1; i++)
            {
                // Rolls below 0.9 skip the spawn, giving about a 10% chance of one particle per
                // update.
                if (RNG.NextFloat(0, 1) < 0.9f)
                    continue;
                Particle particle = new Particle(Loader.LoadTexture("Particles/sword_particle_" + RNG.NextInt(1, 3), Loader.ContentGroup.LEVEL), RNG.NextVector2(bounds));
                particle.alpha = RNG.NextFloat(2f, 4.5f);
                particle.alphaDecay = 0.1f;
                particle.velocity.Y = RNG.NextFloat(-0.5f, -1.25f);
                Sandbox.Self.particleLayers[RNG.NextInt((int)Particle.Layers.FgEffects, (int)Particle.Layers.FgLight)].AddSimpleParticle(particle);
            }
            base.UpdateBuff();
        }

        public override void OnBuffEnd()
        {
            // The buff list may still hold this buff, hence the buff != this test. While another
            // DamageBuff is active, the doubled damage and yellow color are kept; for example, two
            // overlapping potions keep factor 2 until the second one ends.
            if (!Sandbox.Self.hero.buffList.Exists(buff => buff is DamageBuff && buff != this))
            {
                Sandbox.Self.hero.color = Color.White;
                Sandbox.Self.hero.damageDealtFactor = 1f;
            }

            base.OnBuffEnd();
        }
    }
}
