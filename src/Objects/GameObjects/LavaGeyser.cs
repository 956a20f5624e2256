/*
 * Runs a lava column that alternates between rising and falling phases, hurting the hero and
 * burning slimes that touch it. A single frame counter drives both phases. Rising eases the height
 * from 34 up to the area height over 250 frames, then holds for 180 more. Falling eases back down
 * over 120 frames, then waits until frame 300. CalculateCollisionBounds turns the height into a
 * box that grows upward from a fixed bottom, and an optional semi-solid GeyserTop platform is
 * placed on that box's top. A looping idle sound fades in while the geyser is on screen and fades
 * out otherwise.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using MelneTia.Engine.Tilemap;
using MelneTia.Engine.Core.Objects;
using MelneTia.Engine.Core.Particles;
using MelneTia.Engine.Music;
using MelneTia.Objects.Enemies;
using MelneTia;
using MelneTia.Core;
using MelneTia.Scenes;

namespace MelneTia.Objects.GameObjects
{
    /// <summary>
    /// Geyser
    /// </summary>
    class LavaGeyser : Object2D
    {
        int riseDuration = 250;
        GeyserTop geyserTop;

        int maxHeight;
        /// <summary>
        /// Column height in pixels. It stays 0 until the first Update runs a height step.
        /// </summary>
        int currentHeight;
        
        int riseCounter;
        int previousHeight;

        int theWidth;

        bool rising;
        bool hasPlatform;

        Texture2D baseTexture;
        Texture2D topTexture;
        Texture2D platTexture;

        int animCounter;
        int baseFrame;
        int topFrame;

        FMOD.Channel idleChannel;

        public LavaGeyser(Vector2 position, Rectangle area, bool hasPlatform, int timeOffset = 0)
        {
            theWidth = 32;

            maxHeight = area.Height;

            // Starts the counter partway into the first phase, which is always falling because
            // rising defaults to false. With timeOffset 150, the falling ease is already past, so
            // the rise begins 150 frames later with no descending sound.
            riseCounter = timeOffset;

            this.hasPlatform = hasPlatform;

            //Create top
            if (hasPlatform)
            {
                // The platform is a separate sandbox object, so OnDestroy kills it together with
                // the geyser.
                geyserTop = new GeyserTop();
                geyserTop.isSemiSolid = true;
                Sandbox.Self.AddObject(geyserTop);
            }

            isSolid = false;
            isGround = false;

            Origin = Vector2.Zero;

            baseTexture = Loader.LoadTexture("Objects/geyser_base_lava");
            topTexture = Loader.LoadTexture("Objects/geyser_top_lava");
            platTexture = Loader.LoadTexture("Objects/geyser_plat");

            lowPriority = true;
            spriteLayer = 3;

            Position = position;

            SoundManager.CreateSound("Geiser lava subindo", "Content/Sound/Level 3/Geiser lava subindo.ogg", FMOD.MODE._2D | FMOD.MODE.LOOP_OFF);
            SoundManager.CreateSound("Geiser lava descendo", "Content/Sound/Level 3/Geiser lava descendo.ogg", FMOD.MODE._2D | FMOD.MODE.LOOP_OFF);
            SoundManager.CreateSound("Geiser lava idle", "Content/Sound/Level 3/Geiser lava idle.ogg", FMOD.MODE._2D | FMOD.MODE.LOOP_NORMAL);

            // The loop starts silent, and Update fades it in.
            idleChannel = SoundManager.PlaySceneSoundFX("Geiser lava idle");
            idleChannel.setVolume(0f);

            ignoreCollisionWith.Add(typeof(LavaArea));
            ignoreCollisionWith.Add(typeof(LavaGeyser));
        }

        public override void CalculateCollisionBounds()
        {
            // The bottom stays at Position.Y + maxHeight while the top moves up. For example,
            // maxHeight 200 and currentHeight 34 give a 34-pixel-tall box starting 166 pixels
            // below Position.
            collisionBounds = new Rectangle(Position.intX() + 14, Position.intY() + maxHeight - currentHeight, this.theWidth, currentHeight);

            if (hasPlatform)
            {
                geyserTop.CaupturePreviusPosition();
                // The 48-wide platform extends 8 pixels past each side of the 32-wide column and
                // sits 10 pixels above its top.
                geyserTop.collisionBounds = new Rectangle(collisionBounds.X - 8, collisionBounds.Y - 10, 48, 16);
                geyserTop.UpdateLavaGeyser();
            }
        }

        public override void Update(GameTime gameTime)
        {
            
            animCounter++;
            // Frames advance every 6 updates. The base cycles through 4 frames and the top through
            // 8.
            baseFrame = (animCounter/6) % 4;
            topFrame = (animCounter / 6) % 8;

            float vol = 0f;
            idleChannel.getVolume(out vol);
            if (onScreen)
            {
                // At 0.01 per frame, the volume goes from 0 to 0.6 in 60 frames.
                vol = vol.StepTowards(0.6f, 0.01f); 
                idleChannel.setVolume(vol);
            }
            else
            {
                vol = vol.StepTowards(0f, 0.01f);
                idleChannel.setVolume(vol);
            }

            if (rising)
            {
                // The rising sound plays only on the first frame of the phase, and only if the
                // geyser is on screen.
                if (riseCounter == 0 && onScreen) SoundManager.PlaySceneSoundFX("Geiser lava subindo").setVolume(0.75f);
                riseCounter++;
                if (riseCounter <= riseDuration)
                    currentHeight = 34+(int)Tween.ExpoEaseIn(riseCounter, 0.0, (maxHeight - 34), riseDuration);

                if (riseCounter == (riseDuration + 180))
                {
                    riseCounter = 0;
                    rising = false;
                }
            }
            else
            {
                if (riseCounter == 0 && onScreen) SoundManager.PlaySceneSoundFX("Geiser lava descendo").setVolume(0.75f);
                riseCounter++;
                if (riseCounter <= 120)
                    currentHeight = 34+(int)Tween.ExpoEaseOut((120 - riseCounter), 0.0, maxHeight - 34, 120);

                if (riseCounter == 300)
                {
                    riseCounter = 0;
                    rising = true;
                }
            }

            if (hasPlatform)
            {
                geyserTop.CaupturePreviusPosition();
                geyserTop.collisionBounds = new Rectangle(collisionBounds.X - 8, collisionBounds.Y - 10, 48, 16);
                geyserTop.UpdateLavaGeyser();
            }
            base.Update(gameTime);
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            // The body starts 30 pixels below the column top, under the top sprite. It is tiled in
            // 32-pixel strips with the last strip clipped. A size of 70 draws strips of 32, 32 and
            // 8.
            int top = collisionBounds.Top + 30;
            int size = collisionBounds.Bottom - top;

            for (int i = 0; i < (size / 32) + 1; i++)
            {
                int curHeight = size - (i * 32)+2;

                if (curHeight > 32)
                    curHeight = 32;

                spriteBatch.Draw(baseTexture, new Rectangle(Position.intX() + 15, top + (32*i), 30, curHeight),
                    new Rectangle(30 * baseFrame, 0, 30, curHeight),
                    Color.White);
            }

            // Top sprite frames are 60x38, drawn 2 pixels above the column's top edge.
            spriteBatch.Draw(topTexture, new Vector2(Position.X, collisionBounds.Top-2), 
                new Rectangle(60*topFrame, 0, 60, 38), Color.White);

            
            if (hasPlatform)
                spriteBatch.Draw(platTexture, geyserTop.collisionBounds, Color.White);
        }

        public override void OnCollide(Object2D otherObject)
        {
            if (otherObject is Hero)
            {
                // A hero whose downward point cast hits the platform is standing on it and is not
                // hurt.
                if (hasPlatform && (otherObject as Hero).PointCast(Object2D.Facing.DOWN, geyserTop)) return;

                (otherObject as Hero).Hurt(4, collisionBounds, true);
            }

            if (otherObject is Slime)
            {
                (otherObject as Slime).Burn(null);
            }
        }

        public override void PostUpdate()
        {
            base.PostUpdate();

            previousHeight = currentHeight;
        }

        public override void OnDestroy()
        {
            base.OnDestroy();

            if (hasPlatform)
            {
                geyserTop.kill = true;
            }
        }
    }
}
