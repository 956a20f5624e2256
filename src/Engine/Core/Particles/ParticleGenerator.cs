/*
 * Spawns particles of type T into the scene's particle layers on a fixed-step timer. Update adds
 * about 16.67 ms per call to a counter. Each time the counter passes spawnInterval, one cycle is
 * spent making particlesPerCycle particles. GenerateParticle builds each T by reflection and
 * randomises its motion from range vectors. AddParticle then hands it to a layer's
 * ParticleManager. AreaParticleGenerator swaps the spawn point for a random point inside a
 * rectangle.
 */
using System;
using System.Linq;
using MelneTia.Objects;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace MelneTia.Engine.Core.Particles
{
    public class ParticleGenerator<T> : Object2D where T : Particle
    {
        /// <summary>
        /// Index into the scene's particleLayers; the default 3 matches Particle.Layers.FgEffects.
        /// </summary>
        public int particleLayer;
        public int particlesPerCycle;
        /// <summary>
        /// Milliseconds of counter per cycle, compared against the fixed 16.6666 added per Update.
        /// </summary>
        public int spawnInterval;
        /// <summary>
        /// -1 (the default) keeps spawning; each cycle subtracts one, and reaching 0 stops the
        /// generator.
        /// </summary>
        public int cycles;
        public Vector2 initialXSpeed;
        public Vector2 initialYSpeed;
        public Vector2 rotationVariation;
        /// <summary>
        /// X and Y are degree bounds, converted to radians before drawing a random angle;
        /// rotationVariation works the same way.
        /// </summary>
        public Vector2 initialAngle;
        public Vector2 initialScale;
        public Vector2 scaleVariation;
        public Vector2 initialAlpha;
        public Vector2 alphaDecayVariation;
        public Vector2 acceleration;
        /// <summary>
        /// A random value between minus and plus each component is added on top of the base speed.
        /// </summary>
        public Vector2 initialVelocityVariation;
        /// <summary>
        /// Used only after SetLayers switches multipleLayers on.
        /// </summary>
        public int[] layers;

        float counter;

        protected bool usesTextureArray;
        protected bool multipleLayers;
        protected System.Collections.Generic.List<Texture2D> particleTextures = new System.Collections.Generic.List<Texture2D>();
        
        public bool followCamera = true;

        public ParticleGenerator(Texture2D particleTexture):base(null)
        {
            particleTextures.Add(particleTexture);
            initialXSpeed = initialYSpeed = rotationVariation = initialAngle = scaleVariation = alphaDecayVariation = acceleration = Vector2.Zero;
            initialAlpha = initialScale = Vector2.One;
            spawnInterval = 1;
            particlesPerCycle = 1;
            particleLayer = 3;
            cycles = -1;
        }

        /// <summary>
        /// MemberwiseClone is shallow, so the clone shares particleTextures and layers with this
        /// generator.
        /// </summary>
        public object GetClone()
        {
            return MemberwiseClone();
        }
        
        public ParticleGenerator(System.Collections.Generic.List<Texture2D> textures)
            : base(null)
        {
            usesTextureArray = true;
            particleTextures = textures;
            initialXSpeed = initialYSpeed = rotationVariation = initialAngle = scaleVariation = alphaDecayVariation = Vector2.Zero;
            initialAlpha = initialScale = Vector2.One;
            spawnInterval = 1;
            particlesPerCycle = 1;
            particleLayer = 3;
            cycles = -1;
        }

        public void SetLayers(int[] layers)
        {
            this.layers = layers;
            multipleLayers = true;
        }

        public override void Update(GameTime gameTime)
        {
            if (cycles != 0)
            {
                // Each call counts as one 60 Hz frame. With spawnInterval 50 the counter reads
                // 16.67, 33.33, 49.9998 and then 66.67, so the first cycle fires on the fourth
                // call. With the default of 1, sixteen cycles fire on each call.
                counter += 16.6666f;
                // The loop stops once the counter is no longer above spawnInterval or cycles hits
                // 0; a negative cycles value never reaches 0 by decrementing.
                while (counter > spawnInterval && cycles != 0)
                {
                    if (cycles != 0)
                    {
                        cycles--;
                        for (int j = 0; j < particlesPerCycle; j++)
                        {
                            GenerateParticle(Position);
                        }
                        counter -= spawnInterval;
                    }
                }
            }
        }

        public virtual void GenerateParticle(Vector2 generationPosition)
        {
            // The given position is shifted by the camera position, so with followCamera it counts
            // as screen-relative.
            if(followCamera)
                generationPosition += Scenes.Sandbox.Self.cameraPosition;
            T particle;
            // T must have a public constructor taking (Texture2D, Vector2), or CreateInstance
            // throws.
            if (usesTextureArray) particle = (T)Activator.CreateInstance(typeof(T),particleTextures[RNG.NextInt(0,particleTextures.Count)] , generationPosition);
            else particle = (T)Activator.CreateInstance(typeof(T), particleTextures[0], generationPosition);
            particle.velocity.X = RNG.NextFloat(initialXSpeed);
            particle.velocity.Y = RNG.NextFloat(initialYSpeed);
            particle.velocity.X+=RNG.NextFloat(-initialVelocityVariation.X, initialVelocityVariation.X);
            particle.velocity.Y+=RNG.NextFloat(-initialVelocityVariation.Y, initialVelocityVariation.Y);
            particle.alpha = RNG.NextFloat(initialAlpha);
            particle.scale = RNG.NextFloat(initialScale);
            particle.angle = RNG.NextFloat(MathHelper.ToRadians(initialAngle.X), MathHelper.ToRadians(initialAngle.Y));
            // Every particle shares the generator's acceleration; only the other values below are
            // random per particle.
            particle.acceleration = acceleration;
            particle.color = color;
            particle.rotation = RNG.NextFloat(MathHelper.ToRadians(rotationVariation.X), MathHelper.ToRadians(rotationVariation.Y));
            particle.scaleVariation = RNG.NextFloat(scaleVariation);
            particle.alphaDecay = RNG.NextFloat(alphaDecayVariation);
            AddParticle(particle);
        }

        public override void Draw(SpriteBatch spriteBatch) { }

        public override void CalculateCollisionBounds()
        {
            collisionBounds = Rectangle.Empty;
        }
        
        public virtual void AddParticle(T p)
        {
            // Without SetLayers every particle goes to particleLayer. Otherwise each one picks a
            // random entry of layers.
            if(!multipleLayers)
                Scenes.Sandbox.Self.particleLayers[particleLayer].AddGenericParticle(p);
            else
                Scenes.Sandbox.Self.particleLayers[layers[RNG.NextInt(0,layers.Count())]].AddGenericParticle(p);

        }
    }

    class AreaParticleGenerator<T>:ParticleGenerator<T> where T : Particle
    {
        public Rectangle particleArea;

        public AreaParticleGenerator(Rectangle rekt, Texture2D particleTexture) : base(particleTexture) { particleArea = rekt; }
        public AreaParticleGenerator(Rectangle rekt, System.Collections.Generic.List<Texture2D> particleTexture) : base(particleTexture) { particleArea = rekt; }


        public override void GenerateParticle(Vector2 generationPosition)
        {
            // The position passed in is ignored. A random point in particleArea is used instead,
            // and the base may still add the camera offset to it.
            var newPos = new Vector2(RNG.NextFloat(particleArea.Left, particleArea.Right), RNG.NextFloat(particleArea.Top, particleArea.Bottom));
            base.GenerateParticle(newPos);
        }
    }
}
