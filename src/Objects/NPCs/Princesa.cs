/*
 * A scripted princess character driven by a StateMachine keyed on PrincesaStates instead of player
 * input. Other code sets VirtualHorizontalAnalogicStickX and calls Jump, ChangeState or the Turn
 * methods, and each update the active state reacts to that stick value and ground contact. The
 * movement states (idle, run, jump, wall hang, wall jump, attacks, door entry) each have
 * start/update/finish handlers. The expression states only play their animation and most fall back
 * to Idle when it ends, or to Run when moved. Animations are keyed by the enum member names. She
 * also supplies a point light that follows her for the lighting system, and starts hidden when the
 * sandbox checkpoint is past hers.
 */
using System;
using MelneTia.Core;
using MelneTia.Engine;
using MelneTia.Engine.Core.Objects;
using MelneTia.Engine.Utils;
using MelneTia.Scenes;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Penumbra;

namespace MelneTia.Objects.NPCs
{
    class Princesa : DynamicObject, ILightSource
    {
        /// <summary>
        /// The numeric value is used directly as the horizontal speed: SLOW 1, NORMAL 2, FAST 3,
        /// VERYFAST 4 by implicit increment.
        /// </summary>
        public enum PrincesaSpeeds
        {
            SLOW = 1,
            NORMAL = 2,
            FAST,
            VERYFAST
        }
        /// <summary>
        /// Member names double as animation keys, so renaming one without its AddAnimationC call
        /// breaks the lookup in SetCurrentStateAnimation.
        /// </summary>
        public enum PrincesaStates
        {
            Idle,
            Run,
            Jump,
            WallJump,
            PrepareJump,
            Hang,
            Attack,
            DoubleAttack,
            SoloAttack,
            EnterDoor,
            Piscada,
            IdleFront,
            Preocupada,
            Irritada,
            Espanto,
            Comemoracao,
            GlitchHurt
        }

        public PrincesaSpeeds SpeedMode = PrincesaSpeeds.NORMAL;
        public float RunSpeed
        {
            get
            {
                // The integer value of SpeedMode, e.g. NORMAL gives 2.0.
                return (int)SpeedMode;
            }
        }
        public PrincesaStates CurrentState
        {
            get
            {
                return _stateMachine.CurrentState.ID;
            }
        }
        /// <summary>
        /// A vertical velocity for the next jump; 0 means use the default -4.65. It is consumed and
        /// cleared by StartJump or StartWallJump.
        /// </summary>
        private float _StoredJumpSpeed;
        private StateMachine<PrincesaStates> _stateMachine;
        public Animation _animation;

        private float _analogicX;
        public float VirtualHorizontalAnalogicStickX
        {
            get
            {
                return _analogicX;
            }
            set
            {
                // Clamped so that, e.g., 1.5 becomes 1, and run velocity never exceeds RunSpeed.
                _analogicX = MathHelper.Clamp(value, -1, 1);
            }
        }

        /// <summary>
        /// The checkpoint this princess belongs to; if the sandbox checkpoint is already greater,
        /// her animation is hidden at construction.
        /// </summary>
        private int _checkpointRelation;
        public int CheckpointRelation
        {
            get
            {
                return _checkpointRelation;
            }
        }

        public Princesa(int checkpointRelation) : base(null)
        {
            _checkpointRelation = checkpointRelation;

            _animation = new Animation(Loader.LoadTexture("NPCs/princesa", Loader.ContentGroup.LEVEL));
            // Frame rectangles are read from princesa.txt and fetched by sheet name for each
            // animation.
            var txReader = new TextureReader("./Content/NPCs/princesa.txt", true);
            // Added to each animation's last argument, e.g. Attack gets -35 + 28 = -7.
            int margin = 28;
            _animation.AddAnimationC(Enum.GetName(typeof(PrincesaStates), PrincesaStates.Attack), txReader.GetTxCoords("attack1-right-princesa-Sheet"), 8, 6, Animation.LoopType.FixedLastFrame, 10, (-35) + margin);
            _animation.AddAnimationC(Enum.GetName(typeof(PrincesaStates), PrincesaStates.DoubleAttack), txReader.GetTxCoords("attack1-left-princesa-Sheet"), 7, 6, Animation.LoopType.FixedLastFrame, 10, (-35) + margin);
            _animation.AddAnimationC(Enum.GetName(typeof(PrincesaStates), PrincesaStates.SoloAttack), txReader.GetTxCoords("attack2-princesa-Sheet"), 7, 6, Animation.LoopType.FixedLastFrame, 10, (-31) + margin);
            _animation.AddAnimationC(Enum.GetName(typeof(PrincesaStates), PrincesaStates.Idle), txReader.GetTxCoords("idle-princesa-Sheet"), 6, 8, Animation.LoopType.InfiniteLoop, 3, (-25) + margin);
            _animation.AddAnimationC(Enum.GetName(typeof(PrincesaStates), PrincesaStates.Run), txReader.GetTxCoords("run-princesa-Sheet"), 6, 6, Animation.LoopType.InfiniteLoop, 0, (-24) + margin);
            _animation.AddAnimationC(Enum.GetName(typeof(PrincesaStates), PrincesaStates.Jump), txReader.GetTxCoords("jump-princesa-Sheet"), 4, 6, Animation.LoopType.InfiniteLoop, 0, (-25) + margin);
            _animation.AddAnimationC(Enum.GetName(typeof(PrincesaStates), PrincesaStates.WallJump), txReader.GetTxCoords("jump2-princesa-Sheet"), 4, 6, Animation.LoopType.InfiniteLoop, 0, (-34) + margin);
            _animation.AddAnimationC(Enum.GetName(typeof(PrincesaStates), PrincesaStates.PrepareJump), txReader.GetTxCoords("preparacao-jump-princesa-Sheet"), 3, 3, Animation.LoopType.FixedLastFrame, 0, (-30) + margin);
            _animation.AddAnimationC(Enum.GetName(typeof(PrincesaStates), PrincesaStates.Hang), txReader.GetTxCoords("walljump-princesa-Sheet"), 3, 6, Animation.LoopType.InfiniteLoop, 0, (-32) + margin);
            _animation.AddAnimationC(Enum.GetName(typeof(PrincesaStates), PrincesaStates.EnterDoor), txReader.GetTxCoords("walk-back-princess-Sheet"), 6, 6, Animation.LoopType.InfiniteLoop, 0, (-32) + margin);
            _animation.AddAnimationC(Enum.GetName(typeof(PrincesaStates), PrincesaStates.Piscada), txReader.GetTxCoords("princess-smile-and-wink-Sheet"), 5, 6, Animation.LoopType.FixedLastFrame, 0, (-28) + margin);
            _animation.AddAnimationC(Enum.GetName(typeof(PrincesaStates), PrincesaStates.IdleFront), txReader.GetTxCoords("princess-idle-front-Sheet"), 6, 6, Animation.LoopType.InfiniteLoop, 3, (-25) + margin);
            _animation.AddAnimationC(Enum.GetName(typeof(PrincesaStates), PrincesaStates.Preocupada), txReader.GetTxCoords("princesa-preocupada-Sheet"), 6, 6, Animation.LoopType.FixedLastFrame, 0, (-24) + margin);
            _animation.AddAnimationC(Enum.GetName(typeof(PrincesaStates), PrincesaStates.Espanto), txReader.GetTxCoords("princesa-espanto-Sheet"), 7, 6, Animation.LoopType.FixedLastFrame, 0, (-28) + margin);
            _animation.AddAnimationC(Enum.GetName(typeof(PrincesaStates), PrincesaStates.Irritada), txReader.GetTxCoords("princesa-irritada-Sheet"), 8, 6, Animation.LoopType.FixedLastFrame, 4, (-24) + margin);
            _animation.AddAnimationC(Enum.GetName(typeof(PrincesaStates), PrincesaStates.Comemoracao), txReader.GetTxCoords("pose-heroica-princesa-Sheet"), 12, 6, Animation.LoopType.FixedLastFrame, 0, (-32) + margin);
            _animation.AddAnimationC(Enum.GetName(typeof(PrincesaStates), PrincesaStates.GlitchHurt), txReader.GetTxCoords("glitch"), 6, 6, Animation.LoopType.InfiniteLoop, 0, (-32) + margin);

            // Set directly here; ChangeState(IdleFront) below sets it again through
            // SetCurrentStateAnimation.
            _animation.SetAnimation(nameof(PrincesaStates.IdleFront), false);

            //StateMachine
            _stateMachine = new StateMachine<PrincesaStates>();

            _stateMachine.Register(PrincesaStates.Idle, StartIdle, UpdateIdle, FinishIdle);
            _stateMachine.Register(PrincesaStates.Run, StartRun, UpdateRun, FinishRun);
            _stateMachine.Register(PrincesaStates.Jump, StartJump, UpdateJump, FinishJump);
            _stateMachine.Register(PrincesaStates.WallJump, StartWallJump, UpdateWallJump, FinishWallJump);
            _stateMachine.Register(PrincesaStates.PrepareJump, StartPrepareJump, UpdatePrepareJump, FinishPrepareJump);
            _stateMachine.Register(PrincesaStates.Hang, StartWallHang, UpdateWallHang, FinishWallHang);
            _stateMachine.Register(PrincesaStates.Attack, StartAttack, UpdateAttack, FinishAttack);
            _stateMachine.Register(PrincesaStates.DoubleAttack, StartDoubleAttack, UpdateDoubleAttack, FinishDoubleAttack);
            _stateMachine.Register(PrincesaStates.SoloAttack, StartSoloAttack, UpdateSoloAttack, FinishSoloAttack);
            _stateMachine.Register(PrincesaStates.EnterDoor, StartEnterDoor, UpdateEnterDoor, FinishEnterDoor);

            // Expression states share SetCurrentStateAnimation, which works because each animation
            // key equals the state name. Preocupada and GlitchHurt have no update logic and stay
            // until changed from outside, and Espanto zeroes horizontal movement every update.
            _stateMachine.Register(PrincesaStates.Piscada, SetCurrentStateAnimation, GenericStateUpdate, DoNothing);
            _stateMachine.Register(PrincesaStates.IdleFront, SetCurrentStateAnimation, GenericStateUpdate, DoNothing);
            _stateMachine.Register(PrincesaStates.Preocupada, SetCurrentStateAnimation, DoNothing, DoNothing);
            _stateMachine.Register(PrincesaStates.Espanto, SetCurrentStateAnimation, StopPrincess, DoNothing);
            _stateMachine.Register(PrincesaStates.Irritada, SetCurrentStateAnimation, GenericStateUpdate, DoNothing);
            _stateMachine.Register(PrincesaStates.Comemoracao, SetCurrentStateAnimation, GenericStateUpdate, DoNothing);
            _stateMachine.Register(PrincesaStates.GlitchHurt, SetCurrentStateAnimation, DoNothing, DoNothing);

            _stateMachine.ChangeState(PrincesaStates.IdleFront);

            collidesWithSolid = true;
            // The comparison is strict, so an equal checkpoint keeps her visible.
            if (Sandbox.Self.checkPoint > checkpointRelation)
            {
                _animation.visible = false;
            }
        }

        private void DoNothing()
        {
        }

        /// <summary>
        /// Clearing the stick as well as the velocity keeps a later return to Idle from going
        /// straight into Run.
        /// </summary>
        private void StopPrincess()
        {
            VirtualHorizontalAnalogicStickX = 0;
            Velocity.X = 0;
        }

        private void SetCurrentStateAnimation()
        {
            _animation.SetAnimation(Enum.GetName(typeof(PrincesaStates), _stateMachine.CurrentState.ID), false);
        }

        public SpriteEffects Flip
        {
            get
            {
                return _animation.flip;
            }
            set
            {
                _animation.flip = value;
            }
        }

        /// <summary>
        /// No flip faces right; FlipHorizontally faces left.
        /// </summary>
        private void Turn(bool turnRight)
        {
            _animation.flip = turnRight ? SpriteEffects.None : SpriteEffects.FlipHorizontally;
        }

        public void TurnRight()
        {
            Turn(true);
        }

        public void TurnLeft()
        {
            Turn(false);
        }

        public void TurnToVelocity()
        {
            // With zero horizontal velocity, the current facing is kept.
            if (Velocity.X > 0)
            {
                TurnRight();
            }
            else if (Velocity.X < 0)
            {
                TurnLeft();
            }
        }

        /// <summary>
        /// Toggles flippedHorizontally, the value UpdateWallJump reads to choose its push
        /// direction.
        /// </summary>
        public void FlipTurn()
        {
            _animation.flippedHorizontally = !_animation.flippedHorizontally;
        }

        public override void Update(GameTime gameTime)
        {
            // State handlers run first, so the Velocity they set is already in place when
            // base.Update runs; the light follows after the animation updates.
            _stateMachine.Update();
            _animation.Update();
            UpdateLight();
            base.Update(gameTime);
        }

        public override void CalculateCollisionBounds()
        {
            // A 20x48 box centered horizontally on Position with its top 17 px above; e.g.
            // Position (100, 200) gives (90, 183, 20, 48).
            collisionBounds = new Rectangle(Position.intX() - 10, Position.intY() - 17, 20, 48);
        }

        private void GenericStateUpdate()
        {
            // There is no return after switching to Idle, so the same update can go on to Run when
            // she is grounded and the stick is non-zero.
            if (_animation.animationEnded)
            {
                ChangeState(PrincesaStates.Idle);
            }

            if (OnGround && VirtualHorizontalAnalogicStickX != 0)
            {
                ChangeState(PrincesaStates.Run);
                return;
            }
        }

        private void StartIdle()
        {
            _animation.SetAnimation(Enum.GetName(typeof(PrincesaStates), PrincesaStates.Idle), false);
        }

        private void UpdateIdle()
        {
            if (OnGround && VirtualHorizontalAnalogicStickX != 0)
            {
                ChangeState(PrincesaStates.Run);
                return;
            }
        }

        private void FinishIdle()
        {
        }

        private void StartRun()
        {
            _animation.SetAnimation(Enum.GetName(typeof(PrincesaStates), PrincesaStates.Run), false);
        }

        private void UpdateRun()
        {
            // e.g. stick 0.5 at NORMAL gives 1.0; animation speed is RunSpeed/2, so 1 at NORMAL
            // and 2 at VERYFAST, reset to 1 by FinishRun. A stick of 0 drops back to Idle.
            Velocity.X = VirtualHorizontalAnalogicStickX * RunSpeed;
            TurnToVelocity();
            _animation.Speed = RunSpeed / 2;

            if (Velocity.X == 0)
            {
                ChangeState(PrincesaStates.Idle);
            }
        }

        private void FinishRun()
        {
            _animation.Speed = 1f;
        }

        private void StartJump()
        {
            _animation.SetAnimation(Enum.GetName(typeof(PrincesaStates), PrincesaStates.Jump), false);
            // A stored override is used once, then cleared so the next jump gets the default.
            if (_StoredJumpSpeed != 0)
            {
                Velocity.Y = _StoredJumpSpeed;
                _StoredJumpSpeed = 0;
            }
            else
            {
                Velocity.Y = -4.65f;
            }
        }

        private void UpdateJump()
        {
            // UpdateWallJump reuses this method, so only a plain Jump lets the stick steer; a wall
            // jump keeps its own push.
            if (_stateMachine.CurrentState.ID == PrincesaStates.Jump)
            {
                Velocity.X = VirtualHorizontalAnalogicStickX * RunSpeed;
            }
            TurnToVelocity();

            if (OnGround)
            {
                ChangeState(PrincesaStates.Idle);
            }

            // Probes one point at the leading edge plus this update's X movement, at mid-height;
            // e.g. Right 110 and Velocity.X 2 give x 112. With zero X velocity, the left edge is
            // used. A solid hit switches to Hang.
            int horizontalPoint = Velocity.X > 0 ? collisionBounds.Right : collisionBounds.Left;
            horizontalPoint += (int)Velocity.X;
            Point ponto = new Point(horizontalPoint, collisionBounds.Center.Y);
            if (Sandbox.Self.PointCastSolid(ponto, false))
            {
                ChangeState(PrincesaStates.Hang);
            }
        }

        private void FinishJump()
        {
        }

        private int _wallJumpCounter;
        private void StartWallJump()
        {
            _animation.SetAnimation(Enum.GetName(typeof(PrincesaStates), PrincesaStates.WallJump), false);
            // The pre-decrement below means the push is applied for 29 updates (counter 29 down to
            // 1), after which the stick-free jump just falls.
            _wallJumpCounter = 30;
            if (_StoredJumpSpeed != 0)
            {
                Velocity.Y = _StoredJumpSpeed;
                _StoredJumpSpeed = 0;
            }
            else
            {
                Velocity.Y = -4.65f;
            }
        }

        private void UpdateWallJump()
        {

            if (--_wallJumpCounter > 0)
            {
                // When flippedHorizontally is set, she is pushed left at RunSpeed; otherwise
                // right.
                Velocity.X = (_animation.flippedHorizontally ? (-RunSpeed) : (RunSpeed));
            }
            UpdateJump();
        }

        private void FinishWallJump()
        {
        }

        /// <summary>
        /// Jumps only from Idle or Run (through PrepareJump), or from Hang (flip, then WallJump).
        /// In any other state, the override is discarded so it cannot leak into a later jump. The
        /// stored speed survives the PrepareJump animation until StartJump reads it.
        /// </summary>
        public void Jump(float jumpSpeedOverride = 0)
        {
            _StoredJumpSpeed = jumpSpeedOverride;
            if (_stateMachine.CurrentState.ID == PrincesaStates.Idle || _stateMachine.CurrentState.ID == PrincesaStates.Run)
            {
                ChangeState(PrincesaStates.PrepareJump);
            }
            else if (_stateMachine.CurrentState.ID == PrincesaStates.Hang)
            {
                FlipTurn();
                ChangeState(PrincesaStates.WallJump);
            }
            else
            {
                _StoredJumpSpeed = 0;
            }
        }

        private void StartPrepareJump()
        {
            _animation.SetAnimation(Enum.GetName(typeof(PrincesaStates), PrincesaStates.PrepareJump), false);

        }

        private void UpdatePrepareJump()
        {
            // The jump itself starts only after the crouch animation finishes.
            if (_animation.animationEnded)
            {
                ChangeState(PrincesaStates.Jump);
            }
        }

        private void FinishPrepareJump()
        {
        }

        private float _originalMaxVertVelocity;
        public int TimeOnHang;
        private void StartWallHang()
        {
            _animation.SetAnimation(Enum.GetName(typeof(PrincesaStates), PrincesaStates.Hang), false);
            // Caps the fall speed at 0.25 for a slow slide; FinishWallHang restores the saved cap
            // whichever state comes next.
            _originalMaxVertVelocity = this.MaximumVerticalVelocity;
            this.MaximumVerticalVelocity = 0.25f;
            // Counts updates spent hanging; it is public so callers can time a wall jump.
            TimeOnHang = 0;
        }

        private void UpdateWallHang()
        {
            TimeOnHang++;
            // Hanging ends on landing or when a caller uses Jump or ChangeState.
            if (OnGround)
            {
                ChangeState(PrincesaStates.Idle);
            }
        }

        private void FinishWallHang()
        {
            this.MaximumVerticalVelocity = _originalMaxVertVelocity;
        }

        private void StartAttack()
        {
            _animation.SetAnimation(Enum.GetName(typeof(PrincesaStates), PrincesaStates.Attack), false);
        }

        private void UpdateAttack()
        {
            if (_animation.animationEnded)
            {
                ChangeState(PrincesaStates.Idle);
            }
        }

        private void FinishAttack()
        {
        }

        private void StartDoubleAttack()
        {
            _animation.SetAnimation(Enum.GetName(typeof(PrincesaStates), PrincesaStates.DoubleAttack), false);
        }

        private void UpdateDoubleAttack()
        {
            if (_animation.animationEnded)
            {
                ChangeState(PrincesaStates.Idle);
            }
        }

        private void FinishDoubleAttack()
        {
        }

        private void StartSoloAttack()
        {
            _animation.SetAnimation(Enum.GetName(typeof(PrincesaStates), PrincesaStates.SoloAttack), false);
        }

        private void UpdateSoloAttack()
        {
            if (_animation.animationEnded)
            {
                ChangeState(PrincesaStates.Idle);
            }
        }

        private void FinishSoloAttack()
        {
        }

        private int _enterDoorInitialDelay;
        private void StartEnterDoor()
        {
            _animation.SetAnimation(Enum.GetName(typeof(PrincesaStates), PrincesaStates.EnterDoor), false);
            // The fade waits 15 updates, then lowers alpha by 0.02 per update, so from alpha 1 it
            // takes about 50 more updates before she is hidden.
            _enterDoorInitialDelay = 15;
        }

        private void UpdateEnterDoor()
        {
            // The post-decrement returns for counter values 15 down to 1, then lets the fade
            // begin.
            if (_enterDoorInitialDelay-- > 0)
            {
                return;
            }
            if (_animation.alpha <= 0)
            {
                // Once hidden, Draw returns early and nothing is drawn.
                visible = false;
                return;
            }
            _animation.alpha -= 0.02f;
        }

        private void FinishEnterDoor()
        {
        }

        public void ChangeState(PrincesaStates state)
        {
            _stateMachine.ChangeState(state);
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            if (!visible)
            {
                return;
            }

            // Position is truncated to whole pixels through ToPoint before drawing.
            _animation.DrawCentered(spriteBatch, Position.ToPoint().ToVector2());

            if (HeroGame.DrawDebug)
            {
                spriteBatch.DrawRectangle(collisionBounds, Color.LightBlue);
            }
        }

        /// <summary>
        /// A single PointLight is reused; GetLight sets its properties and UpdateLight only moves
        /// it.
        /// </summary>
        private PointLight light = new PointLight();

        /// <summary>
        /// Resets every light property on each call and places the light 8 px below Position.
        /// </summary>
        public Light GetLight()
        {
            light.Color = new Color(225, 220, 220);
            light.Intensity = 0.2f;
            light.Scale = new Vector2(90) * 5;
            light.Enabled = true;
            light.Position = new Vector2(Position.X, Position.Y + 8);
            light.ShadowType = Sandbox.Self.shadowtype;
            light.Radius = 36;
            return light;
        }

        public void UpdateLight()
        {
            // When lighting is off, the light's position is left where it was.
            if (!Sandbox.Self.EnableLighting)
            {
                return;
            }

            light.Position = new Vector2(Position.X, Position.Y + 8);
        }
    }
}
