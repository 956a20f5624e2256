using Microsoft.Xna.Framework;
using MelneTia.Engine.Core.Particles;
using MelneTia.Scenes;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Graphics;

namespace MelneTia.Objects.Particles
{
    /// <summary>
    /// Adiciona à cena instâncias de <see cref="ParticleGenerator{T}"/> prontas pra uso.
    /// </summary>
    internal static class GeneratorTemplates
    {
        /// <summary>
        /// Adiciona à cena uma instância de um <see cref="ParticleGenerator{T}"/> pronto pra uso, sem quadrado de limite.
        /// </summary>
        public static void AddGenerator(string type, Vector2 position)
        {
            // A zero size makes customBounds false, so this adds a generator with no area.
            AddGenerator(type, position, 0, 0);
        }

        /// <summary>
        /// Adiciona à cena uma instância de um <see cref="ParticleGenerator{T}"/> pronto pra uso com um quadrado de limite com o tamanho passado como parâmetro.
        /// </summary>
        public static void AddGenerator(string type, Vector2 targetPosition, int width, int height)
        {
            // Both sizes must be positive; if either is zero or negative, bounds are ignored.
            bool customBounds = width > 0 && height > 0;
            Rectangle bounds = new Rectangle(targetPosition.intX(), targetPosition.intY(), width, height);

            // Only "snow" is handled. Any other type adds nothing and raises no error.
            if (type == "snow")
            {
                List<Texture2D> snowTextureList = new List<Texture2D>();
                ParticleGenerator<SnowParticle> generator;

                // Loads snow1 to snow9.
                for(int i = 1; i < 10; i++)
                    snowTextureList.Add(Loader.LoadTexture("Particles/Snow/snow" + i));

                if (customBounds)
                    generator = new AreaParticleGenerator<SnowParticle>(bounds, snowTextureList) { Position = targetPosition};
                else
                    generator = new ParticleGenerator<SnowParticle>(snowTextureList) { Position = targetPosition};

                generator.initialAngle = new Vector2(-10, 10);
                generator.initialYSpeed = new Vector2(1, 3);
                generator.initialXSpeed = new Vector2(-1, -3);
                generator.SetLayers(new int[] {0, 1, 2, 3, 4});
                generator.spawnInterval = 16;
                generator.particlesPerCycle = 3;
                generator.followCamera = false;

                Sandbox.Self.AddObject(generator);
            }
        }
    }
}
