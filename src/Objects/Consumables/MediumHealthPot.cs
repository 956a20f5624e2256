/*
 * Medium healing potion priced 150. It registers the shared LifePot sound, and consuming it adds
 * 21 HP, plays the sound and bursts healing particles around the hero.
 */
using System;
using MelneTia.Scenes;
using MelneTia.Engine.Core.Particles;
using Microsoft.Xna.Framework;
using System.Runtime.Serialization;

namespace MelneTia.Objects.Consumables
{
    [Serializable]
    [DataContract]
    class MediumHealthPot : Consumable
    {
        /// <summary>
        /// The implicit base() call runs the overridden Init before this body, so name, price and
        /// sound registration are each set twice with the same values.
        /// </summary>
        public MediumHealthPot() 
        {
            name = "Poção de Cura M";
            price = 150;

            SoundManager.CreateSound("LifePot", "Content/Sound/All/life_pot.ogg", FMOD.MODE.LOOP_OFF | FMOD.MODE._2D);
        }

        /// <summary>
        /// Init still runs through the implicit base() before the copied fields replace its values.
        /// </summary>
        public MediumHealthPot(Consumable consumable)
        {
            name = consumable.name;
            price = consumable.price;
        }

        public override void Init()
        {
            name = "Poção de Cura M";
            price = 150;

            SoundManager.CreateSound("LifePot", "Content/Sound/All/life_pot.ogg", FMOD.MODE.LOOP_OFF | FMOD.MODE._2D);
        }
        

        public override void OnConsume()
        {
            // Adds 21 HP directly, with no limit in this method.
            Sandbox.Self.hero.currentHP += 21;
            SoundManager.PlaySound("LifePot", false, ChannelGroupManager.SceneFX);

            Rectangle bounds = Sandbox.Self.hero.collisionBounds;
            // The spawn band is the hero's box widened by 12 on each side.
            bounds.Inflate(12, 0);

            // Sixteen particles with a random texture variant, a starting alpha of 2 to 4.5 fading
            // by 0.1, and an upward velocity.
            for (int i = 0; i < 16; i++)
            {
                Particle particle = new Particle(Loader.LoadTexture("Particles/health_particle_" + RNG.NextInt(1, 3), Loader.ContentGroup.LEVEL), RNG.NextVector2(bounds));
                particle.alpha = RNG.NextFloat(2f, 4.5f);
                particle.alphaDecay = 0.1f;
                particle.velocity.Y = RNG.NextFloat(-0.5f, -1.25f);
                Sandbox.Self.particleLayers[RNG.NextInt((int)Particle.Layers.FgEffects, (int)Particle.Layers.FgLight)].AddSimpleParticle(particle);
            }
        }
    }
}
