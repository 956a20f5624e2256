/*
 * Implements a snake enemy that either flies along a named Pathway or starts on the ground. A
 * ground starter falls under gravity and collides with solids. Once it is fully inside the camera
 * view, it spawns a RedBeam, sets an optional switch and waits. When the beam touches it, the
 * snake holds still in "wait", then switches to "fly". Flying steers toward the current waypoint
 * with a sine-varying speed and moves to the next waypoint on arrival. Hits stop it in a hurt
 * pose, and it dies when HP reaches zero.
 */
using MelneTia.Core;
using MelneTia.Objects.GameObjects;
using FMOD;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;
using System.Collections.Generic;
using System.Linq;
using MelneTia.Scenes;
using static MelneTia.Scenes.Sandbox;
using MelneTia.Engine.Core.Objects;

namespace MelneTia.Objects.Enemies
{
    class FlyingSnake : Enemy, IRedBeamable
    {
        /// <summary>
        /// Working copy of the waypoints; _path[0] is always the current target.
        /// </summary>
        List<Vector2> _path;
        string _pathName;
        bool _beamAdded = false;
        /// <summary>
        /// Phase of the speed oscillation, advanced 0.1 per fly update.
        /// </summary>
        float _sinCount = 0;
        int _firstWaypoint;
        bool _groundStart;
        Switch _onTransformSwitch;
        bool _tornadoEnemy;

        public FlyingSnake(string path, bool groundStart, Vector2 position, string onTransformSwitch, int firstWaypoint = 0, bool tornadoEnemy = false) : 
            base(null, new Animation(Loader.LoadTexture("Enemies/aeroSnake", Loader.ContentGroup.LEVEL)))
        {
            _groundStart = groundStart;
            _pathName = path;

            
            // Spawn position is offset by (16, 16); ground starters keep it, flying starters are
            // moved by Initialize.
            Position = position + new Vector2(16, 16);

            animation.AddAnimationC("fly", 64, 60, 24, 5, Animation.LoopType.InfiniteLoop, 0, 0, 0, 0);
            // The callback passed with "wait" switches to flying, ending the transform pause begun
            // by RedBeamTouch.
            animation.AddAnimationC("wait", 64, 64, 1, 45, Animation.LoopType.FixedLastFrame, 0, 120, 0, 0, () => {
                ChangeState("fly", true);
            });
            animation.AddAnimationC("hurt", 64, 60, 1, 24, Animation.LoopType.FixedLastFrame, 0, 60, 0, 0);
            animation.AddAnimationC("ground", 64, 64, 6, 6, Animation.LoopType.InfiniteLoop, 0, 120, 0, 0);

            AddState("fly", UpdateFly);
            AddState("hurt", UpdateHurt);
            AddState("ground", UpdateGround);
            AddState("wait", () => { });

           
            // Only ground starters fall and collide with solids; flying starts without either.
            ApplyGravity = groundStart;
            collidesWithSolid = groundStart;

            _tornadoEnemy = tornadoEnemy;

            if (groundStart)
            {
                ChangeState("ground", true);
            }
            else
            {
                ChangeState("fly", true);
            }
            
            _firstWaypoint = firstWaypoint;
            HP = 2;

            SoundManager.CreateSound("Cobra Dano", "Content/Sound/Level 1/Cobra Dano.ogg", MODE.LOOP_OFF | MODE._2D);

            SoundManager.CreateSound("Transform snake", "Content/Sound/Level 5/Transform snake.ogg", MODE.LOOP_OFF | MODE._2D);

            ignoreCollisionWith.Add(typeof(FlyingSnake));

            if(!string.IsNullOrEmpty(onTransformSwitch))
            {
                // The switch is looked up once here and set true when the beam is spawned.
                _onTransformSwitch = SwitchManager.local.GetSwitch(onTransformSwitch);
            }
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);
        }

        void UpdateFly()
        {
            _sinCount += 0.1f;

            collidesWithSolid = false;

            // Direction is normalized only when nonzero, since a zero vector cannot be normalized.
            var direction = this._path[0] - this.Position;
            if (direction != Vector2.Zero)
            {
                direction.Normalize();
            }

            // Speed swings between 0.65 and 1.35 (1 ± 0.35 · sin).
            Velocity = (direction) * (1 + (float)(Math.Sin(_sinCount) * 0.35f));

            // Facing is left unchanged while tinted, and a ±0.1 dead zone stops near-vertical
            // motion from flickering the sprite.
            if(tintTimer <= 0)
            {
                if(Velocity.X > 0.1f)
                {
                    animation.flip = SpriteEffects.FlipHorizontally;
                }
                if (Velocity.X < -0.1f)
                {
                    animation.flip = SpriteEffects.None;
                }
            }

            // Coming within 2 units counts as reaching the target; the rotation then changes which
            // waypoint sits at index 0.
            if (Vector2.Distance(Position, _path[0]) < 2f)
            {
                _path.Rotate(1, false);
            }
        }

        void UpdateHurt()
        {
            Velocity = Vector2.Zero;
            if(animation.currentAnimation.isFinished)
            {
                if(HP > 0)
                {
                    ChangeState("fly", true);
                }
                else
                {
                    kill = true;
                    // Tornado-event snakes report their death to the massacre achievement.
                    if(_tornadoEnemy)
                    {
                        MassacreEventAchievement.KilledEventEnemy();
                    }
                    Self.AddObject(new DeathAnimation(Position));
                }
            }
        }

        void UpdateGround()
        {
            // Contains needs the whole collision box on screen, and _beamAdded limits this to one
            // beam and one switch change.
            if (Self.camera.GetCameraBounds().Contains(collisionBounds) && !_beamAdded)
            {
                Self.AddObject(new RedBeam(this, 0.6f));
                _beamAdded = true;
                if (_onTransformSwitch != null)
                {
                    _onTransformSwitch.value = true;
                }
            }
        }

        public override void PostUpdate()
        {

            base.PostUpdate();
        }

        public override void Initialize()
        {
            // ToList copies the waypoints, so rotating _path leaves the Pathway's own list
            // untouched. UpdateFly indexes _path, so this must run before the first fly update.
            _path = Self.GetObjectByName<Pathway>(_pathName).PointList.ToList();
            if (!_groundStart)
            {
                Position = _path[_firstWaypoint];
            }
            // Brings the chosen first waypoint to the front as the first target.
            _path.Rotate(_firstWaypoint, false);
        }

        /// <summary>
        /// Called on beam contact: freezes the snake in "wait", tinted for 60 updates, with gravity
        /// and solid collision off.
        /// </summary>
        public void RedBeamTouch()
        {
            ChangeState("wait", true);
            tintTimer = 60;
            ApplyGravity = false;
            collidesWithSolid = false;
            Velocity = Vector2.Zero;
            SoundManager.PlaySceneSoundFX("Transform snake");
        }

        public override bool Hurt(int damage, int invulTime = 0)
        {
            if(this.invulTime > 0)
            {
                return false;
            }
            SoundManager.PlaySceneSoundFX("Cobra Dano").setVolume(0.6f);
            // Invulnerability comes straight from the caller; with the default 0 the snake can be
            // hit again next update.
            this.invulTime = invulTime;
            tintTimer = 15;
            HP -= damage;
            // Every accepted hit enters "hurt", and UpdateHurt decides between flying again and
            // dying.
            ChangeState("hurt", true);
            return true;
        }

        public override void CalculateCollisionBounds()
        {
            if (currentState.name == "ground")
            {
                // Ground form: 64x64 box centred on Position. Flying: 40x26 box reaching 10 above
                // and 16 below.
                collisionBounds = new Rectangle(Position.intX() - 32, Position.intY() - 32, 64, 64);
            }
            else
            {
                collisionBounds = new Rectangle(Position.intX() - 20, Position.intY() - 10, 40, 26);
            }
        }

        public override void OnCollide(Object2D otherObject)
        {
            if(otherObject is Hero)
            {
                (otherObject as Hero).Hurt(2, this.collisionBounds, true);
            }
            base.OnCollide(otherObject);
        }
    }
}
