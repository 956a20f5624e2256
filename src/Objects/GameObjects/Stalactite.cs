/*
 * Runs a ceiling stalactite that drops once the hero comes within fallRange horizontally. It hurts
 * the hero while falling and shatters on its first solid tile hit. Trigger turns on gravity,
 * switches to the second sprite frame, leaves a solid base object at the ceiling and optionally
 * sets a named switch. On landing, it spawns StalactitePart debris once, then blinks for 60 frames
 * before being killed. Each debris part flies off with random speed and spin, bounces with random
 * damping on tiles, and fades once it has touched a tile or a WaterArea.
 */
using System;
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
    class Stalactite : DynamicObject
    {
        bool falling;
        bool fell;

        int destroyCounter;
        int fallRange;

        /// <summary>
        /// Guards the one-time 9-pixel upward shift applied on the first Update.
        /// </summary>
        bool gambiarra;

        bool particlesCreated;

        DynamicObject gambiarraObject;

        string eventName;

        public Stalactite(int fallRange, string eventName)
            : base(Loader.LoadTexture("Objects/stalactite"))
        {
            setOrigin(0f, 0f);
            ApplyGravity = false;

            collidesWithSolid = true;

            this.sourceRectangle = new Rectangle(0, 0, 32, 32);

            this.fallRange = fallRange;

            this.eventName = eventName;

            SoundManager.CreateSound("Estalactite quebrando", "Content/Sound/Level 3/Estalactite quebrando.ogg", FMOD.MODE._2D | FMOD.MODE.LOOP_OFF);
            SoundManager.CreateSound("Estalactite no chao", "Content/Sound/Level 3/Estalactite no chao.ogg", FMOD.MODE._2D | FMOD.MODE.LOOP_OFF);
            spriteLayer = 1;

            ignoreCollisionWith.Add(typeof(Coin));
            ignoreCollisionWith.Add(typeof(Door));
            ignoreCollisionWith.Add(typeof(MusicNote));
        }

        public override void Update(GameTime gameTime)
        {

            if (!gambiarra)
            {
                Position -= new Vector2(0, 9f);
                gambiarra = true;
            }

            // Only horizontal distance counts. With fallRange 64, a hero 50 pixels to either side
            // triggers the fall, whatever the height difference.
            if (!falling && Math.Abs(Sandbox.Self.hero.Position.X - Position.X) < fallRange)
            {
                Trigger();
            }

            if (fell)
            {
                destroyCounter++;

                // Alpha is 0.2 for 5 of every 8 frames, producing a blink. The object is killed on
                // the 61st frame after landing.
                if (destroyCounter % 8 <= 4)
                {
                    this.alpha = 0.2f;
                }
                else
                {
                    this.alpha = 1f;
                }

                if (destroyCounter > 60)
                {
                    kill = true;
                }
            }

            base.Update(gameTime);
        }

        public override void CalculateCollisionBounds()
        {
            // The 8x14 hitbox is a narrow strip inside the 32x32 frame.
            collisionBounds = new Rectangle(Position.intX() + 12, Position.intY() + 6, 8, 14);
        }

        public override void Trigger()
        {
            if (!falling)
            {
                SoundManager.PlaySceneSoundFX("Estalactite no chao").setVolume(0.8f);
                falling = true;
                ApplyGravity = true;

                // Selects the second 32-pixel frame of the sprite sheet.
                sourceRectangle.X = 32;

                // The base object is placed 7 pixels right of the stalactite and made solid
                // without gravity. This class keeps the reference but never removes the object.
                gambiarraObject = new DynamicObject(Loader.LoadTexture("Objects/estalactite_base"));
                gambiarraObject.setOrigin(0, 0);
                gambiarraObject.ApplyGravity = false;
                gambiarraObject.Position = Position + new Vector2(7, 0);
                gambiarraObject.isSolid = true;

                Sandbox.Self.AddObject(gambiarraObject);

                // A null or empty eventName skips setting any switch.
                if (!String.IsNullOrEmpty(eventName))
                    SwitchManager.local.SetSwitch(eventName, true);

                base.Trigger();
            }
        }

        public override void OnCollide(Object2D otherObject)
        {
            // Once landed, the stalactite no longer damages the hero.
            if (fell) return;

            if (otherObject is Hero)
            {
                (otherObject as Hero).Hurt(4, collisionBounds, true);
            }
        }

        public override void OnCollide(Tile tile)
        {
            if (tile.solid)
            {
                // fell is set on every solid tile contact, while the sound and debris are guarded
                // by particlesCreated, so they happen only once.
                fell = true;
                if (!particlesCreated)
                {
                    SoundManager.PlaySceneSoundFX("Estalactite quebrando").setVolume(1f);
                    particlesCreated = true;
                    int count = RNG.NextInt(3, 6);
                    for (int i = 0; i < count; i++)
                    {
                        // Each part gets a random size from RNG.NextInt(1, 5), which selects its
                        // texture, and starts at the hitbox center.
                        Sandbox.Self.AddObject(new StalactitePart(RNG.NextInt(1, 5), collisionBounds.Center.ToVector2()));
                    }
                }
            }
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            base.Draw(spriteBatch);

            if (HeroGame.DrawDebug)
            {
                spriteBatch.DrawRectangle(collisionBounds, Color.Aquamarine);
            }
        }
    }

    class StalactitePart : DynamicObject
    {
        bool ded;

        float rotationVelocity;

        public StalactitePart(int size, Vector2 position)
            : base(null)
        {
            // The base is built with a null texture, so the texture is assigned here before
            // CalculateSource runs.
            texture = Loader.LoadTexture("Objects/estalactite/estalactite_" + size);
            CalculateSource();
            Position = position;

            Velocity = new Vector2(RNG.NextFloat(-1.3f, 1.3f), RNG.NextFloat(-3.5f, -1f));

            position += 2f * Velocity;
            rotationVelocity = RNG.NextFloat(-15, 15);
            setOrigin(0.5f, 0.5f);

            collidesWithSolid = true;
            lowPriority = false;
        }

        public override void CalculateCollisionBounds()
        {
            collisionBounds = new Rectangle(Position.intX()-texture.Width/2, Position.intY()-texture.Height/2, texture.Width, texture.Height);
        }

        public override void Update(GameTime gameTime)
        {
            Velocity.Y -= (Physics.gravity.Y / 2f);

            Rotation += rotationVelocity;

            if (ded)
            {
                // Fading at 0.025 per frame takes 40 frames to go from 1 to 0.
                alpha -= 0.025f;
                if (alpha <= 0)
                {
                    kill = true;
                }
            }

            base.Update(gameTime);
        }

        public override void OnCollide(Tile tile)
        {
            base.OnCollide(tile);

            // Any tile contact starts the fade, so a part bounces at most for the fade's duration.
            ded = true;

            if (tile.solid || tile.semiSolid)
            {
                // The negative vertical factor reverses and damps the speed. A part falling at 3
                // rebounds at 1.2 to 1.95, and the horizontal factor can flip its direction.
                Velocity.X *= RNG.NextFloat(-0.5f, 0.8f);
                Velocity.Y *= RNG.NextFloat(-0.4f, -0.65f);
                rotationVelocity *= RNG.NextFloat(-1.1f, 1.1f);
            }
        }

        public override void OnCollide(Object2D otherObject)
        {
            if (otherObject is WaterArea)
            {
                ded = true;
            }
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            base.Draw(spriteBatch);

            if (HeroGame.DrawDebug)
            {
                spriteBatch.DrawRectangle(collisionBounds, Color.Aquamarine);
            }
        }
    }
}
