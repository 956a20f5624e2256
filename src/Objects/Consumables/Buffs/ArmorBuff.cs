/*
 * Defense buff lasting 30 * 60 = 1800 updates. Creating it sets the hero's damageTakenFactor to
 * 0.5 and spawns a one-shot shield animation. Each update keeps that animation centered on the
 * hero and sometimes adds a rising shield particle. Ending it restores factor 1 and a white hero
 * color.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MelneTia.Scenes;
using MelneTia.Engine.Core.Particles;
using static MelneTia.Core.Animation;

namespace MelneTia.Objects.Consumables.Buffs
{
    class ArmorBuff : Buff
    {
        AnimatedParticle shieldAnim = null;

        /// <summary>
        /// Effects apply in the constructor, so creating an ArmorBuff changes the hero even before
        /// it is added to the buff list.
        /// </summary>
        public ArmorBuff() : base(30 * 60)
        {
            Sandbox.Self.hero.damageTakenFactor = 0.5f;

            shieldAnim = new AnimatedParticle(Loader.LoadTexture("Particles/shield_anim", Loader.ContentGroup.LEVEL), Sandbox.Self.hero.Position, 7, 6, LoopType.LoopOnce);
            Sandbox.Self.particleLayers[(int)Particle.Layers.FgLight].AddSimpleParticle(shieldAnim);
        }

        public override void UpdateBuff()
        {
            // The shield animation follows the hero's center only until it finishes playing.
            if (!shieldAnim.IsKill())
            {
                shieldAnim.position = Sandbox.Self.hero.collisionBounds.Center.ToVector2();
            }

            Rectangle bounds = Sandbox.Self.hero.collisionBounds;
            bounds.Inflate(12, 0);

            // The single-pass loop lets continue skip the spawn: a roll below 0.9 skips, so about
            // one update in ten adds a particle.
            for (int i = 0; i < 1; i++)
            {
                if (RNG.NextFloat(0, 1) < 0.9f)
                    continue;
                Particle particle = new Particle(Loader.LoadTexture("Particles/shield_particle_" + RNG.NextInt(1, 3), Loader.ContentGroup.LEVEL), RNG.NextVector2(bounds));
                particle.alpha = RNG.NextFloat(2f, 4.5f);
                particle.alphaDecay = 0.1f;
                particle.velocity.Y = RNG.NextFloat(-0.5f, -1.25f);
                Sandbox.Self.particleLayers[RNG.NextInt((int)Particle.Layers.CharBody, (int)Particle.Layers.FgEffects)].AddSimpleParticle(particle);
            }
            base.UpdateBuff();
        }

        public override void OnBuffEnd()
        {
            Sandbox.Self.hero.color = Color.White;
            Sandbox.Self.hero.damageTakenFactor = 1f;

            base.OnBuffEnd();
        }
    }
}
