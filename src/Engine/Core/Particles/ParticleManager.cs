/*
 * Keeps one layer's particles and, for any that are light sources, their lights in the scene's
 * lighting. AddGenericParticle chooses a path by testing for ILightSource. Light particles are
 * stored in both the list and a dictionary, and their light is added to the scene. Update advances
 * each particle and removes dead ones in place. Removing a particle also removes its light when
 * its iluminated flag is set.
 */
using System.Collections.Generic;
using MelneTia.Engine.Core.Objects;
using Microsoft.Xna.Framework.Graphics;
using Penumbra;
using Vector2 = Microsoft.Xna.Framework.Vector2;

namespace MelneTia.Engine.Core.Particles
{
    class ParticleManager
    {
        List<Particle> _particleList = new List<Particle>();
        /// <summary>
        /// Maps each light particle to its source so its light can be found again on removal.
        /// </summary>
        Dictionary<Particle, ILightSource> _lightSources = new Dictionary<Particle,ILightSource>();

        public void Update()
        {
            for (int i = 0; i < _particleList.Count; i++)
            {
                var p = _particleList[i];
                p.Update();

                if (p.IsKill())
                {
                    RemoveParticleAt(i, p);
                    // Stepping i back makes the next pass check the element that moved into slot
                    // i, so none is skipped.
                    i--;
                }
            }
        }
        
        void RemoveParticleAt(int index, Particle particle)
        {
            _particleList.RemoveAt(index);
            // Light removal depends on the iluminated flag, not the dictionary, so a flagged
            // particle must have been added as a light source or the lookup throws
            // KeyNotFoundException.
            if (particle.iluminated)
            {
                Scenes.Sandbox.Self.lighting.Lights.Remove(_lightSources[particle].GetLight());
                _lightSources.Remove(particle);
            }
        }
        public void RemoveParticle(Particle particle)
        {
            // List.Remove takes out the first match and does nothing if the particle is absent.
            _particleList.Remove(particle);
            if (particle.iluminated)
            {
                Scenes.Sandbox.Self.lighting.Lights.Remove(_lightSources[particle].GetLight());
                _lightSources.Remove(particle);
            }
        }


        public void RemoveAll<T>()
        {
            int i = _particleList.Count;
            // Going backwards means each RemoveAt only shifts items already checked.
            for (int j = i - 1; j >= 0; j--)
            {
                if (_particleList[j] is T) RemoveParticleAt(j, _particleList[j]);
            }
        }


        public void Draw(SpriteBatch spriteBatch)
        {
            for (int i = _particleList.Count, j = 0; j < i; j++)
            {
                _particleList[j].Draw(spriteBatch);
            }
        }

        public void AddSimpleParticle(Particle particle)
        {
            _particleList.Add(particle);
        }
        
        public void AddIuminatedParticle(Particle particle)
        {
            // The direct cast throws InvalidCastException for a particle that is not an
            // ILightSource; AddGenericParticle is the checked path.
            ILightSource source = (ILightSource)particle;
            AddLightParticleToLists(particle, source);
        }

        private void AddLightParticleToLists(Particle particle, ILightSource lightSource)
        {
            _particleList.Add(particle);
            // Dictionary.Add throws if the same particle is added twice.
            _lightSources.Add(particle, lightSource);
            Scenes.Sandbox.Self.lighting.Lights.Add(lightSource.GetLight());
        }

        public void AddGenericParticle(Particle particle)
        {
            ILightSource source = particle as ILightSource;
            if (source != null) AddLightParticleToLists(particle, source);
            else AddSimpleParticle(particle);
            
        }
    }
}
