/*
 * Extends an area particle generator so that each added petal is rescaled and given a depth and
 * look. The petal is then handed to a scene particle layer for updating and drawing, and recorded
 * at the front of the manager's list.
 */
using System.Collections.Generic;
using MelneTia.Core;
using MelneTia.Engine.Core.Particles;
using MelneTia.Scenes;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace MelneTia.Objects.GameObjects
{
    class PetalBlizzardGenerator : AreaParticleGenerator<PetalParticle>
    {

        PetalBlizzardManager blizzard;

        public PetalBlizzardGenerator(PetalBlizzardManager b,Rectangle rect, List<Texture2D> list) : base(rect, list)
        {
             blizzard = b;
        }

        public override void AddParticle(PetalParticle p)
        {
            int targetLayer = layers.GetRandomElement(RNG.rand);
            //Choose which particle layer to add this to

            float explosionFactor = 0.6f + (0.2f * RNG.NextInt(1, 3));
            // Speed and size change together; a roll of 1 gives a factor of 0.8.
            p.velocity *= explosionFactor;
            p.scale *= explosionFactor;
            // With only layer 0 configured, every petal gets a layer value of 0.6.
            p.layer = 0.6f + 0.2f * targetLayer;

            // Zero decay, so petals don't fade.
            p.alphaDecay = 0f;


            p.spriteEffect = RNG.NextBool(0.5f) ? SpriteEffects.None : SpriteEffects.FlipHorizontally;
            p.color = RNG.NextBool(0.5f) ? Color.White : Color.LightSlateGray;

            Sandbox.Self.particleLayers[targetLayer].AddSimpleParticle(p);

            blizzard._particles.Insert(0,p);


        }
    }
}
