/*
 * Small healing potion priced 75. It registers the shared LifePot sound, and consuming it plays
 * the sound, adds 12 to the hero's HP and bursts rising healing particles around the hero.
 */
using System;
using Microsoft.Xna.Framework;
using MelneTia.Scenes;
using MelneTia.Engine.Core.Particles;
using System.Runtime.Serialization;

namespace MelneTia.Objects.Consumables
{
    [Serializable]
    [DataContract]
    class SmallHealthPot : Consumable
    {
        public SmallHealthPot() : base() { }
       

        /// <summary>
        /// The implicit base() call runs Init first, then the copied name and price replace its
        /// defaults.
        /// </summary>
        public SmallHealthPot(Consumable consumable)
        {
            name = consumable.name;
            price = consumable.price;
        }

        public override void Init()
        {
            name = "Poção de Cura";
            price = 75;

            SoundManager.CreateSound("LifePot", "Content/Sound/All/life_pot.ogg", FMOD.MODE.LOOP_OFF | FMOD.MODE._2D);
        }
        

        public override void OnConsume()
        {
            SoundManager.PlaySound("LifePot", false, ChannelGroupManager.SceneFX);
            // Adds 12 HP directly, with no limit applied here.
            Sandbox.Self.hero.currentHP += 12;

            Rectangle bounds = Sandbox.Self.hero.collisionBounds;
            // Particles spawn within the hero's box widened by 12 on each side.
            bounds.Inflate(12, 0);

            // Sixteen particles, each with a random texture variant, a starting alpha of 2 to 4.5
            // fading by 0.1, and a rising velocity.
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
