/*
 * Runs a boss made of a head and two hands, using a state machine. After an idle pause, a weighted
 * randomizer picks one of six hand attacks. Each attack is a timer-driven sequence: hover or
 * wind-up, a drop or slide, an impact, then a return to idle. Boomerang hits on the head lower a
 * mask counter; once it reaches zero, idle hands off to Flipside, which scatters head parts and
 * spawns a crystal, and Recover later pulls the crystal back and resets the counter when
 * RecoverAnimationEnded is called. Damage lowers HP, and at zero HP Flipside and Recover lead to
 * Dead, which ends the fight, saves switches and queues a stage change. Initialize must run before
 * the first Update, because it is what finds the hero, both hands and the named area markers.
 */
using MelneTia.Core;
using static MelneTia.Core.Animation;
using MelneTia.Core.Utils;
using MelneTia.Engine;
using MelneTia.Engine.Core.Particles;
using MelneTia.Engine.Utils;
using MelneTia.HUD;
using MelneTia.Objects.Bosses;
using MelneTia.Objects.GameObjects;
using MelneTia.Scenes;
using MelneTia.src.Engine;
using FMOD;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;
using System.Linq;

namespace MelneTia.Objects
{
    /// <summary>
    /// Implements IHealthBar so the BossHealthBar built in the constructor can read its texture and
    /// health ratio. The base gets null, and the visible parts live in the separate head and hand
    /// objects.
    /// </summary>
    class SalaArmadilhaBoss : Object2D, IHealthBar
    {
        /// <summary>
        /// The states run by the state machine. Only the six attack values are given to the
        /// randomizer; TwoHandsIdle, Flipside, Recover and Dead are entered only through explicit
        /// ChangeState calls in this class.
        /// </summary>
        private enum ArmadilhaActions
        {
            TwoHandsIdle,
            OneHandSlap,
            TwoHandsSlap,
            OneHandSlam,
            OneHandClapToWall,
            Clap,
            OneHandSlamAndSlide,
            CreateBee,
            Flipside,
            Recover,
            Dead
        }

        /// <summary>
        /// Each registered state has an OnStart, an Update and an OnFinish handler, and Update
        /// advances only the current one once per frame.
        /// </summary>
        private StateMachine<ArmadilhaActions> _stateMachine;
        /// <summary>
        /// Supplies the next attack when the idle timer runs out; all six attacks are registered
        /// here with the same arguments.
        /// </summary>
        private WeightedStateRandomizer<ArmadilhaActions> _stateRandomizer;

        private SalaArmadilhaHand _leftHand;
        private SalaArmadilhaHand _rightHand;
        private SalaArmadilhaHead _head;

        private Hero _hero;

        /// <summary>
        /// Filled in Initialize from CustomMarker objects named WholeArea, LeftHandArea and
        /// RightHandArea. WholeArea's bottom is the floor the one-hand slap snaps to, and the inner
        /// edges of the two parts are where sliding hands stop at a wall.
        /// </summary>
        private Rectangle _wholeArea;
        private Rectangle _leftPart;
        private Rectangle _rightPart;

        /// <summary>
        /// Chosen by ActiveHandCloserToHero at the start of each one-hand attack; the inactive hand
        /// keeps bobbing while the active one attacks.
        /// </summary>
        private SalaArmadilhaHand _activeHand;
        private SalaArmadilhaHand _inactiveHand;

        /// <summary>
        /// One-shot guards so the impact and woosh sounds play once per attack phase; every
        /// attack's OnStart clears both.
        /// </summary>
        private bool porradaPlayed;
        private bool wooshPlayed;

        private bool _defeated;
        /// <summary>
        /// LifeRatio divides these as floats. For example, HP 22 of 45 gives about 0.489, which is
        /// below one half, so IsPissed is true.
        /// </summary>
        private int _HP = 44;
        private int _MaxHP = 45;
        /// <summary>
        /// Counts boomerang hits the mask can still take; VerifyMaskHP sets it, and
        /// ValidateMaskHurt lowers it by one per hit.
        /// </summary>
        private int _maskHP;
        /// <summary>
        /// Phase for the idle bob, raised by 0.03 every Update whatever the state, so a full sine
        /// cycle takes about 209 updates.
        /// </summary>
        float twoHandsIdleVariation;

        public float LifeRatio => (float)_HP / (float)_MaxHP;

        bool IsPissed => LifeRatio < 0.5f;
        /// <summary>
        /// True only during the dangerous phase of an attack; VerifyDHeroDamage does nothing while
        /// it is false.
        /// </summary>
        private bool _damagingHero;
        private BossHealthBar _bossHealth;

        /// <summary>
        /// Static, so it outlives the instance until the Steam check in EndFight. The constructor
        /// sets it and any successful hit on the hero clears it.
        /// </summary>
        public static bool CanRecieveAchievement;

        /// <summary>
        /// Builds the head and the state tables, but the hands and areas are looked up later in
        /// Initialize, so no state may run before that.
        /// </summary>
        public SalaArmadilhaBoss(Vector2 position) : base(null)
        {
            _head = new SalaArmadilhaHead(this);
            _head.Position = position;
            Sandbox.Self.AddObject(_head);

            _stateMachine = new StateMachine<ArmadilhaActions>();
            _stateRandomizer = new WeightedStateRandomizer<ArmadilhaActions>();

            _stateMachine.Register(ArmadilhaActions.TwoHandsIdle, OnStartTwoHandsIdle, UpdateTwoHandsIdle, OnFinishTwoHandsIdle);
            _stateMachine.Register(ArmadilhaActions.OneHandSlap, OnStartOneHandSlap, UpdateOneHandSlap, OnFinishOneHandSlap);
            _stateMachine.Register(ArmadilhaActions.TwoHandsSlap, OnStartTwoHandsSlap, UpdateTwoHandsSlap, OnFinishTwoHandsSlap);
            _stateMachine.Register(ArmadilhaActions.OneHandSlam, OnStartOneHandSlam, UpdateOneHandSlam, OnFinishOneHandSlam);
            _stateMachine.Register(ArmadilhaActions.OneHandSlamAndSlide, OnStartOneHandSlamAndSlide, UpdateOneHandSlamAndSlide, OnFinishOneHandSlamAndSlide);
            _stateMachine.Register(ArmadilhaActions.Clap, OnStartClap, UpdateClap, OnFinishClap);

            _stateMachine.Register(ArmadilhaActions.Flipside, OnStartFlipside, UpdateFlipside, OnFinishFlipside);
            _stateMachine.Register(ArmadilhaActions.OneHandClapToWall, OnStartOneHandClapToWall, UpdateOneHandClapToWall, OnFinishOneHandClapToWall);
            _stateMachine.Register(ArmadilhaActions.Recover, OnStartRecover, UpdateRecover, OnFinishRecover);
            _stateMachine.Register(ArmadilhaActions.Dead, OnStartDead, UpdateDead, OnFinishDead);

            _stateRandomizer.Register(ArmadilhaActions.OneHandSlap, 1, 1);
            _stateRandomizer.Register(ArmadilhaActions.TwoHandsSlap, 1, 1);
            _stateRandomizer.Register(ArmadilhaActions.OneHandSlam, 1, 1);
            _stateRandomizer.Register(ArmadilhaActions.OneHandSlamAndSlide, 1, 1);
            _stateRandomizer.Register(ArmadilhaActions.Clap, 1, 1);
            _stateRandomizer.Register(ArmadilhaActions.OneHandClapToWall, 1, 1);

            // The head reports boomerang hits through this callback, which feeds the mask counter.
            _head.BoomerandHitHead = () => ValidateMaskHurt();


            crossbowLock = true;

            // Registers the boss bar with the HUD so it can poll this object through IHealthBar.
            _bossHealth = new BossHealthBar(this);
            Sandbox.Self.hud.hudParts.Add(_bossHealth);
            _bossHealth.Offset = new Vector2(-3f, 12);

            // With the starting HP of 44 of 45 the ratio is above one half, so the mask starts at
            // 10.
            VerifyMaskHP();

            // Registers each sound under a short name; the attack code later plays them by these
            // same names.
            SoundManager.CreateSound("Boca abrindp", "Content/Enemies/DLC_MINIBOSS/salaarmadilha/Sound/Boca abrindp.wav", MODE.LOOP_OFF | MODE._2D);
            SoundManager.CreateSound("Dano 1", "Content/Enemies/DLC_MINIBOSS/salaarmadilha/Sound/Dano 1.wav", MODE.LOOP_OFF | MODE._2D);
            SoundManager.CreateSound("Dano 2", "Content/Enemies/DLC_MINIBOSS/salaarmadilha/Sound/Dano 2.wav", MODE.LOOP_OFF | MODE._2D);
            SoundManager.CreateSound("Idle", "Content/Enemies/DLC_MINIBOSS/salaarmadilha/Sound/Idle.wav", MODE.LOOP_OFF | MODE._2D);
            SoundManager.CreateSound("Mao deslizando no chao", "Content/Enemies/DLC_MINIBOSS/salaarmadilha/Sound/Mao deslizando no chao.wav", MODE.LOOP_OFF | MODE._2D);
            SoundManager.CreateSound("Mascara quebrando", "Content/Enemies/DLC_MINIBOSS/salaarmadilha/Sound/Mascara quebrando.wav", MODE.LOOP_OFF | MODE._2D);
            SoundManager.CreateSound("Porrada", "Content/Enemies/DLC_MINIBOSS/salaarmadilha/Sound/Porrada.wav", MODE.LOOP_OFF | MODE._2D);
            SoundManager.CreateSound("Recover", "Content/Enemies/DLC_MINIBOSS/salaarmadilha/Sound/Recover.wav", MODE.LOOP_OFF | MODE._2D);
            SoundManager.CreateSound("Woosh", "Content/Enemies/DLC_MINIBOSS/salaarmadilha/Sound/Woosh.wav", MODE.LOOP_OFF | MODE._2D);

            // Each new fight starts eligible for the no-damage achievement.
            CanRecieveAchievement = true;
        }

        /// <summary>
        /// Takes the hit box from the head's current frame rectangle named collision_bound, and
        /// leaves the old bounds in place while the head animation has no frame data.
        /// </summary>
        public override void CalculateCollisionBounds()
        {
            if (_head.animation.FrameData == null)
                return;
            collisionBounds = _head.animation.GetRectangle("collision_bound");
        }

        /// <summary>
        /// Passes the hand's collision width as the separation, so the smoke spreads across the
        /// hand.
        /// </summary>
        public void CreateImpactSmoke(Vector2 position, int smokeSeparation)
        {
            ImpactSmoke smoke = new ImpactSmoke(position, smokeSeparation);
            Sandbox.Self.AddObject(smoke);
        }

        /// <summary>
        /// Finds the parts by name with First, which throws InvalidOperationException if a hand or
        /// marker with that name is not in the scene.
        /// </summary>
        public override void Initialize()
        {
            _hero = Sandbox.Self.hero;
            var customMarkerHands = Sandbox.Self.GetObjects<SalaArmadilhaHand>();
            _leftHand = customMarkerHands.Where(cm => cm.name == "LeftHand").First();
            // The left hand is mirrored; OnFinishOneHandSlamAndSlide restores this same flip rule
            // afterwards.
            _leftHand.flipHorizontal = true;
            _rightHand = customMarkerHands.Where(cm => cm.name == "RightHand").First();

            var customMarkers = Sandbox.Self.GetObjects<CustomMarker>();

            _wholeArea = customMarkers.Where(cm => cm.name == "WholeArea").First().area;
            _leftPart = customMarkers.Where(cm => cm.name == "LeftHandArea").First().area;
            _rightPart = customMarkers.Where(cm => cm.name == "RightHandArea").First().area;

            // Entering idle first means the first attack comes only after an idle pause.
            _stateMachine.ChangeState(ArmadilhaActions.TwoHandsIdle);
        }

        /// <summary>
        /// Below half life the mask takes 16 hits instead of 10. HP 22 of 45 (about 0.489) gives
        /// 16, and HP 23 (about 0.511) gives 10.
        /// </summary>
        private void VerifyMaskHP()
        {
            if (LifeRatio <= 0.5f)
                _maskHP = 16;
            else _maskHP = 10;
        }

        /// <summary>
        /// The bob phase is advanced before the state update, so idle hand targets use this frame's
        /// value.
        /// </summary>
        public override void Update(GameTime gameTime)
        {
            twoHandsIdleVariation += 0.03f;
            _stateMachine.Update();
            base.Update(gameTime);
        }

        /// <summary>
        /// Has no lower bound, so extra hits can push the counter below zero; idle tests for zero
        /// or less.
        /// </summary>
        public void ValidateMaskHurt()
        {
            _head.ChangeState("Flinch", true);
            _maskHP--;
            _head.tintTimer = 3;
        }

        #region Two Idle
        /// <summary>
        /// The pause is shorter once IsPissed is true: between 60 and 160 updates at first, between
        /// 30 and 60 later.
        /// </summary>
        private void OnStartTwoHandsIdle()
        {
            if (!IsPissed)
                _twoHandsIdleTimer = RNG.NextInt(60, 160);
            else _twoHandsIdleTimer = RNG.NextInt(30, 60);

            _leftHand.ChangeState("Idle", true);
            _rightHand.ChangeState("Idle", true);
            _head.ChangeState("Idle", true);

            // Random animation offsets keep the two hands from bobbing in lockstep.
            _leftHand.animation.Progress = RNG.NextFloat() * 1f;
            _rightHand.animation.Progress = RNG.NextFloat() * 1f;
        }
        int _twoHandsIdleTimer;
        bool _changeToFlipside;
        private void UpdateTwoHandsIdle()
        {
            UpdateIdleHandPosition(_leftHand);
            UpdateIdleHandPosition(_rightHand);

            // A broken mask cuts the pause short and marks the next transition as Flipside instead
            // of an attack.
            if (_maskHP <= 0)
            {
                _twoHandsIdleTimer = 0;
                _changeToFlipside = true;
            }

            // Post-decrement tests the old value, so a timer of 2 fires on the third update.
            // Clearing the flag after ChangeState is fine, because no new state reads it.
            if (_twoHandsIdleTimer-- <= 0)
            {
                if (_changeToFlipside)
                {
                    _stateMachine.ChangeState(ArmadilhaActions.Flipside);
                    _changeToFlipside = false;
                }
                else _stateMachine.ChangeState(_stateRandomizer.GetNextState());
            }
        }

        private void OnFinishTwoHandsIdle()
        {
        }
        #endregion

        #region One Hand Slap
        /// <summary>
        /// Slap timeline: updates 1 to 99 track the hero while descending slowly, then the hand
        /// falls under gravity until it touches solid ground, and the fixed ticks 250, 255 and 300
        /// return it and go back to idle.
        /// </summary>
        int _oneHandSlapTimer;
        float _activeOneHandSlapY;
        private bool _ohsActiveHandHitTheGround;
        private void OnStartOneHandSlap()
        {
            wooshPlayed = false;
            porradaPlayed = false;

            // The hand closer to the hero attacks, and the other keeps idling.
            ActiveHandCloserToHero();

            // The hover starts 40 above the hand's ideal height.
            _activeOneHandSlapY = _activeHand.IdealPosition.Y - 40;

            _inactiveHand.ChangeState("Idle", true);
            _inactiveHand.animation.Progress = RNG.NextFloat() * 1f;

            _activeHand.ChangeState("Slap01", true);

            _oneHandSlapTimer = 0;

            _ohsActiveHandHitTheGround = false;
        }
        private void UpdateOneHandSlap()
        {
            // The inactive hand keeps its idle bob during the whole attack.
            UpdateIdleHandPosition(_inactiveHand);

            _oneHandSlapTimer++;

            if (_oneHandSlapTimer < 100)
            {
                // Follows the hero's X each update. The Y target is then replaced by a value that
                // steps toward itself plus 20, so it keeps creeping by the given step and never
                // settles.
                UpdateHandOverHero(_activeHand, _hero.Position);
                _activeHand.DesiredPosition.Y = _activeOneHandSlapY;
                _activeOneHandSlapY = ExtensionMethods.StepTowards(_activeOneHandSlapY, _activeHand.DesiredPosition.Y + 20, 0.5f);
                _damagingHero = false;
            }
            else if (!_ohsActiveHandHitTheGround)
            {
                // From update 100 the hand drops under gravity and can hurt the hero, with its
                // target pinned to where it already is.
                _activeHand.ApplyGravity = true;
                _damagingHero = true;

                if (!wooshPlayed)
                {
                    SoundManager.PlaySceneSoundFX("Woosh", false);
                    wooshPlayed = true;
                }
                _activeHand.DesiredPosition = _activeHand.Position;

                // Landing is detected by testing the single point at the hand's position against
                // solid tiles.
                var cast = Sandbox.Self.PointCastSolid(_activeHand.Position.ToPoint(), false);
                if (cast)
                {
                    if (!porradaPlayed)
                    {
                        SoundManager.PlaySceneSoundFX("Porrada", false);
                        porradaPlayed = true;
                    }
                    // Snaps the hand to the arena floor, stops the fall, plays the second slap
                    // animation, and turns damage off so a hand resting on the ground is harmless.
                    _activeHand.Position.Y = _wholeArea.Bottom;
                    _activeHand.Velocity = Vector2.Zero;
                    _activeHand.ApplyGravity = false;
                    _activeHand.ChangeState("Slap02", true);
                    _ohsActiveHandHitTheGround = true;
                    SomethingHeavyHitTheGround();
                    _activeHand.SetYPosOnGround(false);
                    _damagingHero = false;

                    CreateImpactSmoke(_activeHand.Position, _activeHand.collisionBounds.Width);
                }
            }
            else
            {
                // These ticks count from the start of the attack, not from the landing: the hand
                // heads back at 250, goes idle at 255, and the boss returns to idle at 300.
                if (_oneHandSlapTimer == 250)
                    _activeHand.DesiredPosition = _activeHand.IdealPosition;
                else if (_oneHandSlapTimer == 255)
                    _activeHand.ChangeState("Idle", true);
                else if (_oneHandSlapTimer == 300)
                    _stateMachine.ChangeState(ArmadilhaActions.TwoHandsIdle);
            }

        }

        private void OnFinishOneHandSlap()
        {
        }
        #endregion

        #region Two Hand Slapp
        /// <summary>
        /// Both hands slap together. The hover lasts 69 updates and steps 0.6 per update, and only
        /// the left hand's ground test decides when both land.
        /// </summary>
        int _twoHandsSlapTimer;
        float _twoHandsSlapY;
        private bool _thsHandHitTheGround;

        private void OnStartTwoHandsSlap()
        {
            wooshPlayed = false;
            porradaPlayed = false;

            // Both hands take their start height from the left hand's ideal height.
            _twoHandsSlapY = _leftHand.IdealPosition.Y - 40;

            _leftHand.ChangeState("Slap01", true);
            _rightHand.ChangeState("Slap01", true);

            _twoHandsSlapTimer = 0;

            _thsHandHitTheGround = false;
        }
        private void UpdateTwoHandsSlap()
        {
            _twoHandsSlapTimer++;

            if (_twoHandsSlapTimer < 70)
            {
                var heroPos = _hero.Position;
                // Keeps the hero X inside both hand areas with an 80 margin. For example, if the
                // hero is at 100 and the lower bound is 200, it becomes 200, the left hand aims at
                // 250 and the right hand at 150.
                heroPos.X = MathHelper.Clamp(heroPos.X, _rightHand.Area.Left + 80, _leftHand.Area.Right - 80);

                UpdateHandOverHero(_leftHand, heroPos, new Vector2(50, 0));
                UpdateHandOverHero(_rightHand, heroPos, new Vector2(-50, 0));

                _leftHand.DesiredPosition.Y = _twoHandsSlapY;
                _rightHand.DesiredPosition.Y = _twoHandsSlapY;
                _twoHandsSlapY = ExtensionMethods.StepTowards(_twoHandsSlapY, _leftHand.DesiredPosition.Y + 20, 0.6f);
                _damagingHero = false;
            }
            else if (!_thsHandHitTheGround)
            {
                if (!wooshPlayed)
                {
                    SoundManager.PlaySceneSoundFX("Woosh", false);
                    wooshPlayed = true;
                }
                _leftHand.ApplyGravity = true;
                _rightHand.ApplyGravity = true;



                // Both targets are pinned to the current positions while gravity pulls the hands
                // down.
                _leftHand.DesiredPosition = _leftHand.Position;
                _rightHand.DesiredPosition = _rightHand.Position;

                _damagingHero = true;
                // Only the left hand's point is tested, so the right hand stops on the same update
                // even if it has not touched anything.
                var cast = Sandbox.Self.PointCastSolid(_leftHand.Position.ToPoint(), false);
                if (cast)
                {
                    if (!porradaPlayed)
                    {
                        SoundManager.PlaySceneSoundFX("Porrada", false);
                        porradaPlayed = true;
                    }
                    _leftHand.Velocity = Vector2.Zero;
                    _leftHand.ApplyGravity = false;
                    _leftHand.ChangeState("Slap02", true);

                    _rightHand.Velocity = Vector2.Zero;
                    _rightHand.ApplyGravity = false;
                    _rightHand.ChangeState("Slap02", true);
                    _thsHandHitTheGround = true;
                    SomethingHeavyHitTheGround();
                    // Both hands are then set on the ground, and a smoke cloud is made under each.
                    _rightHand.SetYPosOnGround(false);
                    _leftHand.SetYPosOnGround(false);
                    _damagingHero = false;

                    CreateImpactSmoke(_leftHand.Position, _leftHand.collisionBounds.Width);
                    CreateImpactSmoke(_rightHand.Position, _rightHand.collisionBounds.Width);
                }
            }
            else
            {
                // The same return ticks as the one-hand slap, counted from the start of the
                // attack.
                if (_twoHandsSlapTimer == 250)
                {
                    _leftHand.DesiredPosition = _leftHand.IdealPosition;
                    _rightHand.DesiredPosition = _rightHand.IdealPosition;
                }
                else if (_twoHandsSlapTimer == 255)
                {
                    _leftHand.ChangeState("Idle", true);
                    _rightHand.ChangeState("Idle", true);
                }
                else if (_twoHandsSlapTimer == 300)
                {
                    _stateMachine.ChangeState(ArmadilhaActions.TwoHandsIdle);
                }
            }
        }
        #endregion

        #region
        private void OnFinishTwoHandsSlap()
        {
        }
        #endregion

        #region Slam
        /// <summary>
        /// Same timeline as the one-hand slap, but the hover ends after 79 updates and the fall
        /// uses 1.5 times gravity. There is no Slap02 animation and no snap to the arena floor.
        /// </summary>
        int _oneHandSlamTimer;
        float _activeOneHandSlamY;
        private bool _ohslamActiveHandHitTheGround;

        private void OnStartOneHandSlam()
        {
            wooshPlayed = false;
            porradaPlayed = false;

            ActiveHandCloserToHero();

            _activeOneHandSlamY = _activeHand.IdealPosition.Y - 40;

            _inactiveHand.ChangeState("Idle", true);
            _inactiveHand.animation.Progress = RNG.NextFloat() * 1f;

            _activeHand.ChangeState("Slam", true);

            _oneHandSlamTimer = 0;

            _ohslamActiveHandHitTheGround = false;
        }
        private void UpdateOneHandSlam()
        {
            UpdateIdleHandPosition(_inactiveHand);

            _oneHandSlamTimer++;

            if (_oneHandSlamTimer < 80)
            {
                UpdateHandOverHero(_activeHand, _hero.Position);
                _activeHand.DesiredPosition.Y = _activeOneHandSlamY;
                _activeOneHandSlamY = ExtensionMethods.StepTowards(_activeOneHandSlamY, _activeHand.DesiredPosition.Y + 20, 0.5f);
                _damagingHero = false;
            }
            else if (!_ohslamActiveHandHitTheGround)
            {
                if (!wooshPlayed)
                {
                    SoundManager.PlaySceneSoundFX("Woosh", false);
                    wooshPlayed = true;
                }
                _activeHand.ApplyGravity = true;
                // The multiplier is set back to 1 on landing, so later falls use normal gravity.
                _activeHand.gravityMultiplier = 1.5f;
                _activeHand.DesiredPosition = _activeHand.Position;
                _damagingHero = true;

                var cast = Sandbox.Self.PointCastSolid(_activeHand.Position.ToPoint(), false);
                if (cast)
                {
                    if (!porradaPlayed)
                    {
                        SoundManager.PlaySceneSoundFX("Porrada", false);
                        porradaPlayed = true;
                    }
                    _activeHand.Velocity = Vector2.Zero;
                    _activeHand.ApplyGravity = false;
                    _ohslamActiveHandHitTheGround = true;
                    _activeHand.gravityMultiplier = 1f;
                    SomethingHeavyHitTheGround();
                    _activeHand.SetYPosOnGround(false);
                    _damagingHero = false;
                    CreateImpactSmoke(_activeHand.Position, _activeHand.collisionBounds.Width);
                }
            }
            else
            {
                if (_oneHandSlamTimer == 250)
                    _activeHand.DesiredPosition = _activeHand.IdealPosition;
                else if (_oneHandSlamTimer == 255)
                    _activeHand.ChangeState("Idle", true);
                else if (_oneHandSlamTimer == 300)
                    _stateMachine.ChangeState(ArmadilhaActions.TwoHandsIdle);
            }
        }
        private void OnFinishOneHandSlam()
        {
        }
        #endregion

        #region Two Hands Slam
        private void OnStartTwoHandsSlam()
        {
        }
        private void UpdateTwoHandsSlam()
        {
        }

        private void OnFinishTwoHandsSlam()
        {
        }
        #endregion

        #region Multiple Slams
        private void OnStartMultipleSlams()
        {
        }
        private void UpdateMultipleSlams()
        {
        }

        private void OnFinishMultipleSlams()
        {
        }
        #endregion

        #region One Hand Clap to Wall
        /// <summary>
        /// Wall-clap timeline: updates 1 to 119 are a wind-up, then the hand slides with growing
        /// speed until it hits a wall, and the timer is reset to 120 at impact so the return ticks
        /// count from there.
        /// </summary>
        private int _ohctwTimer;
        private bool _ohctwCollidedWithWall;
        float _ohctwSlideVelocity;
        Channel _ohctwSlideChannel;
        private void OnStartOneHandClapToWall()
        {
            wooshPlayed = false;
            porradaPlayed = false;

            // Picks the closer hand and then swaps, so the hand farther from the hero does the
            // sliding clap.
            ActiveHandCloserToHero();

            SalaArmadilhaHand temp = _activeHand;
            _activeHand = _inactiveHand;
            _inactiveHand = temp;

            _ohctwTimer = 0;
            _ohctwCollidedWithWall = false;
            // The slide starts at speed 2 and gains 0.1 per update, so after 10 slide updates it
            // moves 3.0 per update and has covered 25.5 in total.
            _ohctwSlideVelocity = 2;

            // A faster steering speed is used during the wind-up; OnFinishOneHandClapToWall sets
            // it back to 0.07.
            _activeHand.DesiredMovementSpeed = 0.095f;
            _activeHand.SetYPosOnGround(true);

            // The target is pulled 100 toward the middle: plus 100 for the left hand and minus 100
            // for the right.
            _activeHand.DesiredPosition.X = _activeHand.IdealPosition.X + ((_activeHand == _leftHand) ? 100 : -100);

        }
        private void UpdateOneHandClapToWall()
        {
            UpdateIdleHandPosition(_inactiveHand);

            _ohctwTimer++;
            if (_ohctwTimer < 120)
            {
                // The clap animation starts 12 updates into the wind-up.
                if (_ohctwTimer == 12)
                    _activeHand.ChangeState("Clap", true);

                // Raises the hand by 7 percent of its distance to the target each update, so it
                // lifts most while it is far from the target.
                _activeHand.Position.Y -= (Vector2.Distance(_activeHand.Position, _activeHand.DesiredPosition)) * 0.07f;
                _damagingHero = false;
            }
            else if (!_ohctwCollidedWithWall)
            {

                // The slide sound is not looped, so it is started again whenever its channel has
                // stopped.
                if (SoundManager.ChannellStopped(_ohctwSlideChannel))
                    _ohctwSlideChannel = SoundManager.PlaySceneSoundFX("Mao deslizando no chao", false);

                _activeHand.DesiredMovementSpeed = 0.07f;
                _ohctwSlideVelocity += 0.1f;
                // Moves the hand by the slide speed and copies the result into the target, so
                // steering does not pull it back. The left hand moves toward lower X and the right
                // hand toward higher X.
                _activeHand.DesiredPosition.X =
                    _activeHand.Position.X += (_activeHand == _leftHand ? -_ohctwSlideVelocity : _ohctwSlideVelocity);

                _damagingHero = true;

                // The wall test uses a point 20 above the hand, so the floor it slides on does not
                // count as a wall.
                var cast = Sandbox.Self.PointCastSolid((_activeHand.Position + new Vector2(0, -20)).ToPoint(), false);
                if (cast)
                {
                    if (!porradaPlayed)
                    {
                        SoundManager.PlaySceneSoundFX("Porrada", false);
                        porradaPlayed = true;
                    }
                    _ohctwSlideChannel.stop();
                    _ohctwCollidedWithWall = true;
                    Sandbox.Self.cameraManager.ShakeCamera(20, 2, false);
                    Core.Controller.VibrateController(15, 15);
                    // Resetting the timer to 120 makes the return happen 90 updates after impact,
                    // at 210, and the boss goes idle at 260.
                    _ohctwTimer = 120;
                    // The left hand is placed at the right part's left edge, and the right hand at
                    // the left part's right edge.
                    _activeHand.Position.X = _activeHand == _leftHand ? _rightPart.Left : _leftPart.Right;
                    _activeHand.DesiredPosition.X = _activeHand.Position.X;
                    _damagingHero = false;
                }
            }
            else
            {
                if (_ohctwTimer == 210)
                {
                    _activeHand.DesiredPosition = _activeHand.IdealPosition;
                    _activeHand.ChangeState("Idle", true);
                }
                else if (_ohctwTimer == 260)
                {
                    _stateMachine.ChangeState(ArmadilhaActions.TwoHandsIdle);
                }
            }
        }

        /// <summary>
        /// Restores the normal steering speed set high in OnStartOneHandClapToWall.
        /// </summary>
        private void OnFinishOneHandClapToWall()
        {
            _activeHand.DesiredMovementSpeed = 0.07f;
        }
        #endregion

        #region Clap
        /// <summary>
        /// Both hands wind up 100 toward the middle, then slide toward lower X (left hand) and
        /// higher X (right hand) until their collision bounds overlap.
        /// </summary>
        private void OnStartClap()
        {
            wooshPlayed = false;
            porradaPlayed = false;

            _clapTimer = 0;

            _leftHand.SetYPosOnGround(true);
            _rightHand.SetYPosOnGround(true);

            _leftHand.DesiredPosition.X = _leftHand.IdealPosition.X + 100;
            _rightHand.DesiredPosition.X = _rightHand.IdealPosition.X - 100;

            _leftHand.DesiredMovementSpeed = 0.095f;
            _rightHand.DesiredMovementSpeed = 0.095f;

            _clapSlideVelocity = 2f;
            _clapCollided = false;

        }
        int _clapTimer;
        float _clapSlideVelocity;
        Channel _clapChannel;
        private bool _clapCollided;
        private void UpdateClap()
        {
            _clapTimer++;
            // The wind-up lasts 119 updates, and both hands start the clap animation at update 12.
            if (_clapTimer < 120)
            {
                if (_clapTimer == 12)
                {
                    _leftHand.ChangeState("Clap", true);
                    _rightHand.ChangeState("Clap", true);
                }
                _leftHand.Position.Y -= (Vector2.Distance(_leftHand.Position, _leftHand.DesiredPosition)) * 0.07f;
                _rightHand.Position.Y -= (Vector2.Distance(_rightHand.Position, _rightHand.DesiredPosition)) * 0.07f;
                _damagingHero = false;
            }
            else if (!_clapCollided)
            {

                // The slide sound is restarted whenever it ends, as in the wall clap.
                if (SoundManager.ChannellStopped(_clapChannel))
                    _clapChannel = SoundManager.PlaySceneSoundFX("Mao deslizando no chao", false);

                _leftHand.DesiredMovementSpeed = 0.07f;
                _rightHand.DesiredMovementSpeed = 0.07f;
                // Both hands share one speed that starts at 2 and grows by 0.1 per update.
                _clapSlideVelocity += 0.1f;
                _leftHand.DesiredPosition.X =
                    _leftHand.Position.X -= _clapSlideVelocity;
                _rightHand.DesiredPosition.X =
                    _rightHand.Position.X += _clapSlideVelocity;

                _damagingHero = true;

                // Impact is the two hands' collision rectangles overlapping, not a wall test.
                if (_leftHand.collisionBounds.Intersects(_rightHand.collisionBounds))
                {
                    if (!porradaPlayed)
                    {
                        SoundManager.PlaySceneSoundFX("Porrada", false);
                        porradaPlayed = true;
                    }
                    _clapChannel.stop();
                    _clapCollided = true;
                    Sandbox.Self.cameraManager.ShakeCamera(20, 2, false);
                    Core.Controller.VibrateController(15, 15);
                    // The timer is reset to 120 so the return ticks at 210 and 260 count from
                    // impact. Each hand is then snapped to an edge of its own area: the left hand
                    // to its left edge, the right hand to its right edge.
                    _clapTimer = 120;
                    _leftHand.Position.X = _leftHand.DesiredPosition.X = _leftHand.Area.Left;
                    _leftHand.DesiredPosition.X = _leftHand.Position.X;
                    _rightHand.Position.X = _rightHand.DesiredPosition.X = _rightHand.Area.Right;
                    _rightHand.DesiredPosition.X = _rightHand.Position.X;
                    _damagingHero = false;
                }
            }
            else
            {
                if (_clapTimer == 210)
                {
                    _leftHand.DesiredPosition = _leftHand.IdealPosition;
                    _rightHand.DesiredPosition = _rightHand.IdealPosition;
                    _leftHand.ChangeState("Idle", true);
                    _rightHand.ChangeState("Idle", true);
                }
                else if (_clapTimer == 260)
                {
                    _stateMachine.ChangeState(ArmadilhaActions.TwoHandsIdle);
                }
            }

        }

        /// <summary>
        /// Restores the normal steering speed on both hands.
        /// </summary>
        private void OnFinishClap()
        {
            _leftHand.DesiredMovementSpeed = 0.07f;
            _rightHand.DesiredMovementSpeed = 0.07f;
        }
        #endregion

        #region One Hand Slam And Slide
        /// <summary>
        /// Combines the slam with a slide. The hand slams by update 80 or so, waits until update
        /// 180, then sets up a slide that starts after update 210 and runs until a wall stops it.
        /// </summary>
        private int _ohsnsTimer;
        float _activeOhsnsY;
        private bool _ohsnsActiveHandHitTheGround;
        private bool _ohsnsToWall;
        private bool _ohsnsSlideToRight;
        float _ohsnsSlideVelocity;
        Channel _ohsnsSlideChannel;
        private void OnStartOneHandSlamAndSlide()
        {
            wooshPlayed = false;
            porradaPlayed = false;

            ActiveHandCloserToHero();

            _activeOhsnsY = _activeHand.IdealPosition.Y - 40;

            _inactiveHand.ChangeState("Idle", true);
            _inactiveHand.animation.Progress = RNG.NextFloat() * 1f;

            _activeHand.ChangeState("Slam", true);

            _ohsnsTimer = 0;

            _ohsnsActiveHandHitTheGround = false;
        }
        private void UpdateOneHandSlamAndSlide()
        {
            UpdateIdleHandPosition(_inactiveHand);

            _ohsnsTimer++;

            if (_ohsnsTimer < 80)
            {
                UpdateHandOverHero(_activeHand, _hero.Position);
                _activeHand.DesiredPosition.Y = _activeOhsnsY;
                _activeOhsnsY = ExtensionMethods.StepTowards(_activeOhsnsY, _activeHand.DesiredPosition.Y + 20, 0.5f);
                _damagingHero = false;
            }
            else if (!_ohsnsActiveHandHitTheGround)
            {
                if (!wooshPlayed)
                {
                    SoundManager.PlaySceneSoundFX("Woosh", false);
                    wooshPlayed = true;
                }
                _activeHand.ApplyGravity = true;
                _activeHand.gravityMultiplier = 1.5f;
                _activeHand.DesiredPosition = _activeHand.Position;
                _damagingHero = true;

                var cast = Sandbox.Self.PointCastSolid(_activeHand.Position.ToPoint(), false);
                if (cast)
                {
                    if (!porradaPlayed)
                    {
                        SoundManager.PlaySceneSoundFX("Porrada", false);
                        porradaPlayed = true;
                    }
                    _damagingHero = false;
                    _activeHand.Velocity = Vector2.Zero;
                    _activeHand.ApplyGravity = false;
                    _ohsnsActiveHandHitTheGround = true;
                    _activeHand.gravityMultiplier = 1f;
                    SomethingHeavyHitTheGround();
                    _activeHand.SetYPosOnGround(false);
                    CreateImpactSmoke(_activeHand.Position, _activeHand.collisionBounds.Width);
                }
            }
            else
            {
                if (_ohsnsTimer == 180)
                {
                    wooshPlayed = false;
                    porradaPlayed = false;
                    _activeHand.ChangeState("Clap", true);
                    _ohsnsToWall = false;
                    // When the hand is at a greater X than the hero, _ohsnsSlideToRight is true,
                    // the hand is mirrored, and the speed is minus 2, so it slides toward lower X,
                    // in the hero's direction.
                    _ohsnsSlideToRight = _activeHand.Position.X > _hero.Position.X;
                    _activeHand.flipHorizontal = _ohsnsSlideToRight;
                    // Lifts the hand 5 and pins its target Y there before the slide starts.
                    _activeHand.Position.Y -= 5;
                    _activeHand.DesiredPosition.Y = _activeHand.Position.Y;
                    _ohsnsSlideVelocity = _ohsnsSlideToRight ? -2 : 2;
                    _damagingHero = false;
                }
                else if (!_ohsnsToWall && _ohsnsTimer > 210)
                {

                    if (SoundManager.ChannellStopped(_ohsnsSlideChannel))
                        _ohsnsSlideChannel = SoundManager.PlaySceneSoundFX("Mao deslizando no chao", false);

                    // The speed grows by 0.1 per update in the slide direction, and the target X
                    // follows the hand so steering does not resist.
                    _ohsnsSlideVelocity += _ohsnsSlideToRight ? -0.1f : 0.1f;
                    _activeHand.DesiredPosition.X = _activeHand.Position.X += _ohsnsSlideVelocity;
                    _damagingHero = true;
                    var cast = Sandbox.Self.PointCastSolid((_activeHand.Position + new Vector2(0, -20)).ToPoint(), false);
                    if (cast)
                    {
                        if (!porradaPlayed)
                        {
                            SoundManager.PlaySceneSoundFX("Porrada", false);
                            porradaPlayed = true;
                        }
                        _ohsnsSlideChannel.stop();
                        _ohsnsToWall = true;
                        Sandbox.Self.cameraManager.ShakeCamera(20, 2, false);
                        Core.Controller.VibrateController(15, 15);
                        // After the wall hit the timer goes back to 210, so the boss returns to
                        // idle 50 updates later, at 260.
                        _ohsnsTimer = 210;
                        _activeHand.Position.X = _ohsnsSlideToRight ? _rightPart.Left : _leftPart.Right;
                        _activeHand.DesiredPosition.X = _activeHand.Position.X;
                        _damagingHero = false;
                    }
                }
                else if (_ohsnsToWall && _ohsnsTimer == 260)
                {
                    // ChangeState runs OnFinishOneHandSlamAndSlide, restoring the flip, before the
                    // hand's idle animation is set.
                    _stateMachine.ChangeState(ArmadilhaActions.TwoHandsIdle);
                    _activeHand.ChangeState("Idle", true);
                }
            }
        }

        /// <summary>
        /// Restores the flip rule from Initialize: mirrored for the left hand, normal for the
        /// right.
        /// </summary>
        private void OnFinishOneHandSlamAndSlide()
        {
            _activeHand.flipHorizontal = _activeHand == _leftHand;
        }
        #endregion

        #region CreateBee
        private void OnStartCreateBee()
        {
        }
        private void UpdateCreateBee()
        {
        }

        private void OnFinishCreateBee()
        {
        }
        #endregion

        #region Flipside
        /// <summary>
        /// Breaks the mask: the head switches animation, eleven part particles are spawned at fixed
        /// scene coordinates, and the crystal is created at _crystalPos.
        /// </summary>
        private void OnStartFlipside()
        {
            _head.ChangeState("Flipside", true);

            //Cria todas as partes que voam da cabeça
            Sandbox.Self.AddObject(new SalaArmadilhaHeadParticle(new Vector2(414, 208), "salaarmadilha_parte_olho"));
            Sandbox.Self.AddObject(new SalaArmadilhaHeadParticle(new Vector2(448, 248), "salaarmadilha_parte_olho"));
            Sandbox.Self.AddObject(new SalaArmadilhaHeadParticle(new Vector2(412, 286), "salaarmadilha_parte_queixoesq"));
            Sandbox.Self.AddObject(new SalaArmadilhaHeadParticle(new Vector2(452, 287), "salaarmadilha_parte_queixodir"));
            Sandbox.Self.AddObject(new SalaArmadilhaHeadParticle(new Vector2(408, 235), "salaarmadilha_parte_temporaesq"));
            Sandbox.Self.AddObject(new SalaArmadilhaHeadParticle(new Vector2(456, 236), "salaarmadilha_parte_temporadir"));
            Sandbox.Self.AddObject(new SalaArmadilhaHeadParticle(new Vector2(409, 265), "salaarmadilha_parte_bochechaesq"));
            Sandbox.Self.AddObject(new SalaArmadilhaHeadParticle(new Vector2(456, 265), "salaarmadilha_parte_bochechadir"));
            Sandbox.Self.AddObject(new SalaArmadilhaHeadParticle(new Vector2(432, 290), "salaarmadilha_parte_queixo"));
            Sandbox.Self.AddObject(new SalaArmadilhaHeadParticle(new Vector2(432, 266), "salaarmadilha_parte_nariz"));
            Sandbox.Self.AddObject(new SalaArmadilhaHeadParticle(new Vector2(432, 234), "salaarmadilha_parte_testa"));

            _crystal = new SalaArmadilhaHeadCrystal(_crystalPos, this);
            Sandbox.Self.AddObject(_crystal);
            SoundManager.PlaySceneSoundFX("Mascara quebrando", false);
            // The boss stays exposed for between 500 and 600 updates.
            _flipsideDuration = RNG.NextInt(500, 600);
        }
        int _flipsideDuration;
        private void UpdateFlipside()
        {
            // Leaves early when HP reaches zero, so Recover can start the death path.
            if (_flipsideDuration-- <= 0 || _HP <= 0)
                _stateMachine.ChangeState(ArmadilhaActions.Recover);
        }

        private void OnFinishFlipside()
        {

        }
        #endregion

        #region Recover
        /// <summary>
        /// The resting point the crystal is pulled back to during Recover.
        /// </summary>
        Vector2 _crystalPos = new Vector2(432, 253);
        SalaArmadilhaHeadCrystal _crystal;
        bool _changedHeadAnimation;
        /// <summary>
        /// The crystal's alpha is set to 2, and UpdateRecover waits for it to fall below 1.35
        /// before starting the head's recover animation.
        /// </summary>
        private void OnStartRecover()
        {
            _changedHeadAnimation = false;
            _crystal.animation.alpha = 2;
        }
        private void UpdateRecover()
        {
            // While recovering, the crystal cannot be knocked back or hooked.
            _crystal.CanBeKnockedBack = false;
            _crystal.isHookable = false;
            // Closes 15 percent of the gap each update: from 100 away it takes 25 updates to get
            // under 2.
            _crystal.Position = Vector2.Lerp(_crystal.Position, _crystalPos, 0.15f);

            // At zero HP the boss goes to Dead once the head animation time passes 2000, instead
            // of recovering.
            if (_HP <= 0 && _head.animation.Time > 2000)
            {
                _stateMachine.ChangeState(ArmadilhaActions.Dead);
            }
            else
            {
                if (Vector2.Distance(_crystalPos, _crystal.Position) < 2)
                {
                    // Called on every update while the crystal is near its resting point; the
                    // one-shot flag keeps the head animation from restarting.
                    _crystal.Disapear();
                    if (!_changedHeadAnimation && _crystal.animation.alpha < 1.35f)
                    {
                        _changedHeadAnimation = true;
                        _head.ChangeState("Recover", true);
                    }
                }
            }
        }

        /// <summary>
        /// Recomputes the mask counter from the current life ratio, so a boss under half life
        /// returns with 16 mask hits.
        /// </summary>
        public void RecoverAnimationEnded()
        {
            VerifyMaskHP();
            _stateMachine.ChangeState(ArmadilhaActions.TwoHandsIdle);
        }

        private void OnFinishRecover()
        {
        }
        #endregion

        #region Dead
        /// <summary>
        /// Stops the stage timer and unloops the boss music after jumping it to 51200 ms. It
        /// schedules EndFight 480 units later and grants achievement 13.
        /// </summary>
        private void OnStartDead()
        {
            _head.ChangeState("Death", true);
            StageTimeCounter.StopTime();
            _head.bossMusic.setMode(MODE.LOOP_OFF);
            _head.bossMusic.setPosition(51200, TIMEUNIT.MS);
            ActionTimer at = new ActionTimer(480, EndFight, false);
            AchievementSystem.Achieve(13);
        }
        /// <summary>
        /// Removes the parts, grants the Steam no-damage achievement if the flag survived,
        /// schedules ChangeLevel 300 units later, and covers the screen with sparkles.
        /// </summary>
        private void EndFight()
        {
            _leftHand.kill = true;
            _rightHand.kill = true;
            _head.kill = true;

            if (CanRecieveAchievement)
                SteamManager.ToggleAchievement("NO_DAMAGE_MINIBOSS4");

            ActionTimer chagetoBP = new ActionTimer(300, ChangeLevel, false);
            kill = true;
            Sandbox.Self.AddObject(new ScreenFlash(120, 0.025f));

            var cameraArea = Sandbox.Self.camera.GetCameraBounds();
            // Moves the area top up by 300 and grows the height by 150, so the bottom ends 150
            // above the camera's bottom. For example, Y 0 and height 360 become Y -300 and height
            // 510.
            cameraArea.Y -= 300; cameraArea.Height += 150;

            for (int i = 0; i < 300; i++)
            {
                Vector2 particlePos = RNG.NextVector2(cameraArea);
                // Each sparkle gets a random numbered texture, a random position in that area, and
                // a random downward speed, and goes to a random particle layer.
                AnimatedParticle ap = new AnimatedParticle(Loader.LoadTexture("Particles/sparkle" + RNG.NextInt(1, 4), Loader.ContentGroup.LEVEL),
                    particlePos, 2, 6, LoopType.InfiniteLoop);
                ap.alpha = 2.8f;
                ap.alphaDecay = 0.01f;
                ap.velocity.Y = RNG.NextFloat(0.65f, 2);

                Sandbox.Self.particleLayers[RNG.NextInt(0, 4)].AddSimpleParticle(ap);
            }
        }
        /// <summary>
        /// Marks this world's miniboss as beaten, for example Miniboss4Beaten in world 4, sets
        /// minibossKilled, and saves. It then sends the game to stage 3 of world 4 at checkpoint 2.
        /// </summary>
        private void ChangeLevel()
        {
            Sandbox.Self.nextWorld = Sandbox.Self.currentWorld;
            Save.StageSave.saveInfo.globalSwitches.SetSwitch(string.Format("Miniboss{0}Beaten", Sandbox.Self.currentWorld), true);
            Save.StageSave.saveInfo.globalSwitches.SetSwitch("minibossKilled", true);
            Save.CurrentSave = Save.StageSave;
            Save.SaveGame();

            Sandbox.Self.nextStage = 3;
            Sandbox.Self.nextWorld = 4;
            Sandbox.Self.checkPoint = 2;
            Sandbox.Self.changingStage = true;
            Sandbox.Self.drawAlpha = -6f;
        }
        /// <summary>
        /// Keeps the hands bobbing during the death animation and keeps fading the crystal; the
        /// null-conditional call skips this if no crystal exists.
        /// </summary>
        private void UpdateDead()
        {
            UpdateIdleHandPosition(_leftHand);
            UpdateIdleHandPosition(_rightHand);
            _crystal?.Disapear();
        }

        private void OnFinishDead()
        {
        }
        #endregion

        #region Funções Auxiliares

        /// <summary>
        /// Orienta a mão para o herói
        /// </summary>
        /// <param name="hand">A mão da vez</param>
        /// <param name="heroPos">A posição do herói</param>
        /// <param name="offset">Offset que a mão deve ficar do herói</param>
        private void UpdateHandOverHero(SalaArmadilhaHand hand, Vector2 heroPos, Vector2? offset = null)
        {
            hand.DesiredPosition = new Vector2(heroPos.X, hand.IdealPosition.Y);
            if (offset != null)
                hand.DesiredPosition += offset.Value;
        }

        /// <summary>
        /// The left hand uses sine and the right hand cosine with amplitude 5, so they bob a
        /// quarter cycle apart. At phase 0 the left hand is at its ideal height and the right hand
        /// is 5 below it in Y.
        /// </summary>
        private void UpdateIdleHandPosition(SalaArmadilhaHand hand)
        {
            if (hand == _leftHand)
                hand.DesiredPosition = hand.IdealPosition + new Vector2(0, (float)Math.Sin(twoHandsIdleVariation) * 5f);
            else hand.DesiredPosition = hand.IdealPosition + new Vector2(0, (float)Math.Cos(twoHandsIdleVariation) * 5f);
        }

        /// <summary>
        /// Compares straight-line distances to the hero; on a tie the right hand becomes active.
        /// </summary>
        private void ActiveHandCloserToHero()
        {
            float leftHandDistance = Vector2.Distance(_leftHand.Position, _hero.Position);
            float rightHandDistance = Vector2.Distance(_rightHand.Position, _hero.Position);

            _activeHand = leftHandDistance < rightHandDistance ? _leftHand : _rightHand;
            _inactiveHand = leftHandDistance < rightHandDistance ? _rightHand : _leftHand;
        }

        /// <summary>
        /// Faz coisas legas quando algo bate no chão
        /// </summary>
        private void SomethingHeavyHitTheGround()
        {
            Sandbox.Self.cameraManager.ShakeCamera(20, 2, false);
            Core.Controller.VibrateController(30, 30);
            if (_hero.OnGround && _hero.currentState.name != "hurt" && _hero.Velocity.Y >= 0)
                _hero.Velocity.Y = -2.4f;
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            base.Draw(spriteBatch);
        }

        #endregion

        /// <summary>
        /// HP has no lower bound here; Flipside and Recover test for zero or less.
        /// </summary>
        internal void Damage()
        {
            _HP--;
            _head.tintTimer = 5;
            _leftHand.tintTimer = 3;
            _rightHand.tintTimer = 3;
        }

        public Texture2D LoadHealthBarTexture()
        {
            return Loader.LoadLanguageDependentTexture("Hud/HealthBar/HP_boss_sala", Loader.ContentGroup.LEVEL);
        }

        /// <summary>
        /// Gives the health bar the same ratio as LifeRatio.
        /// </summary>
        public float GetHealthRatio()
        {
            return LifeRatio;
        }


        public bool IsDead()
        {
            return _defeated;
        }

        /// <summary>
        /// Called with a hurt rectangle and deals 4 damage with knockback only while an attack
        /// phase has _damagingHero set. A hit that lands cancels the no-damage achievement.
        /// </summary>
        internal void VerifyDHeroDamage(Rectangle hurtBounds)
        {
            if (_damagingHero)
            {
                var dmgMultiplier = 1f;
                var success = Sandbox.Self.hero.Hurt(4, hurtBounds, knockback: true, ignoreShield: false, knockbackFactor: dmgMultiplier);
                if (success)
                {
                    CanRecieveAchievement = false;
                }
            }
        }
    }
}
