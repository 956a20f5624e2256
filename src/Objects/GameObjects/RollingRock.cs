/*
 * Runs a huge boulder that, once triggered, locks the hero and takes over the camera. After a
 * delay it rolls left until it hits a wall, then rolls right until it hits another wall, where it
 * becomes solid and stops updating its motion. Rotation follows horizontal travel, so the sprite
 * appears to roll. While moving faster than 0.25 horizontally, it deals 2000 damage to heroes and
 * enemies it touches. Tile hits fire a heavy camera shake and a crash sound once per grounded
 * stretch, because bigTremida is set on impact and cleared whenever the rock leaves the ground.
 */
using System;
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
    class RollingRock : DynamicObject
    {
        bool triggered;

        bool startingUp;
        /// <summary>
        /// Startup frames. While the decremented value is above 60, the rock accelerates left, for
        /// 119 frames ending near -1.98 velocity. The last 60 frames coast.
        /// </summary>
        int startupCounter = 180;

        bool wentRight;

        bool bigTremida;

        /// <summary>
        /// Delay of 120 frames after Trigger before any motion logic runs.
        /// </summary>
        int superStartCounter = 120;

        Vector2 initialPosition;

        FMOD.Channel quakeChannel;

        

        public RollingRock(Vector2 pos) : base(Loader.LoadTexture("Objects/CaveRocks/huge_rock"))
        {
            initialPosition = pos;

            // Origin is centered, so Position is the sprite's center, while initialPosition keeps
            // the top-left passed in.
            Position = pos + new Vector2(Width / 2f , Height/ 2f);
            setOrigin(0.5f, 0.5f);

            spriteLayer = 2;
            isSolid = true;
            ApplyGravity = false;

            SoundManager.CreateSound("Pedregulho", "Content/Sound/Level 3/Pedregulho.ogg", FMOD.MODE._2D | FMOD.MODE.LOOP_OFF);
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);

            // Rotation grows by 360 for every 402.11 pixels moved right and shrinks the same way
            // moving left.
            Rotation = (360f * ((Position.X - initialPosition.X) / (402.11f)));

            // Untriggered rocks, and rocks that became solid again at the right wall, skip the
            // rest.
            if (!triggered || this.isSolid) return;

            if (superStartCounter-- > 0)
            {
                return;
            }

            Rotation = (360f * ((Position.X - initialPosition.X) / (402.11f)));

            if (startingUp)
            {
                startupCounter--;
                if (startupCounter > 60)
                {
                    Velocity.X -= 0.016666668f;
                    return;
                }

                if (startupCounter == 0)
                {
                    startingUp = false;
                }
            }
            else
            {
                // Leftward phase. Light shake while grounded, and leaving the ground re-arms the
                // landing crash.
                if (!wentRight)
                {
                    if (OnGround)
                        Sandbox.Self.cameraManager.ShakeCamera(15, 2f, false, false);
                    else
                        bigTremida = false;


                    // Probes 4 pixels left of the box at mid-height. A solid hit ends the leftward
                    // roll, frees the hero and sets the camera to FORWARD.
                    if (Sandbox.Self.PointCastSolid(new Point(collisionBounds.Left - 4, collisionBounds.Center.Y)))
                    {
                        wentRight = true;
                        this.Velocity.X = 0f;
                        Sandbox.Self.hero.UnlockHero();
                        Sandbox.Self.cameraManager.overrideHorizontalState = CameraManager.HorizontalState.FORWARD;

                        return;
                    }
                }
                else
                {
                    if (OnGround)
                        Sandbox.Self.cameraManager.ShakeCamera(15, 1.5f, false, false);
                    else
                        bigTremida = false;

                    // Gains 1/90 per frame until reaching 1.75. From rest, this takes about 158
                    // frames.
                    if (Velocity.X < 1.75f)
                        Velocity.X += 0.0111111111f;

                    Sandbox.Self.cameraManager.ShakeCamera(15, 1.5f, false, false);

                    // At the right wall, isSolid makes the early return in Update skip all later
                    // frames, and the camera goes back to following the hero.
                    if (Sandbox.Self.PointCastSolid(new Point(collisionBounds.Right + 4, collisionBounds.Center.Y)))
                    {
                        this.Velocity.X = 0f;
                        isSolid = true;
                        Sandbox.Self.cameraManager.linkedObject = Sandbox.Self.hero;
                        Sandbox.Self.cameraManager.overrideHorizontalState = null;
                        Sandbox.Self.cameraManager.ShakeCamera(40, 3f, false, false);
                    }
                }
            }
        }

        public override void OnCollide(Object2D otherObject)
        {
            base.OnCollide(otherObject);

            // The speed threshold keeps a resting or nearly stopped rock from killing on contact.
            if (otherObject is Hero && Math.Abs(Velocity.X) > 0.25f)
            {
                (otherObject as Hero).Hurt(2000, collisionBounds, false, true);
            }

            if (otherObject is Enemy && Math.Abs(Velocity.X) > 0.25f)
            {
                (otherObject as Enemy).Hurt(2000, 0);
            }
        }

        public override void OnCollide(Tile tile)
        {
            if (!bigTremida)
            {
                bigTremida = true;
                Sandbox.Self.cameraManager.ShakeCamera(40, 3f, false, false);
                // The crash sound restarts only when ChannellStopped reports the previous channel
                // done, so crashes do not overlap.
                if (SoundManager.ChannellStopped(quakeChannel))
                {
                    quakeChannel = SoundManager.PlaySceneSoundFX("Pedregulho");
                }
                
            }

            base.OnCollide(tile);
        }

        public override void CalculateCollisionBounds()
        {
            // A 96x110 box centered on Position, reaching 48 pixels to each side and 55 up and
            // down.
            collisionBounds = new Rectangle(Position.intX() - 48, Position.intY() - 55, 96, 110);
        }

        public override void Trigger()
        {
            // Clearing isSolid is what lets Update past its early return. It is set back to true
            // only at the right wall.
            this.isSolid = false;

            triggered = true;
            startingUp = true;
            
            ApplyGravity = true;

            Sandbox.Self.hero.LockHero();

            Sandbox.Self.cameraManager.linkedObject = this;
            Sandbox.Self.cameraManager.overrideHorizontalState = CameraManager.HorizontalState.CENTERED;

            Sandbox.Self.cameraManager.ShakeCamera(120, 1f, false, false);

            
        }
    }
}
