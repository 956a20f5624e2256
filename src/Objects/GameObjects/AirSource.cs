/*
 * Emits a rising stream of bubble particles and a looping bubbling sound from a fixed spot, and
 * periodically spawns an AirBubble object there. Work happens only while that spot lies inside the
 * camera bounds: the particle generator advances, and a per-update counter releases an AirBubble
 * every 200 updates. The sound channel starts silent. On each update its volume is eased toward
 * audible or silent, using the same camera test.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MelneTia.Engine.Core.Particles;
using MelneTia.Engine.Core;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace MelneTia.Objects.GameObjects
{
    class AirSource : Object2D
    {
        ParticleGenerator<Particle> gen;

        int count;
        FMOD.Channel bolhasChannel;

        public AirSource(Vector2 position) : base(null)
        {
            // The spawn point sits 14 pixels below the given position, and both the generator and
            // each AirBubble use this shifted point.
            this.Position = position + new Vector2(0, 14);

            List<Texture2D> textures = new List<Texture2D>();
            textures.Add(Loader.LoadTexture("Particles/bolha_2", Loader.ContentGroup.LEVEL));
            textures.Add(Loader.LoadTexture("Particles/bolha_3", Loader.ContentGroup.LEVEL));
            textures.Add(Loader.LoadTexture("Particles/bolha_4", Loader.ContentGroup.LEVEL));
            gen = new ParticleGenerator<Particle>(textures)
            {
                initialAlpha = new Vector2(0.9f, 1f),
                initialXSpeed = new Vector2(-0.75f, 0.75f),
                initialYSpeed = new Vector2(-1, -0.5f),
                particlesPerCycle = 1,
                particleLayer = 3,
                spawnInterval = 150,
                alphaDecayVariation = new Vector2(0.01f, 0.015f),
                followCamera = false,
                Position = this.Position
            };

            SoundManager.CreateSound("Bolhas", "Content/Sound/Level 3/Bolhas.ogg", FMOD.MODE.LOOP_NORMAL | FMOD.MODE._2D);
            bolhasChannel = SoundManager.PlaySceneSoundFX("Bolhas", false);
            // Starts muted so the first on-camera frames fade the bubbling in rather than starting
            // it at full volume.
            bolhasChannel.setVolume(0f);

            this.ignoreCollisionWith.Add(typeof(AirSource));
        }

        public override void Update(GameTime gameTime)
        {
            if (Scenes.Sandbox.Self.camera.GetCameraBounds().Contains(this.Position.ToPoint()))
            {
                this.gen.Update(gameTime);
                // Counts only updates spent on camera, so time off-screen pauses bubble release
                // instead of letting it build up.
                this.count++;
                if (count >= 200)
                {
                    Scenes.Sandbox.Self.AddObject(new AirBubble(this.Position));
                    count = 0;
                }
            }


            if (bolhasChannel.hasHandle())
            {
                bool f = false;
                bolhasChannel.isPlaying(out f);
                if (f)
                {
                    float v;
                    bolhasChannel.getVolume(out v);
                    if (Scenes.Sandbox.Self.camera.GetCameraBounds().Contains(this.Position.ToPoint()))
                    {
                        // Each update closes 5% of the gap to the target, e.g. from 0 to 0.055 and
                        // then about 0.107. Aiming past 1 here, and below 0 in the other branch,
                        // lets the volume cross those ends instead of only approaching them.
                        bolhasChannel.setVolume(MathHelper.Lerp(v, 1.1f, 0.05f));
                    }
                    else
                    {
                        bolhasChannel.setVolume(MathHelper.Lerp(v, -0.1f, 0.05f));
                    }
                }
            }

            base.Update(gameTime);
        }
    }
}
