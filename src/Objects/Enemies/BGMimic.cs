/*
 * Provides a mimic that takes no damage and sits in superIdle until it is on screen. It then
 * spawns one RedBeam aimed at itself and raises the optional transform switch. A beam touch sets
 * transforming, after which superIdle counts updates, shakes the mimic sideways for a while and
 * then changes to attack. In attack it stays still with zero velocity. Frame size comes from
 * splitting the sprite sheet into 17 columns and 3 rows.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MelneTia.Objects.GameObjects;
using MelneTia.Core;
using MelneTia.Scenes;
namespace MelneTia.Objects.Enemies
{
    class BGMimic : Enemy, IRedBeamable
    {
        public BGMimic(String path, bool groundStart, Vector2 position, String onTransformSwitch, int firstWaypoint = 0)
            : base(null, new Animation(Loader.LoadTexture("Enemies/mimic", Loader.ContentGroup.LEVEL)))
        {
            this.groundStart = groundStart;
            pathName = path;
            Position = position + new Vector2(16, 16);

            // Texture width and height are ints, so the division truncates before conversion to
            // float: a 1000-pixel-wide sheet gives 58, not 58.8.
            float cellWidth = animation.spriteSheet.Width / 17;
            float cellHeight = animation.spriteSheet.Height / 3;

            animation.AddAnimationC("superIdle", (int)cellWidth, (int)cellHeight,
                1, 10, Animation.LoopType.FixedLastFrame, 0, (int)cellHeight, 0, -16);

            animation.AddAnimationC("attack", (int)cellWidth, (int)cellHeight,
               16, 4, Animation.LoopType.InfiniteLoop, 0, (int)cellHeight, 0, -16);


            AddState("superIdle", UpdateSuperIdle);
            AddState("attack", UpdateFly);



            ChangeState("superIdle", true);
            ApplyGravity = false;
            collidesWithSolid = false;

            this.firstWaypoint = firstWaypoint;

            spriteLayer = 1;

            crossbowLock = false;

            HP = 25000;
            if (!String.IsNullOrEmpty(onTransformSwitch))
            {
                this.onTransformSwitch = SwitchManager.local.GetSwitch(onTransformSwitch);
            }
        }

        /// <summary>
        /// Counts updates since the beam touch and drives both the shake and the switch to attack.
        /// </summary>
        int counterBeginTransform = 0;
        bool transforming = false;
        bool boolShaking = false;

        List<Vector2> path;

        String pathName;
        bool beamAdded = false;
        float sinCount = 0;
        int firstWaypoint;
        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);
        }

        void UpdateFly()
        {

            sinCount += 0.1f;
            collidesWithSolid = false;
            Velocity = Vector2.Zero;


        }

        Switch onTransformSwitch;

        bool groundStart = false;
        void UpdateSuperIdle()
        {
            // Spawns the beam only once, guarded by beamAdded, the first time Position falls
            // inside the camera bounds.
            if (Sandbox.Self.camera.GetCameraBounds().Contains(Position.ToPoint()) && !beamAdded)
            {
                Sandbox.Self.AddObject(new GameObjects.RedBeam(this, 0.6f) { spriteLayer = 1 });
                beamAdded = true;
                if (onTransformSwitch != null) onTransformSwitch.value = true;
            }

            if (transforming)
            {
                // The left test uses the value before the increment, so shaking covers counts 22
                // to 49. It moves only on counts divisible by 3 (24, 27, up to 48), giving nine
                // moves that alternate -1 and +1 and leave X one unit left of where it began.
                if (counterBeginTransform++ > 20 && counterBeginTransform < 50)
                {
                    if (counterBeginTransform % 3 == 0)
                    {

                        Position.X += boolShaking ? 1 : -1;
                        boolShaking = !boolShaking;
                    }
                }
                else if (counterBeginTransform > 65)
                {

                    // Counts 50 to 65 do nothing; at count 66 the state changes to attack.
                    ChangeState("attack", true);
                }
            }
        }

        public override void PostUpdate()
        {
            base.PostUpdate();
        }
        public override void Initialize()
        {

        }


        /// <summary>
        /// Only sets transforming; the count itself runs in UpdateSuperIdle, and repeated touches
        /// do not restart it.
        /// </summary>
        public void RedBeamTouch()
        {

            transforming = true;
            tintTimer = 60;
            ApplyGravity = false;
            collidesWithSolid = false;
            Velocity = Vector2.Zero;
        }

        /// <summary>
        /// Damage is refused: the method returns false and HP is left alone.
        /// </summary>
        public override bool Hurt(int damage, int invulTime = 0)
        {
            return false;
        }

        public override void CalculateCollisionBounds()
        {
            // A 64-by-64 box centred on Position, so (100, 200) gives (68, 168, 64, 64).
            collisionBounds = new Rectangle(ExtensionMethods.intX(Position) - 32, ExtensionMethods.intY(Position) - 32, 64, 64);
        }

        public override void OnCollide(Object2D otherObject)
        {

            base.OnCollide(otherObject);
        }
    }
}
