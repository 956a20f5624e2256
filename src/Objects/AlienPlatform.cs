/*
 * A semisolid alien platform that moves back and forth along a polyline of waypoints, carrying
 * whatever stands on it. It starts either idle or moving, and a Hero touching an idle one wakes
 * it. At each end of the path it replays its "triggering" animation and sound before heading back,
 * and it only moves once that non-idle animation has finished. Reset is called from the
 * constructor and from outside; it places the platform on its spawn point or on a waypoint and
 * sets its direction and stopped state. An optional energy ball is created with the platform and
 * kept at its center.
 */
using MelneTia.Core;
using MelneTia.Engine.Core;
using MelneTia.Objects.GameObjects;
using MelneTia.Scenes;
using MelneTia.src.Engine;
using DumaCommon.Engine.Tilemap;
using FMOD;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

namespace MelneTia.Objects
{
    class AlienPlatform : AnimatedObject
    {
        //--Fields--
        float _velocity;
        bool _going;
        bool _stopped;
        bool _initialStoppedState;
        int _nudgeCounter;
        /// <summary>
        /// Waypoints in world space, built from the template polyline offset by the spawn position;
        /// _goCounter indexes the one the platform is heading for.
        /// </summary>
        List<Vector2> _targetPositions;
        int _goCounter;
        bool _hasEnergy;
        EnergyBall _energyBall;
        Channel _sound;
        Vector2 _initialPosition;
        ObjectTemplate _template;
        int _respawnTintCounter;

        //--Constructors--
        public AlienPlatform(ObjectTemplate template, bool stopped, float velocity, Vector2 position, bool hasEnergy) : base(Loader.LoadTexture("Objects/space_plat", Loader.ContentGroup.LEVEL))
        {
            _velocity = velocity ;
            _initialPosition = Position = position;
            _template = template;
            _stopped = _initialStoppedState = stopped;
            isSolid = false;
            isSemiSolid = true;
            collidesWithSolid = false;

            var positions = _template.Polyline;
            positions.Offset(_initialPosition);
            _targetPositions = positions;
            _targetPositions.Rotate(1);

            animation.AddAnimationC("idle", 62, 32, 1, 6, Animation.LoopType.InfiniteLoop);
            animation.AddAnimationC("triggering", 62, 32, 5, 24, Animation.LoopType.FixedLastFrame);

            _hasEnergy = hasEnergy;
            if (hasEnergy)
            {
                // The energy ball gets its own 80 by 32 rectangle polyline, centered on its
                // origin.
                var energyTemplate = new ObjectTemplate()
                {
                    Polyline = new List<Vector2>()
                {
                    new Vector2 (-40,  -16),
                    new Vector2 ( 40,  -16),
                    new Vector2 ( 40,   16),
                    new Vector2 (-40,   16),
                }
                };
    
                EnergyBall energyBall = new EnergyBall(energyTemplate, position, 2.5f);
                _energyBall = energyBall;
                Scenes.Sandbox.Self.AddObject(energyBall);
            }
            SoundManager.CreateSound("Elevador alien ligando", "Content/Sound/Level 8/Ato 2/Elevador alien ligando.ogg", MODE.LOOP_OFF | MODE._2D);
            SoundManager.CreateSound("Elevador alien movendo", "Content/Sound/Level 8/Ato 2/Elevador alien movendo.ogg", MODE.LOOP_NORMAL | MODE._2D);
            // The movement loop starts playing here, and Update pauses or resumes it each frame.
            _sound = SoundManager.PlaySceneSoundFX("Elevador alien movendo", true);
            Reset(0);
        }

        public void Reset(int positionIndex, bool? stoppedOverride = null)
        {
            // Index 0 puts the platform back at its spawn point, heading for waypoint 0.
            if (positionIndex == 0)
            {
                Position = _initialPosition;
                _goCounter = 0;
            }
            else
            {
                // Other indices are wrapped with Loop against Count - 1. The platform is placed on
                // waypoint pos and aims at the next one, pos + 1.
                int pos = (positionIndex - 1).Loop(_targetPositions.Count - 1);
                _goCounter = pos + 1;
                Position = _targetPositions[pos];
            }
            // Without an override, the stopped state given to the constructor comes back.
            if (stoppedOverride != null)
            {
                _stopped = (bool)stoppedOverride;
            }
            else
            {
                _stopped = _initialStoppedState;
            }

            _nudgeCounter = 0;
            // A stopped platform is left with _going false, so when woken it first takes the
            // backward branch. From index 0 it moves to waypoint 0, the counter drops to -1, and
            // it turns round with _goCounter at 1.
            _going = !_stopped;
            if (_stopped)
            {
                animation.SetAnimation("idle", false);
            } else
            {
                animation.SetAnimation("triggering", false);
            }

            // This gives twelve frames of white tint in Draw to mark the reset.
            _respawnTintCounter = 12;
        }

        //--Methods
        public override void Update(GameTime gameTime)
        {
            if (_nudgeCounter > 0)
            {
                _nudgeCounter--;
                // With _nudgeCounter starting at 8, the integer division assigns offsets of 3, 3,
                // 2, 2, 1, 1, 0, 0 over the next eight frames.
                drawOffset = new Vector2(0, _nudgeCounter / 2);
            }                  

            if (_respawnTintCounter > 0)
            {
                _respawnTintCounter--;
            }

            if (_stopped)
            {
                animation.SetAnimation("idle", false);
            }

            // The moving loop is heard only while the platform is on screen and not stopped.
            bool plat_stopped = !onScreen || _stopped;
            _sound.setPaused(plat_stopped);

            // Waiting for a finished non-idle animation holds the platform still while
            // "triggering" plays, both at the start and at each end of the path.
            if (animation.currentAnimation.name != "idle" && animation.currentAnimation.isFinished)
            {
                //she going...
                if (_going)
                {
                    Position = Position.StepTowards(_targetPositions[_goCounter], _velocity);
                    if (Position == _targetPositions[_goCounter])
                    {
                        _goCounter++;
                        if (_goCounter >= _targetPositions.Count)
                        {
                            // Stepping back by two aims at the second-to-last waypoint. With three
                            // waypoints, reaching index 2 makes the counter 3 and then 1.
                            _goCounter -= 2;
                            _going = false;
                            animation.SetAnimation("triggering", true);
                            if (onScreen)
                            {
                                SoundManager.PlaySceneSoundFX("Elevador alien ligando", false);
                            }
                        }
                    }
                }
                else //she comin back...
                {
                    Position = Position.StepTowards(_targetPositions[_goCounter], _velocity);
                    if (Position == _targetPositions[_goCounter])
                    {
                        _goCounter--;
                        if (_goCounter < 0)
                        {
                            // Past waypoint 0, the platform heads forward again toward waypoint 1,
                            // so the path is walked end to end in both directions.
                            _goCounter = 1;
                            _going = true;
                            animation.SetAnimation("triggering", true);
                            if (onScreen)
                            {
                                SoundManager.PlaySceneSoundFX("Elevador alien ligando", false);
                            }
                        }
                    }
                }
            }

            // Each dynamic object whose downward point cast lands on this platform is moved by the
            // platform's displacement this frame, so riders travel with it.
            foreach (Object2D obj in Scenes.Sandbox.Self.objList)
            {
                if (obj is DynamicObject && (obj as DynamicObject).PointCast(Facing.DOWN, this))
                {
                    obj.Position += Position - previousPosition;
                }
            }

            base.Update(gameTime);

            if (_hasEnergy)
            {
                // The energy ball is kept on the center of the platform's collision box.
                _energyBall.Position = this.collisionBounds.Center.ToVector2();
            }
        }

        public override void PostUpdate()
        {
            
            base.PostUpdate();
        }

        public override void OnCollide(Object2D otherObject)
        {
            if (otherObject is DynamicObject)
            {
                //Nudging the platform
                if ((otherObject as DynamicObject).Velocity.Y > 1)
                {
                    _nudgeCounter = 8;
                }
                //Waking up
                if (otherObject is Hero && _stopped)
                {
                    _stopped = false;
                    animation.SetAnimation("triggering", false);
                    if (onScreen)
                    {
                        SoundManager.PlaySceneSoundFX("Elevador alien ligando", false);
                    }
                }
            }
            base.OnCollide(otherObject);
        }

        public override void CalculateCollisionBounds()
        {
            // A 62 by 18 box, centered horizontally on Position, with its top 5 pixels above it.
            collisionBounds = new Rectangle(Position.intX() - 31, Position.intY() - 5, 62, 18);
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            drawOffset = new Vector2(0, -6);
            // While the respawn counter runs, the frame is drawn through the tint shader with a
            // white tint instead of through the base draw.
            if (_respawnTintCounter > 0)
            {
                ShaderManager.tintEffect.Parameters["tintColor"].SetValue(Color.White.ToVector4());
                animation.DrawCentered(spriteBatch, Position + drawOffset, ShaderManager.tintEffect);
            }
            else
            {
               base.Draw(spriteBatch);
            }
           
        }
    }
}
