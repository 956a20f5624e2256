/*
 * A water column that cycles between rising and falling, lifting and floating any DynamicObject
 * inside. From a height of 34 pixels, Update runs a 180-frame expo ease-in up to the area's
 * height, then a 180-frame hold. It then runs a 120-frame ease-out back down to 34 and holds for
 * another 180 frames. CalculateCollisionBounds turns currentHeight into bounds that grow upward
 * from the area's bottom, and it keeps a separate semi-solid CustomMarker on their top 16 pixels.
 * OnCollide records the Hero's foot height for foam, and PostUpdate saves the height so OnCollide
 * can push by each frame's growth.
 */
using System;
using System.Collections.Generic;
using MelneTia.Core;
using MelneTia.Engine.Core;
using MelneTia.Engine.Core.Particles;
using MelneTia.Objects.Enemies;
using MelneTia.Scenes;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace MelneTia.Objects.GameObjects
{
    class Geyser : Object2D
    {
        /// <summary>
        /// A separate scene object, added in the constructor and killed in OnDestroy, that gives
        /// the column's top its semi-solid surface.
        /// </summary>
        CustomMarker geyserTop;

        int maxHeight;
        int currentHeight;
        int riseCounter;
        int riseDuration = 180;
        int previousHeight;

        int theWidth = 32;

        bool rising;

        Texture2D baseTexture;
        Texture2D topTexture;

        int animCounter;
        int baseFrame;
        int topFrame;

        Object2D top;

        FMOD.Channel idleChannel;

        private Texture2D _espumaTex;
        private int _counterToEspumaFrame;
        private int _espumaFrame;

        /// <summary>
        /// Foot heights recorded by OnCollide. Draw shows foam at each one. Update spawns a
        /// particle at the first and then clears the list.
        /// </summary>
        private List<int> _espumaPos = new List<int>();

        private Rectangle _area;

        public Geyser(Rectangle area)
            : base(null)
        {
            theWidth = 32;
            maxHeight = area.Height;

            _area = area;
            _espumaTex = Loader.LoadTexture("Particles/espuma", Loader.ContentGroup.LEVEL);


            // Starts empty. It gets real bounds on the first CalculateCollisionBounds.
            geyserTop = new CustomMarker(Rectangle.Empty);
            geyserTop.isSemiSolid = true;
            geyserTop.ignoresCollision = false;
            geyserTop.collidesWithSolid = false;

            Sandbox.Self.AddObject(geyserTop);
            isSolid = false;
            isGround = true;
            Origin = Vector2.Zero;
            baseTexture = Loader.LoadTexture("Objects/geyser_base_water", Loader.ContentGroup.LEVEL);
            topTexture = Loader.LoadTexture("Objects/geyser_top_water", Loader.ContentGroup.LEVEL);

            lowPriority = true;

            SoundManager.CreateSound("Geiser subindo", "Content/Sound/Level 3/Geiser subindo.ogg", FMOD.MODE.LOOP_OFF | FMOD.MODE._2D);
            SoundManager.CreateSound("Geiser descendo", "Content/Sound/Level 3/Geiser descendo.ogg", FMOD.MODE.LOOP_OFF | FMOD.MODE._2D);
            SoundManager.CreateSound("Geiser idle", "Content/Sound/Level 3/Geiser idle.ogg", FMOD.MODE.LOOP_NORMAL | FMOD.MODE._2D);

            // The looping idle sound starts muted. Update fades its volume with visibility and
            // phase.
            idleChannel = SoundManager.PlaySceneSoundFX("Geiser idle", false);
            idleChannel.setVolume(0);

            top = new Object2D(null);
        }

        public override void CalculateCollisionBounds()
        {
            // The bounds start 14 pixels in and 32 wide. Their top sits maxHeight minus
            // currentHeight below Position, so growth moves the top up while the bottom stays put.
            collisionBounds = new Rectangle(Position.intX() + 14, Position.intY() + maxHeight - currentHeight,
                theWidth, currentHeight);
            geyserTop.area = new Rectangle(collisionBounds.X, collisionBounds.Y, collisionBounds.Width, 16);
        }

        public override void Update(GameTime gameTime)
        {
            // The test happens before the decrement, and the counter is reset to 3, so the foam
            // frame and particle roll happen every fourth frame.
            if (_counterToEspumaFrame-- <= 0)
            {
                _counterToEspumaFrame = 3;

                _espumaFrame = RNG.NextInt(0, 3);

                if (_espumaPos.Count > 0)
                {
                    float windMagnitude = RNG.NextFloat(-2f, 2f);
                    // The particle starts at a random X in the column's span, 15 to 48 pixels from
                    // Position, level with the first recorded foot height. It drifts sideways with
                    // a random wind that its acceleration partly cancels.
                    Vector2 pos = new Vector2(RNG.NextInt(this.Position.intX() + 15, this.Position.intX() + 15 + 33), _espumaPos[0]);
                    AnimatedParticle p = new AnimatedParticle(Loader.LoadTexture("Particles/spriticula", Loader.ContentGroup.LEVEL), pos, 2, 8, Animation.LoopType.FixedLastFrame)
                    {
                        alpha = 1,
                        alphaDecay = 0.05f,

                        velocity = new Vector2(windMagnitude, RNG.NextFloat(-1.8f, -1f)),
                        acceleration = new Vector2(-(windMagnitude * 0.04f), 0.1f)
                    };

                    Sandbox.Self.particleLayers[3].AddSimpleParticle(p);
                }
            }

            _espumaPos.Clear();

            animCounter++;

            // Each frame is shown for 6 updates. The base cycles through 4 frames and the top
            // through 8. For example, animCounter 30 gives base frame 1 and top frame 5.
            baseFrame = animCounter / 6 % 4;
            topFrame = animCounter / 6 % 8;

            float volume = 0;
            idleChannel.getVolume(out volume);
            if (onScreen)
            {
                if (rising)
                {
                    // The volume moves 0.01 per frame, so a full fade from 1 to 0 takes 100
                    // frames.
                    volume = volume.StepTowards(1, 0.01f);
                }
                else
                {
                    volume = volume.StepTowards(0.6f, 0.01f);
                }

                idleChannel.setVolume(volume);
            }
            else
            {
                volume = volume.StepTowards(0, 0.01f);
                idleChannel.setVolume(volume);
            }

            if (rising)
            {
                // The phase sounds play on each phase's first frame, and only when the geyser is
                // on screen.
                if (riseCounter == 0 && onScreen)
                {
                    SoundManager.PlaySceneSoundFX("Geiser subindo", false).setVolume(1);
                }
                riseCounter++;
                if (riseCounter <= riseDuration)
                {
                    // For example, with maxHeight 200, the height eases from 34 to 34 + 166 = 200
                    // at frame 180. It then holds until frame 360.
                    currentHeight = 34 + (int)Tween.ExpoEaseIn(riseCounter, 0, maxHeight - 34, riseDuration);
                }
                if (riseCounter == riseDuration + 180)
                {
                    riseCounter = 0;
                    rising = false;
                }
            }
            else
            {
                if (riseCounter == 0 && onScreen)
                {
                    SoundManager.PlaySceneSoundFX("Geiser descendo", false).setVolume(1);
                }
                riseCounter++;
                if (riseCounter <= 120)
                {
                    // The eased time runs backward from 120 to 0, so the height drops from
                    // maxHeight to 34 at frame 120. It then holds until frame 300.
                    currentHeight = 34 + (int)Tween.ExpoEaseOut(120 - riseCounter, 0, maxHeight - 34, 120);
                }
                if (riseCounter == 120 + 180)
                {
                    riseCounter = 0;
                    rising = true;
                }
            }

            base.Update(gameTime);
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            // Body tiles start 30 pixels below the top, where the top sprite covers the rest.
            int topY = this.collisionBounds.Top + 30;

            int height = this.collisionBounds.Bottom - topY;
            int count = height / 32 + 1;
            for (int i = 0; i < count; i++)
            {
                // The last tile is cut short. For example, a height of 70 gives 3 tiles of 32, 32
                // and 8 pixels.
                int h = height - i * 32 + 2;
                if (h > 32) h = 32;

                spriteBatch.Draw(baseTexture, new Rectangle(this.Position.intX() + 15, topY + 32 * i, 30, h), new Rectangle(baseFrame * 30, 0, 30, h), Color.White);
            }

            foreach (int pos in this._espumaPos)
            {
                spriteBatch.Draw(_espumaTex,
                    new Vector2(this.Position.intX() + 12, pos),
                    new Rectangle(_espumaTex.Width / 3 * _espumaFrame, 0, _espumaTex.Width / 3, _espumaTex.Height),
                    Color.White);
            }

            // The top sprite uses 60x38 frames and is drawn 2 pixels above the column's top.
            spriteBatch.Draw(topTexture, new Vector2(Position.X, collisionBounds.Top - 2), new Rectangle(topFrame * 60, 0, 60, 38), Color.White);
        }

        public override void OnCollide(Object2D otherObject)
        {
            if (otherObject is DynamicObject)
            {
                var d = otherObject as DynamicObject;
                d.OverrideOnGround = true;

                // The launch applies only in the second half of the rise, frames 91 to 180 with
                // the default 180. The object gets the larger of its own downward speed and 0.8
                // times this frame's growth, as an upward speed. For example, 10 pixels of growth
                // and a speed of 3 give -8.
                if (rising && riseCounter <= riseDuration && riseCounter > riseDuration / 2)
                {
                    d.Velocity.Y = -Math.Max(d.Velocity.Y, (currentHeight - previousHeight) * 0.8f);
                }
                else
                {
                    // Outside the launch window the water floats objects. Downward speed is capped
                    // at 1, upward speed shrinks by 0.05, and a speed between 0 and 1 gains 0.1
                    // upward.
                    if (d.Velocity.Y > 1)
                    {
                        d.Velocity.Y = 1;
                    }
                    else if (d.Velocity.Y < 0)
                    {
                        d.Velocity.Y += 0.05f;
                    }
                    else
                    {
                        d.Velocity.Y -= 0.1f;
                    }
                }

                // Foam is recorded only for a Hero whose feet, taken 5 pixels above its bounds'
                // bottom, are above the area's bottom.
                if(otherObject is Hero && otherObject.collisionBounds.Bottom-5 < _area.Bottom)
                {
                    _espumaPos.Add(otherObject.collisionBounds.Bottom - 5);
                }
            }
        }

        public override void PostUpdate()
        {
            base.PostUpdate();

            // Saved after collisions, so the next frame's OnCollide sees that frame's growth.
            previousHeight = currentHeight;
        }

        public override void OnDestroy()
        {
            base.OnDestroy();

            geyserTop.kill = true;
        }
    }
}
