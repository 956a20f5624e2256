/*
 * Runs a repeating ice blast over a fixed area. A frame counter starts at the given offset and
 * stays quiet up to interval. On reaching it, the counter plays a one-shot sound if the object is
 * on screen. It then spawns IceSmoke puffs from the area's center every fifth frame for 150 frames
 * before wrapping to zero. The type string picks both the texture suffix and the smoke direction.
 * The object draws nothing itself.
 */
using MelneTia;
using MelneTia.Scenes;
using MelneTia.Engine.Core.Particles;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace MelneTia.Objects.GameObjects
{
    class IceShower : Object2D
    {
        private int counter;
        private int interval;

        private string type;

        /// <summary>
        /// type is appended to the texture path and is matched again in SpawnSmoke, so the sprite
        /// and the smoke direction come from the same value.
        /// </summary>
        public IceShower(Rectangle area, int interval, int offset, string type) : base(Loader.LoadTexture("Objects/iceShower"+type))
        {
            this.collisionBounds = area;
            this.interval = interval;
            // Starting the counter at offset shifts this shower's cycle, so showers with the same
            // interval can blast on different frames.
            this.counter = offset;
            this.spriteLayer = 4;
            this.isSolid = true;
            collidesWithSolid = false;
            this.type = type;

            ignoresCollision = true;


            SoundManager.CreateSound("Sopro de gelo", "Content/Sound/Level 6/Sopro de gelo.ogg", FMOD.MODE.LOOP_OFF | FMOD.MODE._2D);


        }

        /// <summary>
        /// Left empty so collisionBounds keeps the area given to the constructor instead of being
        /// recomputed from the sprite.
        /// </summary>
        public override void CalculateCollisionBounds()
        {
        }

        public override void Update(GameTime gameTime)
        {
            counter++;

            // The equality test fires on only one frame per cycle, so the sound starts once per
            // blast.
            if(counter == interval && onScreen)
            {
                SoundManager.PlaySceneSoundFX("Sopro de gelo").setVolume(0.5f);
            }

            if(counter > interval && counter % 5 == 0)
            {
                SpawnSmoke();
            }

            // With interval 100, smoke spawns at counts 105, 110 … 250 (30 puffs), and count 251
            // wraps back to 0.
            if(counter> interval + 150)
            {
                counter = 0;
            }

            base.Update(gameTime);
        }

        private void SpawnSmoke() {
            Rectangle res = Sandbox.Self.camera.GetCameraBounds();
            // Smoke is skipped unless the area overlaps the camera view grown by 200 pixels on
            // each side.
            res.Inflate(200, 200);
            if(!collisionBounds.Intersects(res))
            {
                return;
            }
            switch (type)
            {
                case "left":
                    Sandbox.Self.AddObject(new IceSmoke(new Vector2(RNG.NextFloat(-3.5f, -2.5f), RNG.NextFloat(-0.75f, 0.75f)), collisionBounds.Center.ToVector2(), true));
                    break;
                case "right":
                    Sandbox.Self.AddObject(new IceSmoke(new Vector2(RNG.NextFloat(2.5f, 3.5f), RNG.NextFloat(-0.75f, 0.75f)), collisionBounds.Center.ToVector2(), true));
                    break;
                case "down":
                // Any type other than "left" or "right" blows downward.
                default:
                    Sandbox.Self.AddObject(new IceSmoke(new Vector2(RNG.NextFloat(-0.75f, 0.75f), RNG.NextFloat(2.5f, 3.5f)), collisionBounds.Center.ToVector2(),false));
                    break;
            }
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
        }
    }
}
