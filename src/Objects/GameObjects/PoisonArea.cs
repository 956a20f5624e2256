/*
 * Turns a rectangle into a poison gas zone: it spawns drifting smoke inside the area and loops a
 * gas sound, both only while the area overlaps the camera view. It poisons the hero once the hero
 * has stayed fully inside for more than 15 updates in a row. The object has no texture, and its
 * collision bounds are the area itself. SmokeParticle treats alpha values above 1 as fading back
 * out and removes a puff once alpha passes 2.
 */
using MelneTia.Core;
using MelneTia.Engine.Core.Particles;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;
using System.Collections.Generic;
using System.Linq;

namespace MelneTia.Objects.GameObjects
{
    class PoisonArea : Object2D
    {
        Rectangle area;
        AreaParticleGenerator<SmokeParticle> smokeParticles;
        int timeColliding = 0;
        FMOD.Channel poisonSound;

        public PoisonArea(Rectangle area)
            : base(null)
        {
            this.area = area;
            List<Texture2D> textures = new List<Texture2D>();
            textures.Add(Loader.LoadTexture("Particles/smoke1", Loader.ContentGroup.LEVEL));
            textures.Add(Loader.LoadTexture("Particles/smoke2", Loader.ContentGroup.LEVEL));
            smokeParticles = new AreaParticleGenerator<SmokeParticle>(area, textures);
            smokeParticles.initialAlpha = new Vector2(0.1f, 0.2f);
            smokeParticles.initialAngle = new Vector2(0, 360);
            smokeParticles.initialScale = new Vector2(0.4f, 0.5f);
            smokeParticles.scaleVariation = new Vector2(0.001f, 0.002f);
            smokeParticles.rotationVariation = new Vector2(-0.1f, 0.1f);
            // Scales the spawn count with the area at one particle per 15000 square units, with at
            // least one: a 300 by 200 area gives 60000 / 15000 = 4 particles per cycle.
            smokeParticles.particlesPerCycle = Math.Max(1, area.Width * area.Height / 15000);
            smokeParticles.spawnInterval = 120;
            smokeParticles.alphaDecayVariation = new Vector2(-0.005f, -0.008f);
            smokeParticles.particleLayer = 4;
            smokeParticles.followCamera = false;
            smokeParticles.initialXSpeed = new Vector2(-0.05f, 0.05f);
            smokeParticles.initialYSpeed = new Vector2(-0.025f, 0.08f);
            smokeParticles.color = new Color(192, 223, 191);

            isSolid = false;
            collidesWithSolid = false;

            SoundManager.CreateSound("Gas venenoso", "Content/Sound/Level 4/Gas venenoso.ogg", FMOD.MODE.LOOP_NORMAL | FMOD.MODE._2D);
            // Started once here, then only paused or resumed in Update depending on camera
            // overlap.
            poisonSound = SoundManager.PlaySceneSoundFX("Gas venenoso", true);
            poisonSound.setVolume(0.9f);
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);

            if (area.Intersects(Scenes.Sandbox.Self.camera.GetCameraBounds()))
            {
                smokeParticles.Update(gameTime);
                poisonSound.setPaused(false);
            }
            else
            {
                poisonSound.setPaused(true);
            }


            // Contains needs the hero's whole collision box inside the area, so a hero only partly
            // inside resets the count.
            if (area.Contains(Scenes.Sandbox.Self.hero.collisionBounds))
            {
                timeColliding++;

                // Because the count resets after each application, poison is reapplied every 16
                // updates while the hero stays inside, refreshing poisonCounter to 180.
                if (timeColliding > 15)
                {
                    Scenes.Sandbox.Self.hero.statusEffect = Hero.StatusEffect.POISON;
                    Scenes.Sandbox.Self.hero.poisonCounter = 180;
                    timeColliding = 0;
                }
            }
            else
            {
                timeColliding = 0;
            }
        }

        public override void CalculateCollisionBounds()
        {
            collisionBounds = area;
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            base.Draw(spriteBatch);
        }
    }

    class SmokeParticle : Particle
    {
        public SmokeParticle(Texture2D tex, Vector2 v)
            : base(tex, v)
        {
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            // Alpha from 0 to 1 is drawn as is and alpha above 1 mirrors back down, so 1.5 draws
            // at 0.5 and 2 draws invisible.
            float realAlpha = alpha > 1 ? 2 - alpha : alpha;
            spriteBatch.Draw(texture, position, sourceRectangle, color * realAlpha,
                    angle, origin, scale, spriteEffect, 0);
        }

        public override bool IsKill()
        {
            // Removed once past 2, where the mirrored alpha has reached zero.
            return alpha > 2;
        }
    }
}
