/*
 * Runs water gimmicks: a whirlpool that pulls dynamic objects, and a current that pushes the hero.
 * Vortex pulls objects toward the bottom center of its area inside a funnel that narrows downward.
 * It keeps 100 Bubble particles, updating and drawing them only while the camera sees the area and
 * replacing each dead bubble immediately. Its looping sound fades with visibility. WaterCurrent
 * shifts the hero by a fixed velocity while they collide, runs a BubbleMaker when visible, and
 * stays registered in GimmickManager.listaCurrents while on screen. BubbleMaker sets each
 * particle's alpha decay so it fades out about when it reaches the far edge of the area.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using MelneTia.Engine.Tilemap;
using MelneTia.Engine.Core.Objects;
using MelneTia.Engine.Core.Particles;
using MelneTia.Engine.Music;
using MelneTia;
using MelneTia.Core;
using MelneTia.Scenes;

namespace MelneTia.Objects.GameObjects
{
    /// <summary>
    /// Redemoinho
    /// </summary>
    class Vortex : Object2D
    {
        /// <summary>
        /// Stays at 100 entries, because every removal in Update is paired with an AddBubble.
        /// </summary>
        List<Bubble> bubbleList = new List<Bubble>();

        float pullIntensity;

        Rectangle area;

        FMOD.Channel channelVortex;

        public Vortex(float pullIntensity, Rectangle area)
        {
            this.area = area;
            this.pullIntensity = pullIntensity;

            SoundManager.CreateSound("Redemoinho", "Content/Sound/Level 3/Redemoinho.ogg", FMOD.MODE._2D | FMOD.MODE.LOOP_NORMAL);
            channelVortex = SoundManager.PlaySceneSoundFX("Redemoinho");
            channelVortex.setVolume(0f);

            ignoreCollisionWith.Add(typeof(HurtArea));
        }

        public override void Initialize()
        {
            for (int i = 0; i < 100; i++)
            {
                AddBubble();
            }
        }

        private void AddBubble()
        {
            Bubble newBubble = new Bubble(RNG.NextInt(1, 4), new Vector2(this.area.Center.X, this.area.Top), this.area);

            newBubble.velocity.Y = RNG.NextFloat(0.4f, 1f);

            bubbleList.Add(newBubble);
        }

        public override void Update(GameTime gameTime)
        {
            // Off-screen bubbles are neither updated nor replaced, so they freeze in place until
            // the area is seen again.
            if (Sandbox.Self.camera.GetCameraBounds().Intersects(area))
            {
                for (int i = bubbleList.Count - 1; i >= 0; i--)
                {
                    bubbleList[i].Update();

                    if (bubbleList[i].IsKill())
                    {
                        bubbleList.RemoveAt(i);
                        AddBubble();
                    }
                }
            }

            if (channelVortex.hasHandle())
            {
                bool playing = false;
                channelVortex.isPlaying(out playing);

                if (playing)
                {
                    float vol;
                    channelVortex.getVolume(out vol);

                    if (onScreen)
                    {
                        // The targets 1.1 and -0.1 lie past 1 and 0, so the 5%-per-frame lerp
                        // crosses full and silent volume instead of only approaching them.
                        channelVortex.setVolume(MathHelper.Lerp(vol, 1.1f, 0.05f));
                    }
                    else
                    {
                        channelVortex.setVolume(MathHelper.Lerp(vol, -0.1f, 0.05f));
                    }
                }
            }

            base.Update(gameTime);
        }

        public override void OnCollide(Object2D otherObject)
        {
            if (otherObject is DynamicObject)
            {
                // Half-width of the funnel at the object's height: width/2 at the top and 0 at the
                // bottom. With width 200 and height 100, an object 25 pixels above the bottom must
                // be within 25 pixels of the center. Below the bottom, the range goes negative and
                // nothing is pulled.
                float range = area.Width * ((-otherObject.Position.Y + area.Bottom) / area.Height) / 2;
                if (otherObject.Position.X < area.Center.X + range && otherObject.Position.X > area.Center.X - range)
                {
                    // Moves the object 0.3 * pullIntensity pixels per colliding frame toward the
                    // bottom center.
                    Vector2 dir = new Vector2(area.Center.X, area.Bottom) - otherObject.Position;
                    dir.Normalize();
                    (otherObject as DynamicObject).Position += dir * 0.3f * pullIntensity;
                }
            }
        }

        public override void CalculateCollisionBounds()
        {
            collisionBounds = area;
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            if (Sandbox.Self.camera.GetCameraBounds().Intersects(area))
            {
                for (int i = 0; i < bubbleList.Count; i++)
                {
                    bubbleList[i].Draw(spriteBatch);
                }
            }
        }
    }

    class Bubble : Particle
    {
        float counter;
        Vector2 targetPosition;

        Rectangle range;

        public Bubble(int bubbleSize, Vector2 position, Rectangle range)
            : base(Loader.LoadTexture("Particles/bolha_" + bubbleSize), position)
        {
            // Rectangle is a struct, so this widens only the bubble's copy, by 0 to 80 pixels on
            // each side. That lets bubbles swing wider than the area.
            range.Inflate(RNG.NextInt(0, 80), 0);

            alpha = 0.01f;

            targetPosition = new Vector2(range.Center.X, range.Bottom);

            this.range = range;

            // A random starting phase keeps the bubbles from swinging in sync.
            counter = RNG.NextFloat(0, (float)Math.PI);

            this.position.Y = RNG.NextFloat(range.Top, range.Bottom);
        }

        public override void Update()
        {
            counter += 0.1f;
            // Alpha is the fraction of height above the bottom, so it is 1 at the top and 0 at the
            // bottom.
            alpha = (-position.Y + this.range.Bottom) / this.range.Height;

            float range = this.range.Width * ((-position.Y + this.range.Bottom) / this.range.Height);

            // Swings with half the funnel width as amplitude. At mid-height in a 200-wide range,
            // the funnel width is 100, so the bubble moves within 50 pixels of the center.
            position.X = (this.range.Center.X + (float)(Math.Sin(counter) * (range / 2f)));

            base.Update();
        }

        public override bool IsKill()
        {
            return base.IsKill();
        }
    }

    class WaterCurrent : Object2D
    {
        BubbleMaker partGen;

        Vector2 velocity;

        bool onSceen;

        int pushCount;

        public WaterCurrent(Rectangle area, float velocityX, float velocityY)
        {
            // The area is stored directly, and the empty CalculateCollisionBounds leaves it as is.
            this.collisionBounds = area;
            velocity = new Vector2(velocityX, velocityY);
            List<Texture2D> parts = new List<Texture2D>();

            parts.Add(Loader.LoadTexture("Particles/bolha_1"));
            parts.Add(Loader.LoadTexture("Particles/bolha_2"));
            parts.Add(Loader.LoadTexture("Particles/bolha_3"));
            parts.Add(Loader.LoadTexture("Particles/bolha_4"));

            this.collidesWithSolid = false;

            partGen = new BubbleMaker(area, parts, velocity);
            partGen.initialAlpha = new Vector2(0.9f, 1f);
            partGen.initialXSpeed = new Vector2(velocityX + -0.25f, velocityX + 0.25f);
            partGen.initialYSpeed = new Vector2(velocityY - 0.2f,velocityY + 0.2f);

            partGen.particlesPerCycle = 2;
            partGen.particleLayer = 3;
            partGen.spawnInterval = 17;
            partGen.alphaDecayVariation = new Vector2(0.01f, 0.015f);
            partGen.followCamera = false;

            partGen.Position = Position;

            ignoreCollisionWith.Add(typeof(HurtArea));
        }

        public override void CalculateCollisionBounds()
        {
        }

        public override void OnCollide(Object2D otherObject)
        {
            base.OnCollide(otherObject);
            if (otherObject is Hero)
            {
                // Counts hero collisions within one frame and is reset in PostUpdate. The second
                // collision in a frame returns without pushing.
                pushCount++;

                if (pushCount == 2)
                {
                    return;
                }

                otherObject.Position += this.velocity;
            }
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);

            if (Sandbox.Self.camera.GetCameraBounds().Intersects(collisionBounds))
            {
                partGen.Update(gameTime);

                // The onSceen flag keeps the add and remove calls paired, so this object adds
                // itself to listaCurrents at most once per visible stretch.
                if (!onSceen)
                {
                    onSceen = true;
                    GimmickManager.listaCurrents.Add(this);
                }
            }
            else
            {
                if (onSceen)
                {
                    onSceen = false;
                    GimmickManager.listaCurrents.Remove(this);
                }
            }
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            base.Draw(spriteBatch);
        }

        public override void PostUpdate()
        {
            pushCount = 0;
            base.PostUpdate();
        }
    }

    class BubbleMaker : AreaParticleGenerator<Particle>
    {
        public BubbleMaker(Rectangle area, List<Texture2D> parts, Vector2 velocity)
            : base(area, parts)
        {
        }

        /// <summary>
        /// alphaDecay is speed divided by the distance to the far edge, so alpha drops by 1 over
        /// the crossing. For example, x = 100 with the right edge at 300 and speed 2 gives 100
        /// frames and a decay of 0.01. Speeds between -1 and 1 keep the default, and when several
        /// checks match, the last one assigned wins.
        /// </summary>
        public override void AddParticle(Particle p)
        {
            if (p.velocity.X > 1f)
                p.alphaDecay = 1f / ((-p.position.X + this.particleArea.Right) / (float)p.velocity.X);

            if (p.velocity.Y > 1f)
                p.alphaDecay = 1f / ((-p.position.Y + this.particleArea.Bottom) / (float)p.velocity.Y);

            if (p.velocity.X < -1f)
                p.alphaDecay = 1f / ((p.position.X - this.particleArea.Left) / -p.velocity.X);

            if (p.velocity.Y < -1f)
                p.alphaDecay = 1f / ((p.position.Y - this.particleArea.Top) / -p.velocity.Y);

            base.AddParticle(p);
        }
    }
}
