/*
 * A platform hanging on a vine from a fixed anchor, moving down to maxHeight and back up to
 * minHeight by one pixel per update, with a 60-update pause at each end. The value extension, the
 * distance below the anchor, drives the position, the collision strip and how much vine is drawn.
 * Each leg restarts the monkey animation and the elevator sound. The sound is muted when neither
 * the elevator nor its anchor is on camera, and otherwise eased toward a set volume. Objects
 * touching the platform are moved along with it.
 */
using MelneTia.Core;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;
using System.Linq;

namespace MelneTia.Objects.GameObjects
{
    class VineElevator : Object2D
    {
        Texture2D vine;
        Texture2D platform;
        Animation monkey;

        Vector2 initialPosition;

        float extension;

        int minHeight;
        int maxHeight;

        bool extending;

        int counterPause;

        FMOD.Channel channel;


        public VineElevator(Vector2 initialPosition, int minHeight, int maxHeight) : base(Loader.LoadTexture("Levels/2/Objects/roll", Loader.ContentGroup.LEVEL)) {
            // Lowers the anchor by 5 pixels before it is stored.
            initialPosition.Y += 5;
            this.initialPosition = initialPosition;
            this.maxHeight = maxHeight;
            this.minHeight = minHeight;
            this.vine = Loader.LoadTexture("Levels/2/Objects/vine", Loader.ContentGroup.LEVEL);
            this.platform = Loader.LoadTexture("Levels/2/Objects/elevator", Loader.ContentGroup.LEVEL);
            this.isSolid = true;
            this.collidesWithSolid = false;
            this.isSemiSolid = true;

            // Picks the monkey texture from the system clock's year and month.
            if (DateTime.Now.Year == 2020)
            {
                if (DateTime.Now.Month < 11)
                {
                    this.monkey = new Animation(Loader.LoadTexture("Levels/2/Objects/orango2", Loader.ContentGroup.LEVEL));
                }
                else
                {
                    this.monkey = new Animation(Loader.LoadTexture("Levels/2/Objects/orango", Loader.ContentGroup.LEVEL));
                }
            }
            else
            {
                this.monkey = new Animation(Loader.LoadTexture("Levels/2/Objects/orango", Loader.ContentGroup.LEVEL));
            }


            this.monkey.AddAnimationC("idle", 80, 36, 1, 32, Animation.LoopType.FixedLastFrame);
            this.monkey.AddAnimationC("forward", 80,36, 8, 6, Animation.LoopType.InfiniteLoop);
            this.monkey.AddAnimationC("backwards", 80,36,new int[] { 7, 6, 5, 4, 3, 2, 1, 0 }, 6, Animation.LoopType.InfiniteLoop);

            this.monkey.SetAnimation("idle", false);

            // Starts with a pause before the first leg.
            this.counterPause = 60;

            this.lowPriority = true;

            SoundManager.CreateSound("Elevador", "Content/Sound/Level 2/Elevador.ogg", FMOD.MODE.LOOP_OFF | FMOD.MODE._2D);
        }

        public override void Update(GameTime gameTime)
        {

            var sandbox = Scenes.Sandbox.Self;
            // Counts as visible if the platform is on screen or the anchor lies inside the camera.
            bool ret = onScreen || sandbox.camera.GetCameraBounds().Contains(this.initialPosition.ToPoint()); ;

            if (counterPause > 0)
            {
                counterPause--;
            }
            else
            {
                if (extending)
                {
                    // An idle monkey means a pause just ended, so this is the first update of a
                    // leg.
                    if (monkey.Is("idle"))
                    {
                        monkey.SetAnimation("forward", false);
                        channel = SoundManager.PlaySceneSoundFX("Elevador", false);
                        if (!ret)
                        {
                            channel.setVolume(0);
                        }
                    }
                    extension++;
                    // Overshoot is clamped back, e.g. with maxHeight 100 the extension reaches 101
                    // and is reset to 100.
                    if (extension > maxHeight)
                    {
                        extending = false;
                        extension = maxHeight;
                        counterPause = 60;
                        monkey.SetAnimation("idle", false);

                    }
                }
                else
                {
                    if (monkey.Is("idle"))
                    {
                        monkey.SetAnimation("forward", false);
                        channel = SoundManager.PlaySceneSoundFX("Elevador", false);
                        if (!ret)
                        {
                            channel.setVolume(0);
                        }
                    }
                    extension--;
                    if (extension < minHeight)
                    {
                        extending = true;
                        extension = minHeight;
                        counterPause = 60;
                        monkey.SetAnimation("idle", false);
                    }
                }

                foreach(var o in collidingObjects)
                {
                    // Riders are pushed 2 pixels down per update while the platform descends and 1
                    // up while it rises, only on moving updates.
                    o.Position.Y += extending ? 2 : -1;
                }
            }

            // Position follows extension on every update, including during pauses.
            Position = new Vector2(initialPosition.X, (initialPosition.Y) + extension);
            monkey.Update();

            if (channel.hasHandle())
            {
                bool f = false;
                channel.isPlaying(out f);
                if (f)
                {
                    float v;
                    channel.getVolume(out v);
                    if (ret)
                    {
                        // Eases toward 0.68 by 5% of the gap per update, while the -0.1 target in
                        // the other branch lets the volume cross 0.
                        channel.setVolume(MathHelper.Lerp(v, 0.4f * 1.7f, 0.05f));
                    }
                    else
                    {
                        channel.setVolume(MathHelper.Lerp(v, -0.1f, 0.05f));
                    }
                }
            }

            base.Update(gameTime);
        }

        public override void CalculateCollisionBounds()
        {
            int extension = (int)this.extension;
            // A 16-pixel-tall strip at the bottom edge of the platform sprite, since the sprite is
            // drawn at the anchor's Y plus extension.
            collisionBounds = new Rectangle(initialPosition.intX() - platform.Width / 2, this.initialPosition.intY() + extension+platform.Height-16, platform.Width-8, 16);
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            int extension = (int)this.extension;

            // Takes the bottom extension rows of the vine texture, e.g. an extension of 40 draws
            // the last 40 rows, so the vine appears to unroll downward.
            Rectangle vineRectangle = new Rectangle(0, vine.Height - extension, vine.Width, extension);

            monkey.Draw(spriteBatch, new Vector2(initialPosition.X - 19, initialPosition.Y - 24));

            spriteBatch.Draw(vine, this.initialPosition, vineRectangle, Color.White, 0, new Vector2(8, 0), 1, SpriteEffects.None, 0);
            // The platform is centred on the anchor, then shifted 2 pixels further left.
            spriteBatch.Draw(platform, new Vector2(initialPosition.X-platform.Width/2-2, initialPosition.Y+extension), Color.White);

            if (HeroGame.DrawDebug)
            {
                spriteBatch.DrawRectangle(collisionBounds, Color.Red);
            }
        }
    }
}
