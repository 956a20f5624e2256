/*
 * Runs a snowstorm made of a whitish full-screen overlay and falling snow particles from two area
 * generators. BlizzardManager configures a side generator and a top generator and moves their
 * spawn areas around the camera in CalculateCollisionBounds. It feeds them the current direction
 * as spawn speeds in Update and seeds the first flakes in Initialize. SnowParticleGenerator places
 * each flake at a random point in its area and, when layered, scales it by depth. It then hands
 * the flake to the scene's particle layers for drawing and records it in the manager's particles
 * list, which Update prunes of dead flakes.
 */
using MelneTia.Objects.GameObjects;
using MelneTia.Scenes;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;
using System.Collections.Generic;
using System.Linq;

namespace MelneTia.Objects.GameObjects
{
    class SnowParticle : MelneTia.Engine.Core.Particles.Particle
    {
        /// <summary>
        /// Depth factor set by the generator: 0.6 plus 0.2 per layer index.
        /// </summary>
        public float layer;
        public SnowParticle(Texture2D t, Vector2 p) : base(t, p)
        {
        }
    }

    class SnowParticleGenerator : MelneTia.Engine.Core.Particles.AreaParticleGenerator<SnowParticle>
    {
        BlizzardManager blizzard;
        public SnowParticleGenerator(BlizzardManager b, Rectangle rect, List<Texture2D> list) : base(rect, list)
        {
            blizzard = b;
        }

        public override void AddParticle(SnowParticle p)
        {
            // With several layers, a random layer also scales speed and size, so layer 0 gives 0.6
            // (slower, smaller) and layer 4 gives 1.4.
            if (multipleLayers)
            {
                int l = layers.GetRandomElement(RNG.rand);
                float m = 0.6f + 0.2f * l;
                p.velocity *= m;
                p.scale *= m;
                p.layer = 0.6f + 0.2f * l;
                Sandbox.Self.particleLayers[l].AddSimpleParticle(p);
            }
            else
            { Sandbox.Self.particleLayers[particleLayer].AddSimpleParticle(p); }
            // The manager tracks every flake as well, whatever its layer.
            blizzard.particles.Add(p);
        }

        public override void GenerateParticle(Vector2 generationPosition)
        {
            // The passed position is ignored. Flakes start anywhere inside particleArea, shifted
            // by the camera position when followCamera is set.
            Vector2 generationPosition2 = new Vector2(RNG.NextFloat(particleArea.Left, particleArea.Right), RNG.NextFloat(particleArea.Top, particleArea.Bottom));
            generationPosition = generationPosition2;
            if (followCamera) { generationPosition = generationPosition + Sandbox.Self.cameraPosition; }
            SnowParticle p;
            if (usesTextureArray)
            { p = new SnowParticle(particleTextures[RNG.NextInt(0, particleTextures.Count)], generationPosition); }
            else
            { p = new SnowParticle(particleTextures[0], generationPosition); }
            // Each property is drawn from its configured range, and velocity gets a base speed
            // plus a symmetric variation on each axis.
            p.velocity.X = RNG.NextFloat(initialXSpeed);
            p.velocity.Y = RNG.NextFloat(initialYSpeed);
            p.velocity.X += RNG.NextFloat(-initialVelocityVariation.X, initialVelocityVariation.X);
            p.velocity.Y += RNG.NextFloat(-initialVelocityVariation.Y, initialVelocityVariation.Y);
            p.alpha = RNG.NextFloat(initialAlpha);
            p.scale = RNG.NextFloat(initialScale);
            p.angle = RNG.NextFloat(MathHelper.ToRadians(initialAngle.X), MathHelper.ToRadians(initialAngle.Y));
            p.acceleration = acceleration;
            p.color = color;
            p.rotation = RNG.NextFloat(MathHelper.ToRadians(rotationVariation.X), MathHelper.ToRadians(rotationVariation.Y));
            p.scaleVariation = RNG.NextFloat(scaleVariation);
            p.alphaDecay = RNG.NextFloat(alphaDecayVariation);
            AddParticle(p);
        }
    }

    class BlizzardManager : Object2D
    {
        public Vector2 direction;
        SnowParticleGenerator blizzard;
        SnowParticleGenerator blizzardTop;
        List<Texture2D> _textureList;
        /// <summary>
        /// Live flakes from both generators and from Initialize; Update removes the dead ones.
        /// </summary>
        public List<SnowParticle> particles = new List<SnowParticle>();
        int _spawnInterval;
        public float targetAlpha = 0.2f;

        public BlizzardManager(int spawnInterval) : base(Loader.LoadTexture("pixel", Loader.ContentGroup.LEVEL))
        {
            spriteLayer = 4;
            _textureList = LoadTextures();
            blizzard = new SnowParticleGenerator(this, Rectangle.Empty, _textureList);
            blizzard.SetLayers(new int[] { 0, 1, 2, 3, 4 });
            // An interval of 0 falls back to 300, which also keeps the divisor in Initialize from
            // being zero.
            if (spawnInterval == 0) { spawnInterval = 300; }
            blizzard.alphaDecayVariation = new Vector2(0.004f, 0.005f);
            blizzard.initialAngle = new Vector2(0, 360);
            blizzard.rotationVariation = new Vector2(-2, 2);
            blizzard.spawnInterval = spawnInterval;
            blizzard.particlesPerCycle = 1;
            _spawnInterval = spawnInterval;
            blizzard.followCamera = false;
            // The top generator starts from the side generator's settings. Only its spawn area
            // differs, and CalculateCollisionBounds sets it.
            blizzardTop = (SnowParticleGenerator)blizzard.GetClone();
            collidesWithSolid = false; ignoresCollision = true;
        }

        public override void Initialize()
        {
            direction = new Vector2(-0.5f, 2.25f);
            // Seeds 1200 / _spawnInterval flakes using integer division: 4 for the default 300,
            // and none for intervals over 1200.
            for (int i = 0; i < 1200 / _spawnInterval; i++)
            {
                // Picks a random point in a 700 by 360 box whose corner sits 320 px left of and
                // 100 px above the camera position.
                Vector2 position = Sandbox.Self.cameraPosition + new Vector2((float)RNG.NextInt(0, 700), (float)RNG.NextInt(0, 360)) - new Vector2(320, 100);
                SnowParticle p = new SnowParticle(_textureList[RNG.NextInt(0, _textureList.Count)], position)
                                   {
                                       velocity = new Vector2(RNG.NextFloat(new Vector2(direction.X - 0.2f, direction.X + 0.2f)), RNG.NextFloat(new Vector2(direction.Y - 0.2f, direction.Y + 0.2f))),
                                       alpha = RNG.NextFloat(0.7f, 0.8f),
                                       scale = 1f,
                                       angle = RNG.NextFloat(MathHelper.ToRadians(0), MathHelper.ToRadians(360)),
                                       acceleration = Vector2.Zero,
                                       rotation = RNG.NextFloat(MathHelper.ToRadians(-2), MathHelper.ToRadians(2)),
                                       scaleVariation = 0f,
                                       alphaDecay = RNG.NextFloat(0.004f, 0.005f)
                                   };
                // Going through AddParticle gives seeded flakes the same layer scaling and
                // tracking as spawned ones.
                blizzard.AddParticle(p);
            }
            base.Initialize();
        }


        public override void CalculateCollisionBounds()
        {
            Rectangle camera = Sandbox.Self.camera.GetCameraBounds();
            // The side strip sits on the edge the wind blows from, starting 128 px above the view.
            // With positive direction.X, Right equals Left - 48, which bounds 48 px at the
            // camera's left edge. With negative direction.X it is a 48 px strip to the right. When
            // direction.X is zero, the area is left as it was.
            if (direction.X > 0) { blizzard.particleArea = new Rectangle(camera.Left, camera.Top - 128, -48, camera.Height + 128); }
            else if (direction.X < 0) { blizzard.particleArea = new Rectangle(camera.Right, camera.Top - 128, 48, camera.Height + 128); }
            // The top strip is 64 px tall just above the view and reaches 256 px past it on each
            // side.
            blizzardTop.particleArea = new Rectangle(camera.Left - 256, camera.Top - 64, camera.Width + 512, 64);
        }

        public override void Update(GameTime gameTime)
        {
            // Overlay opacity eases toward targetAlpha by 0.01 per update. It is then forced to 0
            // in world 6 stage 1, so no overlay is drawn there.
            if (alpha != targetAlpha)
            { alpha = alpha.StepTowards(targetAlpha, 0.01f); }
            if (Sandbox.Self.currentWorld == 6 && Sandbox.Self.currentStage == 1)
            {
                alpha = 0;
            }
            // Spawn speeds follow direction within ±0.2 on each axis.
            blizzard.initialXSpeed = new Vector2(direction.X - 0.2f, direction.X + 0.2f);
            blizzard.initialYSpeed = new Vector2(direction.Y - 0.2f, direction.Y + 0.2f);
            // The side generator spawns only when the horizontal wind exceeds 1 in magnitude. With
            // the default direction of -0.5, only the top generator emits.
            if (Math.Abs(direction.X) > 1)
            { blizzard.Update(gameTime); }
            blizzardTop.initialXSpeed = new Vector2(direction.X - 0.2f, direction.X + 0.2f);
            blizzardTop.initialYSpeed = new Vector2(direction.Y - 0.2f, direction.Y + 0.2f);
            blizzardTop.Update(gameTime);
            // Iterating backwards keeps RemoveAt from skipping the element that shifts into the
            // removed slot.
            for (int i = particles.Count - 1; i >= 0; i--)
            {
                if (particles[i].IsKill())
                { particles.RemoveAt(i); }
            }
            base.Update(gameTime);
        }

        private List<Texture2D> LoadTextures()
        {
            List<Texture2D> texList = new List<Texture2D>();
            for (int i = 1; i <= 9; i++)
            {
                texList.Add(Loader.LoadTexture("Particles/Snow/snow" + i.ToString(), Loader.ContentGroup.LEVEL));
            }
            return texList;
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            // Only the overlay is drawn here, with the pixel texture stretched over the camera
            // bounds; the scene's particle layers draw the flakes.
            if (alpha > 0)
            {
                spriteBatch.Draw(texture, Sandbox.Self.camera.GetCameraBounds(), Color.White * alpha);
            }
        }
    }
}
