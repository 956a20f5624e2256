/*
 * The rideable minecart, driven by a string-keyed state machine (move, moveFast, jump, brake,
 * boost, crash) whose delegates run each Update. MinecartPath calls CalculateDirection and SetY
 * while the cart overlaps it; PostUpdate drops CurrentPath on any frame where SetY did not run,
 * freeing the cart for another path. Update keeps the hidden hero glued to the cart, changes speed
 * with slope, runs the state, handles the hero's death, then places CameraTarget ahead of the
 * cart. ReleaseHero detaches the hero and usually enters crash, where the cart slows, settles at
 * ground level and fades out.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

using MelneTia.Core;
using Animation = MelneTia.Core.Animation;
using MelneTia.Engine.Core.Objects;
using MelneTia.Engine.Core;
using MelneTia.Objects.Projectiles;
using FMOD;
using MelneTia.Objects.Enemies;

namespace MelneTia.Objects.GameObjects
{
	class MinecartHero  : AnimatedDynamicObject
	{
        public enum MinecartType
        {
            Defaut,
            Stone,
            Alien
        }
        /// <summary>
        /// Skin texture of the hero, drawn on top of the cart in Draw while attached.
        /// </summary>
        Texture2D _heroTexture;
        #region STATES
        Dictionary<string, Hero.HeroState> _states = new Dictionary<string, Hero.HeroState>();
        Hero.HeroState _currentState;
        #endregion

        //Cache
        FMOD.Channel _audioLoop;
        /// <summary>
        /// Outside crash and brake, values that Between reports as within 0 to MinSpeed are raised
        /// to MinSpeed, so normal riding never drops below 3. Writes to the Speed field skip this
        /// rule. The setter reads _currentState, so a state must be set before the first
        /// assignment.
        /// </summary>
        public float speed
        {
            get
            {
                return Speed;
            }
            set
            {
                if (_currentState.name != "crash" && _currentState.name != "brake")
                {
                    if (value.Between(0, MinSpeed))
                        Speed = MinSpeed;
                    else
                        Speed = value;
                }
                else
                    Speed = value;
            }
        }

        /// <summary>
        /// Stays -1 until ReleaseHero sets it; UpdateCrash uses it as the floor for the crashed
        /// cart.
        /// </summary>
        float _groundLevel = -1;
        /// <summary>
        /// Updates left in boost, set to 45 by Boost and counted down by UpdateBoost.
        /// </summary>
        int _boostCounter;
        /// <summary>
        /// Set to 30 by HurtHero and counted down each Update; it blocks repeat damage and drives
        /// the blink in Draw.
        /// </summary>
        int _hurtCounter;
        SpriteEffects spritEffect { get { return (_facingLeft == false) ? SpriteEffects.None : SpriteEffects.FlipHorizontally; } }
        #region CONTROL VARS
        public float Speed;
        public MinecartPath CurrentPath;
        /// <summary>
        /// Strip just below the cart; a path point counts only if it lies inside this strip.
        /// </summary>
        public Rectangle JumpBounds;

        /// <summary>
        /// Invisible object the camera follows while riding and after a death, placed ahead of the
        /// cart in Update.
        /// </summary>
        public Object2D CameraTarget;

        public bool Dead;
        public bool heroAttached;
        public bool onTrack;
        public bool canJump;

        const float MinSpeed = 3f;

        //vertical offset
        float _currentverticalOffset;
        /// <summary>
        /// Target extra vertical camera offset; Update eases toward it by VerticalOffsetLerpSpeed
        /// of the remaining gap each frame.
        /// </summary>
        public float VerticalCameraOffset;
        public float VerticalOffsetLerpSpeed = 0.05f;

        //debug
        List<Vector2> _debugPathPoints = new List<Vector2>();
        int _debugPathInterval;
        bool _facingLeft;
        /// <summary>
        /// Updates since the cart last touched a track; VerifyJump allows a jump only while this is
        /// under 75.
        /// </summary>
        int _timeOffTrack;
        /// <summary>
        /// Snapshot of _timeOnTrack taken at the start of Update; PostUpdate compares against it to
        /// learn whether SetY ran this frame.
        /// </summary>
        int _lastFrameTimeOnTrack;
        int _timeOnTrack;
        #endregion


        /// <summary>
        /// The alien sheet uses 88×88 frames with a draw offset of (1, -25); the other kinds use
        /// 68×51 frames. The animation names match the state names so ChangeState can set both with
        /// one key.
        /// </summary>
        public MinecartHero(MinecartType minecartType) : base(null, new Animation(GetTexture(minecartType)))
        {
            global::Skin skin = SkinManager.GetCurrentSkin();
            _heroTexture = skin.CartTexture;

            if (minecartType == MinecartType.Alien)
            {
                animation.AddAnimationC("move", 88, 88, 2, 3, Animation.LoopType.InfiniteLoop, 88, 0, 1, -25, null);
                animation.AddAnimationC("moveFast", 88, 88, 4, 3, Animation.LoopType.InfiniteLoop, 0, 264, 1, -25, null);
                animation.AddAnimationC("jump", 88, 88, 1, 3, Animation.LoopType.InfiniteLoop, 264, 0, 1, -25, null);
                animation.AddAnimationC("brake", 88, 88, 3, 3, Animation.LoopType.InfiniteLoop, 0, 88, 1, -25, null);
                animation.AddAnimationC("boost", 88, 88, 6, 3, Animation.LoopType.InfiniteLoop, 0, 176, 1, -25, null);
                animation.AddAnimationC("crash", 88, 88, 1, 3, Animation.LoopType.InfiniteLoop, 0, 0, 1, -25, null);
            }
            else
            {
                animation.AddAnimationC("move", 68, 51, 2, 3, Animation.LoopType.InfiniteLoop, 68, 0, 0, 0, null);
                animation.AddAnimationC("moveFast", 68, 51, 4, 3, Animation.LoopType.InfiniteLoop, 0, 153, 0, 0, null);
                animation.AddAnimationC("jump", 68, 51, 1, 3, Animation.LoopType.InfiniteLoop, 204, 0, 0, 0, null);
                animation.AddAnimationC("brake", 68, 51, 3, 3, Animation.LoopType.InfiniteLoop, 0, 51, 0, 0, null);
                animation.AddAnimationC("boost", 68, 51, 6, 3, Animation.LoopType.InfiniteLoop, 0, 102, 0, 0, null);
                animation.AddAnimationC("crash", 68, 51, 1, 3, Animation.LoopType.InfiniteLoop, 0, 0, 0, 0, null);
            }

            AddState("move",UpdateMove);
            AddState("moveFast",UpdateMove);
            AddState("jump", UpdateAir);
            // Brake has no per-frame logic; the cart stays in it until something outside calls
            // ChangeState.
            AddState("brake", () => { });
            AddState("boost", UpdateBoost);
            AddState("crash", UpdateCrash);

            this.collidesWithSolid = false;

            this.ApplyGravity = true;

            this.isSolid = false;

            // Adds a random number to the name, giving each cart a likely distinct name.
            this.name += RNG.NextInt(20, 90).ToString();

            // This must come before the speed assignment, because the setter reads
            // _currentState.name.
            ChangeState("move");

            speed = 3;

            // Centre of a 68×51 frame.
            animation.origin = new Vector2(34, 25.5f);

            // Sounds are registered here so that the PlaySceneSoundFX calls in the states can find
            // them by name.
            SoundManager.CreateSound("Carrinho boost", "Content/Sound/Level 5/Carrinho boost.ogg", MODE.LOOP_OFF | MODE._2D);
            SoundManager.CreateSound("Carrinho pulando", "Content/Sound/Level 5/Carrinho pulando.ogg", MODE.LOOP_OFF | MODE._2D);
            SoundManager.CreateSound("Carrinho andando", "Content/Sound/Level 5/Carrinho andando.ogg", MODE.LOOP_OFF | MODE._2D);
            SoundManager.CreateSound("Carrinho batendo", "Content/Sound/Level 5/Carrinho batendo.ogg", MODE.LOOP_OFF | MODE._2D);

            CameraTarget = new Object2D((Texture2D)null);
            // Starts 50 pixels above the cart; Update moves it every frame after this.
            CameraTarget.Position.Y = Position.Y - 50;
        }

        /// <summary>
        /// Any value outside the three kinds returns a null texture.
        /// </summary>
        public static Texture2D GetTexture(MinecartType minecartType)
        {
            switch (minecartType)
            {
                case MinecartType.Defaut:
                    return Loader.LoadTexture("Objects/minecart2");
                case MinecartType.Stone:
                    return Loader.LoadTexture("Objects/Stone-minecartsheet");
                case MinecartType.Alien:
                    return Loader.LoadTexture("Objects/minecart_alien_new");
                default:
                    return null;
            }
        }
        /// <summary>
        /// Hides, locks and disables solid collision on the scene's hero and places it at the cart.
        /// The parked Minecart calls this before adding the cart to the scene. The OnMinecart
        /// switch stays set until ReleaseHero clears it.
        /// </summary>
        public void AttachPlayer()
        {
            SwitchManager.local.SetSwitch("OnMinecart", true);
            heroAttached = true;

            Hero hero = Scenes.Sandbox.Self.hero;
            hero.Position = Position;
            hero.LockHero();
            hero.visible = false;
            hero.collidesWithSolid = false;
            hero.heroInMinecart = true;
            hero.HookshotInstance = null;

            return;
        }
        public override void Update(GameTime gameTime)
        {
            // Snapshot taken before collisions can call SetY, so PostUpdate can tell whether the
            // cart touched a path this frame.
            _lastFrameTimeOnTrack = _timeOnTrack;

            if (_hurtCounter > 0)
            {
                _hurtCounter--;
            }
            if (heroAttached)
            {
                Scenes.Sandbox.Self.cameraManager.linkedObject = CameraTarget;
                // The locked hero follows the cart each frame with zero velocity, so it cannot
                // drift off on its own.
                Scenes.Sandbox.Self.hero.Position = Position;
                Scenes.Sandbox.Self.hero.Velocity = Vector2.Zero;
            }
            // Below 6, slope changes speed: moving down at Velocity.Y 3 adds 0.04 per update, and
            // climbing takes it away. At 6 or more, speed decays by 0.02 per update unless
            // boosting, which lets a boost push past 6.
            if (speed < 6)
                speed += Velocity.Y / 75;
            else if(_currentState.name != "boost")
                speed -= 0.02f;

            _currentState.Update();

            // When the hero dies, the cart lets it go without crashing and is marked Dead so paths
            // ignore it. It then spins in proportion to speed, flings the hero along at 1.3× its
            // horizontal and 0.9× its vertical velocity, and drops the camera 250 pixels lower.
            if (Scenes.Sandbox.Self.hero.kill || Scenes.Sandbox.Self.hero.currentHP <= 0)
            {
                if(heroAttached)
                {
                    ReleaseHero(0, false, false);
                    Velocity.Y *= 0.6f;
                }

                Dead = true;
                ignoresCollision = true;
                

                animation.rotation += animation.flippedHorizontally ? speed * 0.03f : speed * -0.03f;
                Scenes.Sandbox.Self.hero.Velocity = new Vector2(Velocity.X * 1.3f, Velocity.Y * 0.9f);
                Scenes.Sandbox.Self.cameraManager.linkedObject = CameraTarget;
                SetVerticalOffsetData(250, 0.04f);
            }

            

            
            base.Update(gameTime);

            // Counted before onTrack is cleared, so onTrack tells only whether SetY ran since the
            // previous Update.
            if (onTrack == false)
                _timeOffTrack++;
            

            onTrack = false;

            // The camera leads the cart by speed × 30 in the facing direction, clamped to ±260:
            // speed 5 gives 150, and speed 10 is cut to 260. Vertically it sits 50 above the cart
            // and moves 20 pixels per unit of vertical velocity.
            CameraTarget.Position.Y = Position.Y - 50 + 20 * Velocity.Y;
            CameraTarget.Position.X = Position.X + MathHelper.Clamp(speed * 30 * (_facingLeft ? -1 : 1), -260, 260);
            // With the default 0.05, each update closes 5% of the gap, so a jump of the target
            // from 0 to 250 first moves the camera by 12.5.
            _currentverticalOffset = MathHelper.Lerp(_currentverticalOffset, VerticalCameraOffset, VerticalOffsetLerpSpeed);
            CameraTarget.Position.Y += _currentverticalOffset;
        }
        public void SetVerticalOffsetData(float offset, float lerpSpeed)
        {
            VerticalCameraOffset = offset;
            VerticalOffsetLerpSpeed = lerpSpeed;

        }


        /// <summary>
        /// If SetY did not run this frame, the cart has left its path. Clearing CurrentPath lets a
        /// different MinecartPath claim it on the next overlap.
        /// </summary>
        public override void PostUpdate()
        {
            if (_lastFrameTimeOnTrack == _timeOnTrack)
            {
                _timeOnTrack = 0;
                CurrentPath = null;
            }
            base.PostUpdate();
        }

        /// <summary>
        /// Ignored while a jump is still rising (Velocity.Y ≤ 0). Otherwise velocity is set along
        /// the segment at the current speed and the sprite is rotated to the segment's angle.
        /// Leftward segments add π to the rotation because the sprite is drawn flipped. Landing on
        /// a segment during a jump returns the cart to move.
        /// </summary>
        public void CalculateDirection(Vector2 p1, Vector2 p2)
        {
            Vector2 direction = p2 - p1;

            if (_currentState.name != "jump" || Velocity.Y > 0)
            {
                direction.Normalize();
                Velocity = direction * speed;

                animation.rotation = (float)Math.Atan2(direction.Y, direction.X);
                

                if (direction.X < 0)
                {
                    _facingLeft = true;
                    animation.rotation += MathHelper.Pi;
                }
                else if (direction.X > 0)
                {
                    _facingLeft = false;
                }

                if (_currentState.name == "jump")
                    ChangeState("move");
            }          
        }
        /// <summary>
        /// Puts the cart 25 pixels above the track point and resets the off-track timer and jump
        /// permission. It returns false while a jump is still rising, so MinecartPath does not
        /// claim the cart then.
        /// </summary>
        public bool SetY(float Y)
        {
            if (_currentState.name != "jump" || Velocity.Y > 0)
            {
                Position.Y = Y - 25;
                onTrack = true;
                _timeOffTrack = 0;
                canJump = true;
                _timeOnTrack++;

                if (_currentState.name == "jump")
                    ChangeState("move");

                return true;
            }

            return false;
        }
        public Vector2 GetCheckCoordinate()
        {
            return Position;
        }

        #region STATE MACHINE
        /// <summary>
        /// Dictionary.Add throws if a state name is registered twice.
        /// </summary>
        void AddState(string name, Action updateMethod)
        {
            _states.Add(name, new Hero.HeroState(name, updateMethod));
        }
        public void ChangeState(string name)
        {
            // Crash is final: once entered, no other state can replace it. An unknown name throws
            // from the dictionary lookup.
            if (_currentState == _states["crash"])
                return;
            _currentState = _states[name];
            animation.SetAnimation(name, false);
        }
        void UpdateMove()
        {
            // Switches between move and moveFast at a speed of 5.5.
            if(speed > 5.5f)
            {
                ChangeState("moveFast");
            }
            else
            {
                ChangeState("move");
            }
            // The rolling loop starts the first time; after that it restarts only when it has
            // ended and the cart is on a track, so it stays silent in the air.
            if (!_audioLoop.hasHandle())
            {
                _audioLoop = SoundManager.PlaySceneSoundFX("Carrinho andando");
                _audioLoop.setVolume(0.6f);
            }
            bool t = false;
            _audioLoop.isPlaying(out t);
            if (!t && onTrack)
            {
                _audioLoop = SoundManager.PlaySceneSoundFX("Carrinho andando");
                _audioLoop.setVolume(0.6f);
            }

            VerifyJump();
        }
        /// <summary>
        /// In the air, the only check is for a late jump, which is allowed within the off-track
        /// grace window.
        /// </summary>
        void UpdateAir()
        {
            VerifyJump();
        }
        /// <summary>
        /// The cart's speed is capped at 1, then drops by 0.05 per update down to 0. Velocity.X
        /// takes the value of Speed on every update, whichever branch ran. Below 0.2 the cart fades
        /// out by 0.02 alpha per update and is killed once alpha goes below zero.
        /// </summary>
        void UpdateCrash()
        {
            if (Speed > 1)
                Speed = 1;

            if (speed > 0)
                Speed -= 0.05f;
            else
                Speed = 0;
                Velocity.X = Speed;

            if (Math.Abs(Speed) < 0.2f)
            {
                alpha -= 0.02f;
                animation.alpha = alpha;

                if (alpha < 0)
                    kill = true;
            }

            // Clamps to 7 pixels above the stored ground level: with ground 400 and a 35-high box,
            // Position.Y becomes 400 − 17 − 7 = 376, since 35 / 2 is integer division. Gravity
            // stays off after this.
            if (collisionBounds.Bottom > _groundLevel - 7)
            {
                
                Position.Y = _groundLevel - collisionBounds.Height / 2 - 7;
                Velocity.Y = 0;
                ApplyGravity = false;
            }

        }
        void UpdateBoost()
        {
            // Starting from 45, the counter must pass below zero, so boost lasts 46 updates before
            // the cart returns to move.
            _boostCounter--;
            if (_boostCounter < 0)
                ChangeState("move");
            VerifyJump();
        }
        #endregion
        void VerifyJump()
        {
            if (Controller.KeyPressed(KeyAction.Command.JUMP))
            {
                // The jump needs permission from a track contact or EnableAirJump, and fewer than
                // 75 updates off track; this gives a short grace window after leaving a track.
                if (canJump && _timeOffTrack < 75)
                {
                    Jump();
                }
                Console.WriteLine($"time offtrack: {_timeOffTrack}");
            }
        }
        public void Jump()
        {
            animation.rotation = 0;
            SoundManager.PlaySceneSoundFX("Carrinho pulando").setVolume(0.6f);
            // Stops the rolling loop; UpdateMove restarts it once the cart is back on a track.
            _audioLoop.stop();

            ChangeState("jump");


            // A cart rising on a track keeps part of its upward speed: at Velocity.Y −4.7 the jump
            // becomes −5.5 − 2 = −7.5.
            if (Velocity.Y < 0 && onTrack)
            {
                //tem uma dose de insanidade nessa velocidade
                Velocity.Y = -5.5f + Velocity.Y / 2.35f;
            }
            else
            {
                Velocity.Y = -5.5f;
            }
            ApplyGravity = true;
            _boostCounter = 0;
            canJump = false;
            
        }
        /// <summary>
        /// Lets the cart jump again even in the air by resetting the grace timer.
        /// </summary>
        public void EnableAirJump()
        {
            _timeOffTrack = 0;
            canJump = true;
        }

        /// <summary>
        /// Does nothing if the hero is already off. Otherwise it unlocks the hero, shows it, pops
        /// it up at an offset of (16, −8) with upward velocity 5, and gives the camera back to the
        /// hero. The ground level is stored for UpdateCrash. Crash is entered before the wall stop,
        /// so speed 0 passes through the setter unchanged.
        /// </summary>
        public void ReleaseHero(float groundLevel, bool wall, bool crash = true)
        {
            if(heroAttached)
            {
                SwitchManager.local.SetSwitch("OnMinecart", false);
                this._groundLevel = groundLevel;
                Scenes.Sandbox.Self.hero.UnlockHero();
                Scenes.Sandbox.Self.hero.visible = true;
                Scenes.Sandbox.Self.hero.collidesWithSolid = true;
                Scenes.Sandbox.Self.hero.Velocity.Y = -5;
                Scenes.Sandbox.Self.hero.Position = Position + new Vector2(16, -8);
                Scenes.Sandbox.Self.cameraManager.linkedObject = Scenes.Sandbox.Self.hero;
                Scenes.Sandbox.Self.hero.heroInMinecart = false;
                heroAttached = false;

                if (crash)
                    ChangeState("crash");

                if (wall)
                    speed = 0;
            }
        }
        public bool IsCrashed()
        {
            return _currentState == _states["crash"];
        }
        /// <summary>
        /// Damage is applied only while riding, with 30 updates of protection between hits.
        /// </summary>
        public void HurtHero(int damage)
        {
            if (heroAttached && _hurtCounter <= 0)
            {
                SoundManager.PlaySceneSoundFX("Carrinho batendo").setVolume(0.3f);
                Scenes.Sandbox.Self.hero.Hurt(damage, Rectangle.Empty, false, true, 1, "", false, false);
                _hurtCounter = 30;
            }
        }
        public override void CalculateCollisionBounds()
        {
            // The body box is 48×35, starting 15 above the cart's position; JumpBounds is a 48×24
            // strip starting 10 below it.
            collisionBounds = new Rectangle((int)Position.X - 24, (int)Position.Y - 15, 48, 35);
            JumpBounds = new Rectangle((int)Position.X - 24, (int)Position.Y + 10, 48, 24);
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            // Truncated to whole pixels before drawing.
            Vector2 drawPosition = Position.ToPoint().ToVector2();

            if (heroAttached && Dead == false)
            {
                // Hides the hero when _hurtCounter mod 6 is 5, so it blinks one frame in six while
                // protected.
                float alp =  _hurtCounter % 6 > 4 ? 0 : alpha;

                // Leans the hero back 15 degrees against the facing direction while jumping.
                float angle = animation.rotation - (_currentState.name == "jump" ? MathHelper.ToRadians(_facingLeft ? -15 : 15) : 0);
                spriteBatch.Draw(_heroTexture, drawPosition, new Rectangle(0, 0, 64, 64), Color.White * alp, angle, new Vector2(32, 62), 1, spritEffect, 0);
            }

            animation.flip = spritEffect;
            animation.Draw(spriteBatch, drawPosition);
        }

        /// <summary>
        /// Ignored in the air or while already boosting. Otherwise it adds 2.25 speed through the
        /// setter and runs boost for 45 updates.
        /// </summary>
        internal void Boost()
        {
            if (_currentState.name != "jump"
                && _currentState.name != "boost")
            {
                speed += 2.25f;
                ChangeState("boost");
                _boostCounter = 45;
                SoundManager.PlaySceneSoundFX("Carrinho boost").setVolume(0.6f);
            }
        }
    }
}
