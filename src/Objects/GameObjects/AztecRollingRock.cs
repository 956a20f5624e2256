/*
 * A boulder that stays solid and still until Trigger locks the hero and points the camera at a
 * lead dummy. Update then runs three phases. First a startup phase speeds it rightward. Next it
 * rolls right until a solid point lies 4 px past its right edge. Finally it rolls left until a
 * solid point lies 4 px past its left edge. There it turns solid again, hands the camera back to
 * the hero and stops the rumble. While it moves faster than 0.25 px per frame, touching the hero
 * or an enemy deals 2000 damage.
 */
using System;
using MelneTia.Core;
using static MelneTia.Core.KeyAction;
using MelneTia.Engine;
using MelneTia.Engine.Core;
using MelneTia.Engine.Core.Objects;
using MelneTia.Engine.Tilemap;
using MelneTia.Objects.Enemies;
using MelneTia.Objects.GameObjects;
using MelneTia.Scenes;
using FMOD;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace MelneTia.Objects.GameObjects
{
    class AztecRollingRock : DynamicObject
    {
        const int STARTUP_MAX = 180;

        int _startupCounter = STARTUP_MAX;

        bool _triggered;
        bool _startingUp;
        bool _wentRight;
        Vector2 _initialPosition;
        
        /// <summary>
        /// True after a landing shake has played and cleared whenever the rock is airborne, so each
        /// new landing gives one strong shake and rumble.
        /// </summary>
        bool _bigTremida;
        Channel quakeChannel;

        Object2D _cameraDummy;

        public int FramesAfterTurn;

        bool _changedLayer;
        
        public AztecRollingRock(Vector2 pos) :base(Loader.LoadTexture("Objects/pedra-maia",Loader.ContentGroup.LEVEL))
        {
            _initialPosition = pos;
            Position = pos + new Vector2(Width / 2f, Height / 2f);
            setOrigin(0.5f, 0.5f);
            spriteLayer = 3;
            isSolid = true;
            ApplyGravity = false;

            SoundManager.CreateSound("Pedregulho", "Content/Sound/Level 3/Pedregulho.ogg", MODE.LOOP_OFF | MODE._2D);

            _cameraDummy = new Object2D(null);
            _cameraDummy.Position = Position;
            // A texture-less scene object that the camera follows during the roll; Update keeps it
            // ahead of the rock.
            Sandbox.Self.AddObject(_cameraDummy);
        }
        
        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);
            // One full turn per 402.11 px of travel from the start, so 201 px to the right gives
            // about 180 degrees; moving back left unwinds it.
            Rotation = (360 * ((Position.X - _initialPosition.X) / 402.11f));

            // Only rotation changes before Trigger, and again after the rock has come to rest and
            // turned solid.
            if (!_triggered || isSolid) return;
            Rotation = (360 * ((Position.X - _initialPosition.X) / 402.11f));
            if (_startingUp)
            {
                _startupCounter--;
                // The counter starts at 180. For values 179 down to 61 (119 frames) speed grows by
                // 1/60 px per frame, reaching about 1.98. The rock then coasts for the last 60
                // frames before the rightward phase begins.
                if (_startupCounter > 60)
                {
                    Velocity.X += 0.016666668f;
                }
                else if (_startupCounter == 0)
                {
                    _startingUp = false;
                }
            }
            else if (!_wentRight)
            {
                if (OnGround) Sandbox.Self.cameraManager.ShakeCamera(15, 2f, false, false);
                else
                {
                    _bigTremida = false;
                }
                
                if (Sandbox.Self.PointCastSolid(new Point(collisionBounds.Right + 4, collisionBounds.Center.Y), false))
                {
                    _wentRight = true;
                    // Speed is zeroed here, so the leftward phase starts from rest.
                    Velocity.X = 0f;
                }
            }
            else
            {
              
                FramesAfterTurn++; 
                if (OnGround) Sandbox.Self.cameraManager.ShakeCamera(15, 1.5f, false, false);
                else
                {
                    _bigTremida = false;
                }
                // Speeds up leftward by 1/90 px per frame until it reaches -2, which takes about
                // 180 frames from rest.
                if (Velocity.X > -2)
                    Velocity.X -= 0.011111111f;
                Sandbox.Self.cameraManager.ShakeCamera(15, 1.5f, false, false);
                if (Sandbox.Self.PointCastSolid(new Point(collisionBounds.Left -4, collisionBounds.Center.Y), false))
                {
                    Velocity.X = 0f;
                    isSolid = true;

                    Sandbox.Self.cameraManager.linkedObject = Sandbox.Self.hero;
                    Sandbox.Self.cameraManager.overrideHorizontalState = null;
                    Sandbox.Self.cameraManager.ShakeCamera(40, 3, false, false);
                    quakeChannel.stop();
                }

                // Runs once, when the rock is left of X 2835 and below Y 3770.
                if (!_changedLayer && Position.X < 2835f && Position.Y > 3770f)
                {
                    _changedLayer = true;
                    Sandbox.Self.MoveObjectToLayer(this,3);
                }
            }

            // Keeps the camera dummy ahead of the rock by 100 times its horizontal speed, for
            // example 200 px at speed 2.
            _cameraDummy.Position = Position + new Vector2(Velocity.X*100f,0f);
        }

        public override void OnCollide(Object2D otherObject)
        {
            base.OnCollide(otherObject);
            
            if (otherObject is Hero && Math.Abs(Velocity.X) > 0.25f)
            {
                var hero = (Hero) otherObject;
                if (hero.currentState.name == "walkingIn") return;
                hero.Hurt(2000, collisionBounds, false, true, 1f, "", false, false);
            }
            if (otherObject is Enemy && Math.Abs(Velocity.X) > 0.25f)
            {
                (otherObject as Enemy).Hurt(2000, 0);
            }
        }

        public override void OnCollide(Tile tile)
        {
            if (!_bigTremida)
            {
                _bigTremida = true;
                Sandbox.Self.cameraManager.ShakeCamera(40, 3, false, false);
                // A new rumble starts only after the previous one has stopped, so repeated
                // landings don't stack sounds.
                if(SoundManager.ChannellStopped(quakeChannel))
                quakeChannel = SoundManager.PlaySceneSoundFX("Pedregulho", false);
            }
            base.OnCollide(tile);
        }

        public override void CalculateCollisionBounds()
        {
           // A 96x110 box around the center, then grown 9 px on each side to 114x128.
           collisionBounds = new Rectangle(Position.intX() - 48, Position.intY() - 55, 96, 110);
            collisionBounds.Inflate(9, 9);
        }

        public override void Trigger()
        {
            isSolid = false;
            _triggered = true;
            _startingUp = true;
            ApplyGravity = true;
            Sandbox.Self.hero.LockHero();
            Sandbox.Self.cameraManager.linkedObject = _cameraDummy;
            Sandbox.Self.cameraManager.ShakeCamera(120, 1, false, false);
        }
        
    }

}
