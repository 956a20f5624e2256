/*
 * Runs a boss enemy as a state machine whose state names are also Spriter animation names. The
 * constructor loads the animation, shader and sounds and binds an update, start and finish handler
 * to each state, and ChangeState switches the handler and the animation together. While Idle, a
 * timer counts down; then DecideNextAction alternates between a weighted random movement (a dash,
 * a straight jump, or a Bezier leap between four arena spots) and a weighted random attack
 * (lightning, wave leap, orb or bite). More options are registered once health drops to 60%.
 * Actions lead back to Idle, while Hurt, the Morte callbacks and ChangeLevel handle damage, death,
 * rewards and leaving the stage.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using static MelneTia.Core.Animation;
using MelneTia.Core.Utils;
using MelneTia.Engine;
using MelneTia.Engine.Core;
using MelneTia.Engine.Core.Particles;
using MelneTia.Engine.Utils;
using MelneTia.HUD;
using MelneTia.Objects.Bosses;
using MelneTia.Objects.Enemies;
using MelneTia.Objects.GameObjects;
using MelneTia.Scenes;
using MelneTia.src.Engine;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SpriterDotNet;
using SpriterDotNet.MonoGame;
using SpriterDotNet.MonoGame.Sprites;
using SpriterDotNet.Providers;


namespace MelneTia.Objects
{
    // ReSharper disable once InconsistentNaming
    internal class GoblinBoss : Enemy, IHealthBar
    {
        /// <summary>
        /// Base dash speed in units per update. OnStartDash takes the magnitude from here or from
        /// DashVelocityPissed and makes it negative when the goblin starts from a right-side
        /// position, so it runs leftward.
        /// </summary>
        private readonly int DashVelocity = 5;
        private readonly int DashVelocityPissed = 6;

        /// <summary>
        /// Static, so it outlives the instance. The constructor sets it to true for each new fight,
        /// VerifyHurtHero clears it on any landed hit, and OnFinishMorte reads it to decide the
        /// no-damage Steam achievement.
        /// </summary>
        public static bool CanRecieveAchievement;


        enum GoblinActions
        {
            Attack,
            Movement
        }

        enum GoblinAttacks
        {
            SummonRandomThunderbolts,
            DashWithAWave,
            SummonWizorb,
            Bite
        }

        enum GoblinMovements
        {
            Dash,
            JumpAcrossToUpper,
            JumpAcrossToLower,
            ToLower,
            ToUpper
        }

        enum GoblinPositions
        {
            UpperLeft,
            UpperRight,
            LowerLeft,
            LowerRight
        }


        /// <summary>
        /// Logical spot of the goblin, read instead of Position when choosing dash direction, jump
        /// validity and Bezier route. Jumps and Bezier leaps set it when the move begins; dashes
        /// set it only on arrival.
        /// </summary>
        GoblinPositions _currentPosition = GoblinPositions.LowerRight;
        GoblinMovements _currentGoblinMovement;
        GoblinAttacks _currentGoblinAttack;
        GoblinActions _currentAction;

        /// <summary>
        /// The movement and attack randomizers start empty. VerifyMoveRegistry fills them on the
        /// first Idle start and again once IsPissed first holds, so GetNextState is only called
        /// after at least one Idle start.
        /// </summary>
        WeightedStateRandomizer<GoblinMovements> _movementStateRandomizer;
        WeightedStateRandomizer<GoblinAttacks> _attackStateRandomizer;

        private ShadedMonoGameAnimator animation;
        private Rectangle _hurtBounds;
        private EffectParameter _tintEffectColor;


        private BossHealthBar _bossHealthBar;
        private Hero _hero;

        private Effect _redSkin;
        /// <summary>
        /// Draw clears and rebuilds this list each frame. The two parameters below are cached
        /// handles into the _redSkin shader, so setting them changes what the next DrawShaded uses.
        /// </summary>
        private readonly List<Effect> _effectList = new List<Effect>();
        private readonly EffectParameter _effectFactor;
        private readonly EffectParameter _effectAddedBrightness;

        /// <summary>
        /// Strength of the red recolour. VerifyIsPissed moves it up to 1.3 only while IsPissed, and
        /// Draw feeds it to the shader factor and brightness.
        /// </summary>
        private float _colorizeFactor;
        private LightningManager _lightningManager;
        private Rectangle _arena;
        /// <summary>
        /// Marker rectangles read in Initialize. A dash ends when collisionBounds touches the far
        /// side's part, and lightning spawns across _arena.
        /// </summary>
        private Rectangle _leftPart;
        private Rectangle _rightPart;
        private Rectangle _lowerPart;
        private List<InvisibleWall> _platforms;

        /// <summary>
        /// Each curve runs from its left end at parameter 0 to its right end at 1. VerifyJumpBezier
        /// travels one forward or backward depending on the starting side, so four curves cover
        /// eight cross-arena leaps.
        /// </summary>
        private DragableBezier _lowleftToLowRight,
            _highleftToHighRight,
            _highLeftToLowRight,
            _lowLeftToHighRight;


        public FMOD.Channel bossMusic;


        /// <summary>
        /// The base is given null for both arguments because this class builds its own animation,
        /// states and collision from the Spriter file rather than through the base type.
        /// </summary>
        public GoblinBoss()
            : base(null, null)
        {
            // The scml text is parsed once, and Entities[0] becomes the animator. Textures and
            // sounds must be registered on the provider factory before the animator is built from
            // it.
            var reader = new StreamReader("Content/Enemies/DLC_MINIBOSS/xamagoblin/xamagoblin_frames.scml");
            Spriter spriter = SpriterReader.Default.Read(reader.ReadToEnd());

            var providerFactory = new DefaultProviderFactory<ISprite, string>(new Config());
            RegisterTextures(spriter, "Enemies/DLC_MINIBOSS/xamagoblin", providerFactory);

            animation = new ShadedMonoGameAnimator(spriter.Entities[0], providerFactory);
            animation.Position = Position;
            animation.DrawOffset.Y = 1f;

            // The shader is set up once with a fixed pink tint and a six-colour table. Only factor
            // and addedBrightness change later, each frame in Draw.
            _redSkin = Loader.Load<Effect>("Shaders/Gorillize", Loader.ContentGroup.LEVEL);
            _redSkin.Parameters["tintColor"].SetValue(new Color(255, 131, 131).ToVector4());
            _redSkin.Parameters["colors"].SetValue(InitializeColors());
            _effectFactor = _redSkin.Parameters["factor"];
            _effectAddedBrightness = _redSkin.Parameters["addedBrightness"];

            _tintEffectColor = ShaderManager.tintEffect.Parameters["tintColor"];

            _lightningManager = new LightningManager();

            _attackStateRandomizer = new WeightedStateRandomizer<GoblinAttacks>();
            _movementStateRandomizer = new WeightedStateRandomizer<GoblinMovements>();

            // Every state name here is also played as an animation by ChangeState, so each needs a
            // matching animation in the scml. Hurt reuses the Idle update and callbacks, and both
            // Bezier rise/fall pairs and the air-charge states share UpdateJumpBezier.
            AddState("Hurt", UpdateIdle);
            AddState("Dash", UpdateDash);
            AddState("Bite", UpdateBite);
            AddState("AirChargeStrike", UpdateJumpBezier);
            AddState("AirCharge", UpdateJumpBezier);
            AddState("ChargeGroundStrike", UpdateChargeGround);
            AddState("ChargeGround", UpdateChargeGround);
            AddState("ChargeGroundWizorb", UpdateChargeGroundWizorb);
            AddState("JumpLand", UpdateJumpLand);
            AddState("Fall", UpdateJump);
            AddState("Rise", UpdateJump);
            AddState("FallBezier", UpdateJumpBezier);
            AddState("RiseBezier", UpdateJumpBezier);
            AddState("Idle", UpdateIdle);
            AddState("Windup", UpdateWindup);
            AddState("Morte", UpdateMorte);

            // Start callbacks run when the animator begins the named animation. The finish
            // callbacks below are where most states return to Idle; Dash and the jump states
            // instead leave from their update handlers.
            animation.AddStartCallback("Hurt", OnStartIdle);
            animation.AddStartCallback("Dash", OnStartDash);
            animation.AddStartCallback("Bite", OnStartBite);
            animation.AddStartCallback("AirChargeStrike", OnStartJumpBezier);
            animation.AddStartCallback("AirCharge", OnStartJumpBezier);
            animation.AddStartCallback("ChargeGroundStrike", OnStartChargeGround);
            animation.AddStartCallback("ChargeGround", OnStartChargeGround);
            animation.AddStartCallback("ChargeGroundWizorb", OnStartChargeGroundWizorb);
            animation.AddStartCallback("JumpLand", OnStartJumpLand);
            animation.AddStartCallback("Fall", OnStartJump);
            animation.AddStartCallback("Rise", OnStartJump);
            animation.AddStartCallback("FallBezier", OnStartJumpBezier);
            animation.AddStartCallback("RiseBezier", OnStartJumpBezier);
            animation.AddStartCallback("Idle", OnStartIdle);
            animation.AddStartCallback("Windup", OnStartWindup);
            animation.AddStartCallback("Morte", OnStartMorte);

            animation.AddFinishCallback("Hurt", OnFinishIdle);
            animation.AddFinishCallback("Dash", OnFinishDash);
            animation.AddFinishCallback("Bite", OnFinishBite);
            animation.AddFinishCallback("AirChargeStrike", OnFinishJumpBezier);
            animation.AddFinishCallback("AirCharge", OnFinishJumpBezier);
            animation.AddFinishCallback("ChargeGroundStrike", OnFinishChargeGround);
            animation.AddFinishCallback("ChargeGround", OnFinishChargeGround);
            animation.AddFinishCallback("ChargeGroundWizorb", OnFinishChargeGroundWizorb);
            animation.AddFinishCallback("JumpLand", OnFinishJumpLand);
            animation.AddFinishCallback("Fall", OnFinishJump);
            animation.AddFinishCallback("Rise", OnFinishJump);
            animation.AddFinishCallback("FallBezier", OnFinishJumpBezier);
            animation.AddFinishCallback("RiseBezier", OnFinishJumpBezier);
            animation.AddFinishCallback("Idle", OnFinishIdle);
            animation.AddFinishCallback("Windup", OnFinishWindup);
            animation.AddFinishCallback("Morte", OnFinishMorte);

            collidesWithSolid = true;
            ignoresSemiSolid = false;
            isSolid = false;

            // The fight opens with the orb attack. OnStartChargeGroundWizorb resets
            // _spawnedWizOrb, so one orb appears once the animation exposes charge_point, and the
            // finish callback then enters Idle for the first time.
            ChangeState("ChargeGroundWizorb", true);

            // Health is counted in single hits, because Hurt forces each hit to one point, and
            // LifeRatio divides by MAXHP.
            HP = 49;
            MAXHP = 50;

            // The bar reads this boss through IHealthBar (LoadHealthBarTexture and GetHealthRatio)
            // once it is in the HUD's part list.
            _bossHealthBar = new BossHealthBar(this);
            Sandbox.Self.hud.hudParts.Add(_bossHealthBar);

            //audio
            SoundManager.CreateSound("bossTheme", "Content/Music/All/miniboss.ogg",
                          FMOD.MODE.LOOP_NORMAL | FMOD.MODE._2D);
            // Names registered here are the keys passed to PlaySceneSoundFX later. The numbered
            // laugh, bite and damage clips are chosen by appending a random number to the prefix,
            // so those random ranges have to stay inside the numbers registered here.
            SoundManager.CreateSound("Bola disparo", "Content/Enemies/DLC_MINIBOSS/xamagoblin/Sound/Bola disparo.wav",
                          FMOD.MODE.LOOP_OFF | FMOD.MODE._2D);
            SoundManager.CreateSound("Dano 1", "Content/Enemies/DLC_MINIBOSS/xamagoblin/Sound/Dano 1.wav",
                          FMOD.MODE.LOOP_OFF | FMOD.MODE._2D);
            SoundManager.CreateSound("Dano 2", "Content/Enemies/DLC_MINIBOSS/xamagoblin/Sound/Dano 2.wav",
                          FMOD.MODE.LOOP_OFF | FMOD.MODE._2D);
            SoundManager.CreateSound("Dano 3", "Content/Enemies/DLC_MINIBOSS/xamagoblin/Sound/Dano 3.wav",
                          FMOD.MODE.LOOP_OFF | FMOD.MODE._2D);
            SoundManager.CreateSound("Dano 4", "Content/Enemies/DLC_MINIBOSS/xamagoblin/Sound/Dano 4.wav",
                          FMOD.MODE.LOOP_OFF | FMOD.MODE._2D);
            SoundManager.CreateSound("Dano 5", "Content/Enemies/DLC_MINIBOSS/xamagoblin/Sound/Dano 5.wav",
                          FMOD.MODE.LOOP_OFF | FMOD.MODE._2D);
            SoundManager.CreateSound("Dash", "Content/Enemies/DLC_MINIBOSS/xamagoblin/Sound/Dash.wav",
                          FMOD.MODE.LOOP_OFF | FMOD.MODE._2D);
            SoundManager.CreateSound("Lightining", "Content/Enemies/DLC_MINIBOSS/xamagoblin/Sound/Lightining.wav",
                          FMOD.MODE.LOOP_OFF | FMOD.MODE._2D);
            SoundManager.CreateSound("Mordida 1", "Content/Enemies/DLC_MINIBOSS/xamagoblin/Sound/Mordida 1.wav",
                          FMOD.MODE.LOOP_OFF | FMOD.MODE._2D);
            SoundManager.CreateSound("Mordida 2", "Content/Enemies/DLC_MINIBOSS/xamagoblin/Sound/Mordida 2.wav",
                          FMOD.MODE.LOOP_OFF | FMOD.MODE._2D);
            SoundManager.CreateSound("Mordida 3", "Content/Enemies/DLC_MINIBOSS/xamagoblin/Sound/Mordida 3.wav",
                          FMOD.MODE.LOOP_OFF | FMOD.MODE._2D);
            SoundManager.CreateSound("Mordida 4", "Content/Enemies/DLC_MINIBOSS/xamagoblin/Sound/Mordida 4.wav",
                          FMOD.MODE.LOOP_OFF | FMOD.MODE._2D);
            SoundManager.CreateSound("Mordida 5", "Content/Enemies/DLC_MINIBOSS/xamagoblin/Sound/Mordida 5.wav",
                          FMOD.MODE.LOOP_OFF | FMOD.MODE._2D);
            SoundManager.CreateSound("Mordida 6", "Content/Enemies/DLC_MINIBOSS/xamagoblin/Sound/Mordida 6.wav",
                          FMOD.MODE.LOOP_OFF | FMOD.MODE._2D);
            SoundManager.CreateSound("Power up bola", "Content/Enemies/DLC_MINIBOSS/xamagoblin/Sound/Power up bola.wav",
                          FMOD.MODE.LOOP_OFF | FMOD.MODE._2D);
            SoundManager.CreateSound("Powerup lighting",
                          "Content/Enemies/DLC_MINIBOSS/xamagoblin/Sound/Powerup lighting.wav",
                          FMOD.MODE.LOOP_OFF | FMOD.MODE._2D);
            SoundManager.CreateSound("Risada 1", "Content/Enemies/DLC_MINIBOSS/xamagoblin/Sound/Risada 1.wav",
                          FMOD.MODE.LOOP_OFF | FMOD.MODE._2D);
            SoundManager.CreateSound("Risada 2", "Content/Enemies/DLC_MINIBOSS/xamagoblin/Sound/Risada 2.wav",
                          FMOD.MODE.LOOP_OFF | FMOD.MODE._2D);
            SoundManager.CreateSound("Risada 3", "Content/Enemies/DLC_MINIBOSS/xamagoblin/Sound/Risada 3.wav",
                          FMOD.MODE.LOOP_OFF | FMOD.MODE._2D);

            // Reset for each new boss, since the flag is static and a previous fight may have
            // cleared it.
            CanRecieveAchievement = true;
        }


        /// <summary>
        /// The scene must already hold CustomMarker objects named Arena, LeftPart, RightPart and
        /// LowerPart and Pathway objects with the four route names. LINQ First throws
        /// InvalidOperationException when a name is absent.
        /// </summary>
        public override void Initialize()
        {
            _hero = Sandbox.Self.hero;
            List<CustomMarker> markers = Sandbox.Self.GetObjects<CustomMarker>();
            _arena = markers.Where(cm => cm.name == "Arena").First().area;
            _leftPart = markers.Where(cm => cm.name == "LeftPart").First().area;
            _rightPart = markers.Where(cm => cm.name == "RightPart").First().area;
            _lowerPart = markers.Where(cm => cm.name == "LowerPart").First().area;
            // Every InvisibleWall in the scene is taken as a platform and toggled together by
            // EnablePlatforms.
            _platforms = Sandbox.Self.GetObjects<InvisibleWall>();

            List<Pathway> points = Sandbox.Self.GetObjects<Pathway>();

            // Each Pathway's point list becomes a draggable Bezier curve that UpdateJumpBezier
            // samples with getPosition.
            _lowleftToLowRight = new DragableBezier(
            points.Where(pw => (pw.name == "LowLeftToLowRight")).First()
                .PointList, .015f);
            _highleftToHighRight = new DragableBezier(
            points.Where(pw => (pw.name == "HighLeftToHighRight")).First()
                .PointList, .015f);
            _highLeftToLowRight = new DragableBezier(points.Where(pw => (pw.name == "HighLeftToLowRight")).First()
                .PointList, .015f);
            _lowLeftToHighRight = new DragableBezier(points.Where(pw => (pw.name == "LowLeftToHighRight")).First()
                .PointList, .015f);

            // Music starts here rather than in the constructor, before base.Initialize runs.
            InitMusic();

            base.Initialize();
        }


        /// <summary>
        /// The RGBA byte values are divided by 255 into the 0–1 range the shader's Vector4 array
        /// expects.
        /// </summary>
        private static Vector4[] InitializeColors()
        {
            var color = new Vector4[6];
            color[0] = new Vector4(157, 169, 97, 255)/255f;
            color[1] = new Vector4(204, 216, 134, 255)/255f;
            color[2] = new Vector4(102, 110, 55, 255)/255f;
            color[3] = new Vector4(115, 189, 94, 255)/255f;
            color[4] = new Vector4(60, 136, 70, 255)/255f;
            color[5] = new Vector4(19, 100, 80, 255)/255f;
            return color;
        }


        public void InitMusic()
        {
            // The theme loops between 12800 ms and 51200 ms. OnStartMorte later turns looping off
            // and seeks to 51200, so the part after the loop only plays on death.
            SoundManager.soundList["bossTheme"].setLoopPoints(12800, FMOD.TIMEUNIT.MS, 51200,
                                                  FMOD.TIMEUNIT.MS);
            bossMusic = SoundManager.PlaySound("bossTheme", false, ChannelGroupManager.SceneMusic);
            bossMusic.setVolume(0.6f);
        }

        /// <summary>
        /// Walks every file in every Spriter folder. Sound entries become FMOD sounds keyed by
        /// their file name, and all others are loaded as textures. A null texture is skipped, which
        /// leaves that sprite unset in the provider.
        /// </summary>
        private void RegisterTextures(Spriter spriter, string spriterName, DefaultProviderFactory<ISprite, string> providerFactory)
        {


            foreach (SpriterFolder folder in spriter.Folders)
            {
                foreach (SpriterFile file in folder.Files)
                {
                    if (file.Type == SpriterFileType.Sound)
                    {
                        // Sounds are read from disk with a Content prefix and a .wav extension,
                        // while textures go through the content Loader without either.
                        string path = "Content/" + FormatPath(folder, file, spriterName) + ".wav";
                        FMOD.Sound sound = SoundManager.CreateSound(file.Name, path,
                               FMOD.MODE.LOOP_OFF | FMOD.MODE._2D);
                        providerFactory.SetSound(spriter, folder, file, file.Name);

                        continue;
                    }
                    else
                    {
                        string texPath = FormatPath(folder, file, spriterName);

                        Texture2D texture = Loader.Load<Texture2D>(texPath, Loader.ContentGroup.LEVEL);

                        if (texture != null)
                        {
                            var sprite = new TextureSprite(texture);
                            providerFactory.SetSprite(spriter, folder, file, sprite);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Removes the file's extension and builds a content path under spriterName. For example,
        /// spriterName "A", folder "body" and file "arm.png" give "A/body/arm", and an empty folder
        /// name gives "A/arm".
        /// </summary>
        private string FormatPath(SpriterFolder folder, SpriterFile file, string spriterName)
        {
            string withOutExt = Path.GetFileNameWithoutExtension(file.Name);
            string path;
            if (string.IsNullOrEmpty(folder.Name))
            {
                path = string.Format("{0}/{1}", spriterName, withOutExt);
            }
            else
            {
                path = string.Format("{0}/{1}/{2}", spriterName, folder.Name, withOutExt);
                return path;
            }
            return path;
        }

        /// <summary>
        /// Turning platforms off lets a ToLower jump drop through the upper level. UpdateJump turns
        /// them back on at landing.
        /// </summary>
        public void EnablePlatforms(bool enable)
        {
            foreach (var platform in _platforms)
            {
                platform.Active = enable;
            }
        }

        /// <summary>
        /// Registration runs first, so the randomizers gain the pissed moves before the next
        /// decision.
        /// </summary>
        private void OnStartIdle()
        {
            VerifyMoveRegistry();

            // A new random wait is drawn only when the timer has run out and this Idle is not a
            // return from Hurt. A Hurt interruption therefore resumes the old countdown instead of
            // restarting it.
            if (!_idleFromHurt && _idleTimer <= 0)
            {
                _idleTimer = IsPissed ? RNG.NextInt(30, 60) : RNG.NextInt(45, 70);
            }
            else
            {
                _idleFromHurt = false;
            }

            // Extra wait queued by Hurt (+5 each) or by the wave leap (40) is added once here and
            // then cleared.
            if (_idleTimerAdder > 0)
            {
                _idleTimer += _idleTimerAdder;
                _idleTimerAdder = 0;
            }
        }

        /// <summary>
        /// Each of the two flags makes its block run only once. The pissed block runs on the first
        /// Idle start after health reaches 60%, so those moves cannot be picked before then.
        /// </summary>
        private void VerifyMoveRegistry()
        {
            if (!_initialMovesRegistered)
            {
                _initialMovesRegistered = true;
                _movementStateRandomizer.Register(GoblinMovements.Dash, 1, 1);
                _movementStateRandomizer.Register(GoblinMovements.JumpAcrossToLower, 1, 1);
                _attackStateRandomizer.Register(GoblinAttacks.Bite, 1, 1);
                _attackStateRandomizer.Register(GoblinAttacks.SummonRandomThunderbolts, 1, 1);
            }

            if (!_pissedMovesRegistered && IsPissed)
            {
                _pissedMovesRegistered = true;
                _movementStateRandomizer.Register(GoblinMovements.JumpAcrossToUpper, 1, 1);
                _movementStateRandomizer.Register(GoblinMovements.ToUpper, 1, 1);
                _movementStateRandomizer.Register(GoblinMovements.ToLower, 1, 1);
                _attackStateRandomizer.Register(GoblinAttacks.DashWithAWave, -1, -1);
                _attackStateRandomizer.Register(GoblinAttacks.SummonWizorb, -2, -2);
            }
        }

        /// <summary>
        /// Post-decrement means the action fires when the value read is 0. A timer of 45 triggers
        /// on the 46th update and leaves the timer at -1, and that negative value lets OnStartIdle
        /// draw a fresh one.
        /// </summary>
        private void UpdateIdle()
        {
            if (_idleTimer-- == 0)
            {
                DecideNextAction();
            }
        }

        /// <summary>
        /// Idle and Hurt share this callback, and only the end of Hurt does anything. It returns to
        /// Idle, marked so OnStartIdle keeps the running timer, and adds 5 updates of delay.
        /// </summary>
        private void OnFinishIdle()
        {
            if (currentState.name == "Hurt")
            {
                _idleFromHurt = true;
                _idleTimerAdder += 5;
                ChangeState("Idle");
            }
        }

        /// <summary>
        /// Actions toggle strictly. Each decision flips the previous action kind, so movements and
        /// attacks alternate.
        /// </summary>
        private void DecideNextAction()
        {
            _currentAction = (_currentAction == GoblinActions.Movement) ? GoblinActions.Attack : GoblinActions.Movement;

            if (_currentAction == GoblinActions.Attack)
            {
                DecideNextAttack();
            }
            else
            {
                DecideNextMovement();
            }
        }

        private void DecideNextAttack()
        {
            _currentGoblinAttack = _attackStateRandomizer.GetNextState();
            switch (_currentGoblinAttack)
            {
                case GoblinAttacks.SummonRandomThunderbolts:
                    ChangeState("ChargeGround");
                    break;

                // The wave leap is a Bezier jump in AirCharge mode. Setting the action back to
                // Movement means the next toggle gives another attack straight after it.
                case GoblinAttacks.DashWithAWave:
                    var jump = (RNG.NextBool(.5f)) ? GoblinMovements.JumpAcrossToLower : GoblinMovements.JumpAcrossToUpper;
                    _currentAction = GoblinActions.Movement;
                    VerifyJumpBezier(jump, true);
                    break;

                case
                    GoblinAttacks.SummonWizorb:
                    ChangeState("ChargeGroundWizorb");
                    break;

                case GoblinAttacks.Bite:
                    VerifyBite();
                    break;

                // Throws for an attack value with no case here; every value registered in
                // VerifyMoveRegistry has one.
                default:
                    throw new Exception(string.Format("Goblin Attack {0} not implemented", _currentGoblinAttack));
            }
        }

        /// <summary>
        /// Dash goes straight to its state, and the other values go through checks that may pick
        /// again when the move does not fit the current position.
        /// </summary>
        private void DecideNextMovement()
        {
            _currentGoblinMovement = _movementStateRandomizer.GetNextState();
            switch (_currentGoblinMovement)
            {
                case GoblinMovements.Dash:
                    VerifyDash();
                    break;

                case GoblinMovements.JumpAcrossToUpper:
                    VerifyJumpBezier(_currentGoblinMovement);
                    break;

                case GoblinMovements.JumpAcrossToLower:
                    VerifyJumpBezier(_currentGoblinMovement);
                    break;

                case GoblinMovements.ToLower:
                    VerifyJump(_currentGoblinMovement);
                    break;

                case GoblinMovements.ToUpper:
                    VerifyJump(_currentGoblinMovement);
                    break;

                default:
                    throw new Exception(string.Format("Goblin movement {0} not implemented", _currentGoblinAttack));
            }
        }

        private void VerifyDash()
        {
            ChangeState("Dash");
        }

        /// <summary>
        /// A random laugh and the dash sound play at reduced volume. Velocity.X is then set once
        /// and kept until UpdateDash sees the far part.
        /// </summary>
        void OnStartDash()
        {
            SoundManager.PlaySceneSoundFX("Risada " + RNG.NextInt(1, 4), false).setVolume(.4f);
            SoundManager.PlaySceneSoundFX("Dash", false).setVolume(.4f);

            int velocity = IsPissed ? DashVelocityPissed : DashVelocity;

            if (_currentPosition == GoblinPositions.LowerRight || _currentPosition == GoblinPositions.UpperRight)
            {
                velocity *= -1;
            }

            Velocity.X = velocity;
        }

        /// <summary>
        /// A right-side start ends on touching _leftPart and a left-side start on touching
        /// _rightPart. Either way the goblin stops, faces the new side and is recorded on the lower
        /// level before going Idle.
        /// </summary>
        private void UpdateDash()
        {
            if (_currentPosition == GoblinPositions.LowerRight || _currentPosition == GoblinPositions.UpperRight)
            {
                if (collisionBounds.Intersects(_leftPart))
                {
                    flipHorizontal = true;
                    Velocity.X = 0;
                    _currentPosition = GoblinPositions.LowerLeft;
                    ChangeState("Idle");
                }
            }
            else if (_currentPosition == GoblinPositions.LowerLeft || _currentPosition == GoblinPositions.UpperLeft)
            {
                if (collisionBounds.Intersects(_rightPart))
                {
                    flipHorizontal = false;
                    Velocity.X = 0.0f;
                    _currentPosition = GoblinPositions.LowerRight;
                    ChangeState("Idle");
                }
            }
        }

        void OnFinishDash()
        {
        }

        /// <summary>
        /// A bite is used only when the hero is under 100 units from the goblin's Position.
        /// Otherwise another attack is drawn at once, which may be Bite again and repeat the check.
        /// </summary>
        private void VerifyBite()
        {
            if (Vector2.Distance(_hero.Position, Position) < 100)
            {
                ChangeState("Bite");
                return;
            }
            DecideNextAttack();
        }

        /// <summary>
        /// The bite sound name is built from the prefix and a random number, matching the numbered
        /// clips registered in the constructor.
        /// </summary>
        private void OnStartBite()
        {
            SoundManager.PlaySceneSoundFX("Mordida " + RNG.NextInt(1, 7), false);
        }

        void UpdateBite()
        {
        }

        void OnFinishBite()
        {
            ChangeState("Idle");
        }

        /// <summary>
        /// Clearing the flag lets UpdateChargeGround spawn exactly once per charge animation.
        /// </summary>
        private void OnStartChargeGround()
        {
            _spawnedLightnings = false;
            SoundManager.PlaySceneSoundFX("Powerup lighting", false);
        }

        /// <summary>
        /// Spawning waits for the frame where the animation exposes charge_point. One bolt strikes
        /// there, 2 units lower, and random bolts spread over the arena: 3 normally, 5 once pissed.
        /// </summary>
        private void UpdateChargeGround()
        {
            if (_spawnedLightnings)
                return;

            if (!animation.HasPoint("charge_point"))
                return;

            var lightningPoint = animation.GetPoint("charge_point");
            lightningPoint.Y += 2;

            _lightningManager.SummonLightining(lightningPoint, 0);
            _lightningManager.SummonRandomLightnings(_arena, IsPissed ? 5 : 3, 50);
            _spawnedLightnings = true;
        }

        private void OnFinishChargeGround()
        {
            ChangeState("Idle");
        }

        private void OnStartChargeGroundWizorb()
        {
            _spawnedWizOrb = false;
            SoundManager.PlaySceneSoundFX("Power up bola", false);
        }

        /// <summary>
        /// Same once-per-animation pattern as the lightning charge. The orb is added to the scene
        /// 40 units lower on Y than charge_point.
        /// </summary>
        private void UpdateChargeGroundWizorb()
        {
            if (_spawnedWizOrb) return;

            if (!animation.HasPoint("charge_point"))
                return;

            var orbPoint = animation.GetPoint("charge_point");

            orbPoint.Y += 40;

            Sandbox.Self.AddObject(new WizardProjectile(orbPoint, true));

            _spawnedWizOrb = true;
        }

        private void OnFinishChargeGroundWizorb()
        {
            ChangeState("Idle");
        }

        /// <summary>
        /// Stops all motion on touchdown so nothing carries over into the landing animation.
        /// </summary>
        private void OnStartJumpLand()
        {
            Velocity = Vector2.Zero;
        }

        private void UpdateJumpLand()
        {
        }

        /// <summary>
        /// After landing the goblin faces according to its recorded side: left-side positions flip
        /// the sprite, right-side ones do not.
        /// </summary>
        private void OnFinishJumpLand()
        {
            flipHorizontal = (_currentPosition == GoblinPositions.LowerLeft ||
                              _currentPosition == GoblinPositions.UpperLeft);
            ChangeState("Idle");
        }

        /// <summary>
        /// Handles only the straight up/down jumps. Dash, ToLower on the lower level and ToUpper on
        /// the upper level are rejected by drawing another movement.
        /// </summary>
        private void VerifyJump(GoblinMovements jump)
        {
            if (jump == GoblinMovements.Dash)
            {
                DecideNextMovement();
                return;
            }

            if (jump == GoblinMovements.ToLower &&
                (_currentPosition == GoblinPositions.LowerLeft || _currentPosition == GoblinPositions.LowerRight))
            {
                DecideNextMovement();
                return;
            }

            if (jump == GoblinMovements.ToUpper &&
                (_currentPosition == GoblinPositions.UpperRight || _currentPosition == GoblinPositions.UpperLeft))
            {
                DecideNextMovement();
                return;
            }

            // Going up takes a stronger launch, -8.5 on Y, than going down, -3. The downward case
            // is a small hop with platforms off so the goblin falls through.
            if (jump == GoblinMovements.ToUpper)
            {
                Velocity.Y = -8.5f;
                if (_currentPosition == GoblinPositions.LowerLeft)
                {
                    _currentPosition = GoblinPositions.UpperLeft;
                }
                else if (_currentPosition == GoblinPositions.LowerRight)
                {
                    _currentPosition = GoblinPositions.UpperRight;
                }
            }
            else if (jump == GoblinMovements.ToLower)
            {
                Velocity.Y = -3f;
                if (_currentPosition == GoblinPositions.UpperLeft)
                {
                    _currentPosition = GoblinPositions.LowerLeft;
                }
                else if (_currentPosition == GoblinPositions.UpperRight)
                {
                    _currentPosition = GoblinPositions.LowerRight;
                }
                EnablePlatforms(false);
            }


            ChangeState("Rise");
        }

        /// <summary>
        /// Fall and Rise share this callback, so the state name decides whether the goblin already
        /// counts as falling.
        /// </summary>
        private void OnStartJump()
        {
            if (currentState.name == "Fall")
            {
                _jumpFalling = true;
            }
            else
            {
                _jumpFalling = false;
            }
        }

        /// <summary>
        /// Separate falling flags for straight jumps and Bezier leaps, since both run in the same
        /// instance and a Bezier leap ends in the straight Fall state.
        /// </summary>
        private bool _jumpFalling, _jumpBezierFalling;


        /// <summary>
        /// Rise becomes Fall once vertical velocity turns positive (downward), and the landing test
        /// only runs while falling, so touching ground during the launch does not count.
        /// </summary>
        private void UpdateJump()
        {
            if (!_jumpFalling && Velocity.Y > 0)
            {
                _jumpFalling = true;
                ChangeState("Fall");
            }

            //ground detection here
            if (_jumpFalling && Sandbox.Self.PointCast(new Point(collisionBounds.Center.X, collisionBounds.Bottom + 1)))
            {
                // The ground test is a point cast one unit below the bottom centre of
                // collisionBounds. Platforms come back here, after a ToLower hop has landed.
                ChangeState("JumpLand");
                EnablePlatforms(true);
            }
        }

        private void OnFinishJump()
        {
        }

        /// <summary>
        /// Y from the previous update, compared in UpdateJumpBezier to find the top of the arc.
        /// </summary>
        private float _lastYPos;

        /// <summary>
        /// Picks the curve, start end and direction from the current spot and the jump kind. For
        /// example, LowerRight with JumpAcrossToUpper runs _highLeftToLowRight backward from 1 and
        /// records UpperLeft. Any other movement value falls through to a new movement choice.
        /// </summary>
        private void VerifyJumpBezier(GoblinMovements jump, bool waveAttack = false)
        {
            if (_currentPosition == GoblinPositions.LowerLeft && jump == GoblinMovements.JumpAcrossToLower)
            {
                _bezier = _lowleftToLowRight;
                _bezierPos = 0.0f;
                _bezierVelocity = _bezier.Velocity;
                _currentPosition = GoblinPositions.LowerRight;
            }
            else if (_currentPosition == GoblinPositions.LowerRight && jump == GoblinMovements.JumpAcrossToLower)
            {
                _bezier = _lowleftToLowRight;
                _bezierPos = 1.0f;
                _bezierVelocity = -_bezier.Velocity;
                _currentPosition = GoblinPositions.LowerLeft;
            }
            else if ((_currentPosition == GoblinPositions.UpperLeft) && jump == GoblinMovements.JumpAcrossToUpper)
            {
                _bezier = _highleftToHighRight;
                _bezierPos = 0.0f;
                _bezierVelocity = _bezier.Velocity;
                _currentPosition = GoblinPositions.UpperRight;
            }
            else if (_currentPosition == GoblinPositions.UpperRight && jump == GoblinMovements.JumpAcrossToUpper)
            {
                _bezier = _highleftToHighRight;
                _bezierPos = 1.0f;
                _bezierVelocity = -_bezier.Velocity;
                _currentPosition = GoblinPositions.UpperLeft;
            }
            else if ((_currentPosition == GoblinPositions.UpperLeft) && jump == GoblinMovements.JumpAcrossToLower)
            {
                _bezier = _highLeftToLowRight;
                _bezierPos = 0.0f;
                _bezierVelocity = _bezier.Velocity;
                _currentPosition = GoblinPositions.LowerRight;
            }
            else if (_currentPosition == GoblinPositions.LowerRight && jump == GoblinMovements.JumpAcrossToUpper)
            {
                _bezier = _highLeftToLowRight;
                _bezierPos = 1.0f;
                _bezierVelocity = -_bezier.Velocity;
                _currentPosition = GoblinPositions.UpperLeft;
            }
            else if (_currentPosition == GoblinPositions.LowerLeft && jump == GoblinMovements.JumpAcrossToUpper)
            {
                _bezier = _lowLeftToHighRight;
                _bezierPos = 0.0f;
                _bezierVelocity = _bezier.Velocity;
                _currentPosition = GoblinPositions.UpperRight;
            }
            else if (_currentPosition == GoblinPositions.UpperRight && jump == GoblinMovements.JumpAcrossToLower)
            {
                _bezier = _lowLeftToHighRight;
                _bezierPos = 1.0f;
                _bezierVelocity = -_bezier.Velocity;
                _currentPosition = GoblinPositions.LowerLeft;
            }
            else
            {
                DecideNextMovement();
                return;
            }
            // The wave leap plays AirCharge instead of RiseBezier and queues 40 extra idle updates
            // for after the landing.
            if (!waveAttack)
            {
                ChangeState("RiseBezier");
            }
            else
            {
                ChangeState("AirCharge");
                _idleTimerAdder = 40;
            }
        }

        /// <summary>
        /// The rise states reset apex tracking. FallBezier only adds a laugh. AirCharge starts in
        /// falling mode so the apex check cannot switch it to FallBezier and end the lightning
        /// early.
        /// </summary>
        private void OnStartJumpBezier()
        {
            if (currentState.name != "FallBezier")
            {
                _jumpBezierFalling = false;
                _lastYPos = Position.Y;
            }
            else
            {
                SoundManager.PlaySceneSoundFX("Risada " + RNG.NextInt(1, 4), false).setVolume(.4f);
            }

            if (currentState.name == "AirCharge")
            {
                _jumpBezierFalling = true;
                _waveAttack = true;
            }
            else
            {
                _waveAttack = false;
            }
        }

        /// <summary>
        /// Each update steps the curve parameter by _bezierVelocity and sets Position straight from
        /// the curve, so gravity and Velocity do not shape the leap.
        /// </summary>
        private void UpdateJumpBezier()
        {
            // With Y increasing downward, a rise in Y from the last update marks the top of the
            // arc and switches to the fall animation.
            if (!_jumpBezierFalling)
            {
                if (_lastYPos < Position.Y)
                {
                    ChangeState("FallBezier");
                    _jumpBezierFalling = true;
                }
                _lastYPos = Position.Y;
            }

            _bezierPos += _bezierVelocity;
            Position = _bezier.getPosition(_bezierPos);

            // The counter goes 0, -1 … -10, and at -10 a bolt drops at the goblin's X and the
            // count restarts, giving one bolt every 10 updates.
            if (_waveAttack)
            {
                if (--_waveAttackCounter == -10)
                {
                    _waveAttackCounter = 0;
                    _lightningManager.SummonLightining(Position.X, _arena, 40);
                }

                // The wave stops at 80% of the route in the travel direction (past 0.8 going
                // forward, below 0.2 going backward), so the last part of the leap has no
                // lightning.
                if (_bezierVelocity > 0 && _bezierPos > 0.8)
                {
                    _waveAttack = false;
                    ChangeState("FallBezier");
                }
                else if (_bezierVelocity < 0 && _bezierPos < 0.2)
                {
                    _waveAttack = false;
                    ChangeState("FallBezier");
                }
            }

            // On passing an end, the position is clamped to that end and the normal Fall state
            // takes over, so landing uses the same ground test as straight jumps.
            if (_bezierVelocity > 0 && _bezierPos >= 1f)
            {
                Position = _bezier.getPosition(1f);
                ChangeState("Fall");
            }
            else if (_bezierVelocity < 0 && _bezierPos <= 0f)
            {
                Position = _bezier.getPosition(0f);
                ChangeState("Fall");
            }
        }

        private void OnFinishJumpBezier()
        {
        }

        private void OnStartWindup()
        {
        }

        private void UpdateWindup()
        {
        }

        private void OnFinishWindup()
        {
        }

        /// <summary>
        /// Freezes the body, stops the stage timer and moves the music to the end of its loop
        /// region so the closing part plays once.
        /// </summary>
        private void OnStartMorte()
        {
            ApplyGravity = false;
            Velocity = Vector2.Zero;


            StageTimeCounter.StopTime();
            bossMusic.setMode(FMOD.MODE.LOOP_OFF);
            bossMusic.setPosition(51200, FMOD.TIMEUNIT.MS);
        }

        private void UpdateMorte()
        {
        }

        /// <summary>
        /// Achievement 14 is awarded on every kill, and the Steam one only if the hero was never
        /// hit this fight.
        /// </summary>
        private void OnFinishMorte()
        {
            AchievementSystem.Achieve(14);
            if (CanRecieveAchievement)
            {
                SteamManager.ToggleAchievement("NO_DAMAGE_MINIBOSS5");
            }
            // The ActionTimer calls ChangeLevel after 8 * 60 = 480 of its ticks. Setting kill
            // makes Draw stop and IsDead return true.
            var changeLevel = new ActionTimer(8 * 60, ChangeLevel);
            kill = true;

            Sandbox.Self.AddObject(new ScreenFlash(120, 0.025f));

            // The sparkle area is the camera rectangle moved up 300 and made 150 taller. For a
            // rectangle at Y 0 and height 720, that gives Y -300 and height 870, so it reaches 150
            // above the old bottom and extends into space above the view.
            Rectangle cameraRect = Sandbox.Self.camera.GetCameraBounds();
            cameraRect.Y -= 300;
            cameraRect.Height += 150;
            // 300 looping sparkles each take a random texture, a position in that area, a downward
            // speed between 0.65 and 2, and a random particle layer. They start with alpha above 1
            // and fade by 0.01 per step.
            for (int i = 0; i < 300; i++)
            {
                AnimatedParticle particle = new AnimatedParticle(
                    Loader.LoadTexture("Particles/sparkle" + RNG.NextInt(1, 4), Loader.ContentGroup.LEVEL),
                    RNG.NextVector2(cameraRect), 2, 6, LoopType.InfiniteLoop)
                                            {
                                                alpha = 2.8f,
                                                alphaDecay = 0.01f
                                            };
                particle.velocity.Y = RNG.NextFloat(0.65f, 2f);
                Sandbox.Self.particleLayers[RNG.NextInt(0, 4)].AddSimpleParticle(particle);
            }
        }

        /// <summary>
        /// Switches are written to StageSave, and StageSave is made the current save before
        /// SaveGame, so the saved data includes the beaten flags. The switch name includes the
        /// world number, for example Miniboss5Beaten in world 5.
        /// </summary>
        private void ChangeLevel()
        {
            Sandbox.Self.nextWorld = Sandbox.Self.currentWorld;
            Save.StageSave.saveInfo.globalSwitches.SetSwitch(string.Format("Miniboss{0}Beaten", Sandbox.Self.currentWorld),
                                                             true);
            Save.StageSave.saveInfo.globalSwitches.SetSwitch("minibossKilled", true);

            Save.CurrentSave = Save.StageSave;

            Save.SaveGame();
            Sandbox.Self.StageEnded = true;
            // These values set where play continues: stage 3 of world 5 at checkpoint 2. They
            // overwrite the nextWorld set at the top of the method.
            Sandbox.Self.nextStage = 3;
            Sandbox.Self.nextWorld = 5;
            Sandbox.Self.checkPoint = 2;
            Sandbox.Self.changingStage = true;
            Sandbox.Self.drawAlpha = -6;
        }

        /// <summary>
        /// The state and its animation share a name, so one string selects both the update handler
        /// and the clip. Passing false swaps only the handler.
        /// </summary>
        public override void ChangeState(string state, bool changeAnimation = true)
        {
            currentState = states[state];
            if (changeAnimation)
            {
                animation.Play(state);
            }
            stateChanged = true;
        }

        public bool IsDead()
        {
            return kill;
        }


        /// <summary>
        /// The collision box comes from the animation's collision_bound rectangle with its height
        /// forced to 44. Before the animator has frame data, the previous bounds stay.
        /// </summary>
        public override void CalculateCollisionBounds()
        {
            animation.Position = Position;
            if (animation.FrameData == null)
                return;
            collisionBounds = animation.GetRectangle("collision_bound");
            collisionBounds.Height = 44;
        }

        /// <summary>
        /// MAXHP is a float, so the division gives a fraction, for example 30 / 50 = 0.6.
        /// </summary>
        public float LifeRatio
        {
            get { return HP / MAXHP; }
        }

        /// <summary>
        /// Facing is stored only as the sign of the animator's X scale; true means mirrored (-1).
        /// </summary>
        public bool flipHorizontal
        {
            get { return animation.Scale.X == -1; }
            set { animation.Scale = new Vector2(value ? -1 : 1, animation.Scale.Y); }
        }

        /// <summary>
        /// With MAXHP 50, HP 30 gives 0.6 and counts as pissed. From the starting 49 that takes 19
        /// one-point hits.
        /// </summary>
        public bool IsPissed
        {
            get { return LifeRatio <= 0.6f; }
        }

        /// <summary>
        /// The animator advances by elapsed milliseconds before the lightning and hit checks, so
        /// hitbox rectangles come from the current frame.
        /// </summary>
        public override void Update(GameTime gameTime)
        {
            animation.Position = Position;


            animation.Update(gameTime.ElapsedGameTime.Milliseconds);
            _lightningManager.Update();

            _lowleftToLowRight.Update(Sandbox.Self.camera);

            VerifyHurtHero();
            VerifyIsPissed();

            base.Update(gameTime);
        }

        /// <summary>
        /// Once pissed the animation runs 30% faster, and the colour factor rises 0.01 per update
        /// toward 1.3, reaching it after 130 updates from zero. Nothing here reverses it.
        /// </summary>
        private void VerifyIsPissed()
        {
            if (IsPissed)
            {
                _colorizeFactor = _colorizeFactor.StepTowards(1.3f, 0.01f);
                animation.Speed = 1.3f;
            }
        }

        private void DebugAnimationVar(string varName)
        {
            if (!animation.FrameData.AnimationVars.ContainsKey(varName))
                return;
            Console.WriteLine("VAR {0}: IntValue: {1}  FloatValue {2}, StringValue: {3}",
                              varName,
                              animation.FrameData.AnimationVars[varName].IntValue,
                              animation.FrameData.AnimationVars[varName].FloatValue,
                              animation.FrameData.AnimationVars[varName].StringValue
                );
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            if (kill)
            {
                return;
            }

            // Y is truncated to a whole number while on the ground.
            if (OnGround)
                Position.Y = (int)Position.Y;
            
            _lowleftToLowRight.Draw(spriteBatch);

            animation.Position = Position;
            // The red skin is applied only while pissed. Brightness grows with the factor, 1 +
            // 0.3775 × 1.3 ≈ 1.49 at full strength. The white tint is added while tintTimer, set
            // to 5 by Hurt, is above zero.
            _effectList.Clear();
            if (IsPissed)
            {
                _effectFactor.SetValue(_colorizeFactor);
                _effectAddedBrightness.SetValue(1 + 0.3775f*_colorizeFactor);
                _effectList.Add(_redSkin);
            }
            if (tintTimer > 0)
            {
                _tintEffectColor.SetValue(Color.White.ToVector4());
                _effectList.Add(ShaderManager.tintEffect);
            }
            
            animation.DrawShaded(_effectList, spriteBatch, Color.White);

            if (HeroGame.DrawDebug)
            {
                collisionBounds.DrawRectangle(spriteBatch, Color.Red*0.5f);
                collisionBounds.DrawRectangle(spriteBatch, Color.LightSeaGreen*0.8f);
                new Rectangle(Position.intX(), Position.intY(), 2, 2).DrawRectangle(spriteBatch, Color.Red*0.8f);
            }
        }

        /// <summary>
        /// Hits are refused during invulnerability, in frames whose inInvul animation variable is
        /// "1" (which also restarts the invulnerability time), and after death has begun.
        /// </summary>
        public override bool Hurt(int damage, int invulTime = 0)
        {
            if (this.invulTime > 0)
                return false;


            if (animation.FrameData.AnimationVars.ContainsKey("inInvul"))
            {
                if (animation.FrameData.AnimationVars["inInvul"].StringValue == "1")
                {
                    this.invulTime = invulTime;
                    return false;
                }
            }

            if(currentState.name == "Morte")
            {
                return false;
            }

            // Whatever damage is passed in, one point is taken per accepted hit.
            damage = 1;
            HP -= damage;
            if (HP <= 0)
            {
                ChangeState("Morte");
            }
            else if (currentState.name == "Idle")
            {
                // The hurt sound and animation play only when the hit lands during Idle. In other
                // states the health loss, invulnerability and white flash still apply but the
                // action keeps running.
                SoundManager.PlaySceneSoundFX("Dano " + RNG.NextInt(1, 6), false).setVolume(.6f);
                ChangeState("Hurt");
            }
            this.invulTime = invulTime;
            tintTimer = 5;
            return base.Hurt(damage, invulTime);
        }
        
        /// <summary>
        /// Each update the animation's hitbox rectangle is tested against the hero. An overlap
        /// tries 4 damage, and a successful hit cancels the no-damage achievement for this fight.
        /// </summary>
        private void VerifyHurtHero()
        {
            _hurtBounds = animation.GetRectangle("hitbox");
            if (_hurtBounds.Intersects(Sandbox.Self.hero.collisionBounds))
            {
                float direction = 1;
                bool wasHurt = Sandbox.Self.hero.Hurt(4, _hurtBounds, true, false, direction);

                if (wasHurt)
                {
                    CanRecieveAchievement = false;
                }
            }
        }

        /// <summary>
        /// The boss drops nothing on death.
        /// </summary>
        public override string CalculateDrops()
        {
            return "NoDrop";
        }

        public Texture2D LoadHealthBarTexture()
        {
            return Loader.LoadLanguageDependentTexture("Hud/HealthBar/HP_boss_goblin",Loader.ContentGroup.LEVEL);
        }

        public float GetHealthRatio()
        {
            return HP/MAXHP;
        }


        #region attack/movement variables

        /// <summary>
        /// Set when Hurt returns to Idle so OnStartIdle resumes the countdown instead of drawing a
        /// new one.
        /// </summary>
        bool _idleFromHurt;


        
        public float MAXHP;

        /// <summary>
        /// _idleTimerAdder holds pending extra idle updates that the next OnStartIdle adds once.
        /// _idleTimer counts down in UpdateIdle.
        /// </summary>
        int _idleTimerAdder;
        int _idleTimer;

        bool _initialMovesRegistered;
        bool _pissedMovesRegistered;
        bool _spawnedLightnings;
        bool _spawnedWizOrb;

        /// <summary>
        /// Curve, parameter (0 to 1) and signed step for the active Bezier leap, all set together
        /// by VerifyJumpBezier.
        /// </summary>
        DragableBezier _bezier;
        float _bezierPos;
        float _bezierVelocity;

        bool _waveAttack;
        /// <summary>
        /// Counts down to -10 between wave bolts and is never reset at the start of a leap, so the
        /// first bolt of a leap can come earlier than ten updates in.
        /// </summary>
        int _waveAttackCounter;
        #endregion
    }
}
