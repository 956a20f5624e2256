/*
 * Runs a gorilla boss fight, in a normal and a mecha variant, as a state machine. Each state name
 * maps to a per-frame update method and to an animation of the same name, and animation finish
 * callbacks pick the next state, so most transitions happen when an animation ends. After each
 * idle loop the boss stomps, throws coconuts while hanging, fires a laser, or dashes; a dash that
 * hits a wall leaves it dizzy and open to heavy damage. Below half HP it animates faster, dashes
 * harder and takes on a red shader tint. Positions are measured against the arena rectangle found
 * in Initialize, so Initialize must run before any state update.
 */
using MelneTia.Core;
using static MelneTia.Core.Animation;
using MelneTia.Core.Utils;
using MelneTia.Engine;
using MelneTia.Engine.Core;
using MelneTia.Engine.Core.Particles;
using MelneTia.Engine.Music;
using MelneTia.HUD;
using MelneTia.Objects.Bosses;
using MelneTia.Objects.Enemies;
using MelneTia.Objects.GameObjects;
using MelneTia.Scenes;
using static MelneTia.Save;
using MelneTia.src.Engine;
using FMOD;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using OldSpriterImplementation.Monogame;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace MelneTia.Objects
{
    class GorillaBoss : Enemy, IHealthBar
    {
        ShadedAnimator animation;
        Vector2 _velocity;
        /// <summary>
        /// Buffer the animator fills with the current frame's "collision_bound" rectangles; only
        /// the first one is used.
        /// </summary>
        Rectangle[] _collisionBoundsRects = new Rectangle[1];
        /// <summary>
        /// Buffer for the current frame's "hurt" rectangles, checked against the hero every update.
        /// </summary>
        Rectangle[] _hurtBoundsRects = new Rectangle[10];
        Coconut coconut;
        Rectangle _arena;

        /// <summary>
        /// Starts as Laser so the first randomly rolled attack cannot be a laser.
        /// </summary>
        private GorillaAttack lastAttack = GorillaAttack.Laser;
        private JumpType jumpType;

        private int hangAttacksCounter;
        private int attacksCounter;
        private int idleCounter;
        /// <summary>
        /// Counts updates spent hidden above the arena during a drop attack; 120 marks the moment
        /// of the drop.
        /// </summary>
        private int dropCounter = 0;

        private int dizzyTimer;
        /// <summary>
        /// Damage taken during the current dizzy spell; once it reaches 200 the boss stops being
        /// vulnerable and the dizzy loop ends early.
        /// </summary>
        private int dizzyDamageTaken;

        private int particleTimer;
        private bool _hurtHeroOnDash;
        /// <summary>
        /// Frames the dash keeps running after it hits the hero, counted down inside UpdateDash.
        /// </summary>
        private int _dashOvershootOnHeroHurtTimer;

        /// <summary>
        /// Static, so it is shared by every instance; the constructor sets it back to true and any
        /// successful hit on the hero clears it.
        /// </summary>
        public static bool willEarnAchievement = true;

        /// <summary>
        /// Number of regular attacks before a forced dash. With no failed dashes at HP 400 of 800:
        /// (400 / 800) / 2 = 0.25, and 2 + 0.25 truncates to 2.
        /// </summary>
        int attacksRequired
        {
            get
            {
                if (attacksFailed > 0) //por vingança, o gorilla só precisa errar em 1 ataque para começar a dar dash. hehe.
                    return 2;
                else
                    return (int)(2 + ((MaxHP - HP) / MaxHP) / 2);
            }
        }

        float MaxHP;

        int attacksFailed;

        int startDelay;

        bool jumped;

        readonly Effect _gorillize;
        /// <summary>
        /// The vulnerable window is the dizzy animation between 1000 and 2200 ms, and it closes
        /// early once the dizzy damage cap of 200 is reached.
        /// </summary>
        private bool isVulnerable
        {
            get
            {
                if (dizzyDamageTaken >= 200)
                    return false;
                return (currentState.name == "tonto" && animation.Time.Between(1000, 2200));
            }
        }

        /// <summary>
        /// Stored as the animator's X scale: -1 is flipped, anything else counts as unflipped.
        /// Elsewhere a flipped boss moves toward positive X.
        /// </summary>
        bool flipHorizontal
        {
            get
            {
                return animation.ScaleX == -1;
            }
            set
            {
                animation.ScaleX = value ? -1 : 1;
            }
        }
        /// <summary>
        /// True below half of MaxHP; it drives the faster animation, the faster dash, the shader
        /// tint and, for the mecha, the explosion waves.
        /// </summary>
        bool isPissed
        {
            get
            {
                return HP < MaxHP / 2;
            }
        }
        /// <summary>
        /// Strength of the gorillize shader: it rises toward 0.5 while the boss is below half HP
        /// and falls back to 0 during the death state.
        /// </summary>
        float gorilationFactor;
        List<Effect> effectList = new List<Effect>();

        public FMOD.Channel BossMusic;

        List<Switch> _conditions;

        bool _mecha;

        /// <summary>
        /// X captured at touchdown; PostUpdate holds the boss at this X during the landing state. A
        /// value of 0 means the position is left alone.
        /// </summary>
        float _areialXPosition;

        BossHealthBar _healthBar;

        bool _fightStarted;

        SorcererBoss _sorcererBoss;

        Switch _heroOnArenaSwitch;

        /// <summary>
        /// When set, a defeated boss that is not near an arena edge stays idle instead of jumping
        /// toward the edge.
        /// </summary>
        public bool DisableHJumpToPosition;

        private enum GorillaAttack
        {
            JumpStomp,
            ThrowCoconut,
            Laser,
            Dash
        }

        private enum JumpType
        {
            UpHang,
            UpStomp,
            Move,
            Fall
        }

        /// <summary>
        /// Registers every state and finish callback, sets HP (1150 mecha, 800 normal) and prepares
        /// the boss music. The normal boss adds its health bar after an ActionTimer delay and
        /// starts music at once. The mecha creates its SorcererBoss here and leaves the HUD and
        /// music to the first completed idle loop once all condition switches are on.
        /// </summary>
        public GorillaBoss(bool mecha, string conditions) : base(null, null)
        {
            _mecha = mecha;
            // Every switch in this list must be on before the boss leaves idle.
            _conditions = SwitchManager.local.GetSwitches(conditions);
            _heroOnArenaSwitch = SwitchManager.local.GetSwitch("heroOnBossStage");

            _gorillize = Loader.Load<Effect>("Shaders/Gorillize", Loader.ContentGroup.LEVEL);
            _gorillize.Parameters["tintColor"].SetValue(Color.Red.ToVector4());
            _gorillize.Parameters["addedBrightness"].SetValue(1f);
            _gorillize.Parameters["colors"].SetValue(InitializeColors());

            string source = mecha ? "Content/Enemies/bossGorilla_ciborgue/master_gorilla.scml" : "Content/Enemies/bossGorilla/master_gorilla.scml";
            string xnbPath = mecha ? "Enemies/bossGorilla_ciborgue" : "Enemies/bossGorilla";
            animation = new ShadedAnimator(source, xnbPath, 0);
            animation.CharLocation = Position;

            willEarnAchievement = true;


            AddState("idle", UpdateIdle);
            AddState("jump", UpdateJumpPrepare);
            AddState("jump__air", UpdateJumpAir);
            AddState("hanging_idle", UpdateHangIdle);
            AddState("hanging_attack", UpdateHangAttack);
            // Landing has no update method of its own; it only pins the feet 6 pixels above the
            // arena floor each frame, while PostUpdate pins X.
            AddState("landing", () => { Position.Y = _arena.Bottom - 6; });
            AddState("dropAttack", UpdateDropAttack);
            AddState("dash", UpdateDash);
            AddState("tonto", UpdateDizzy);
            AddState("laser", UpdateLaser);
            AddState("laser_morte", UpdateLaserMorte);
            AddState("morte", UpdateDeath);

            animation.AddFinishCallback("idle", OnFinishIdle);
            animation.AddFinishCallback("jump", OnFinishJumpPrepare);
            animation.AddFinishCallback("hanging_idle", OnFinishHangIdle);
            animation.AddFinishCallback("hanging_attack", OnFinishHangAttack);
            animation.AddFinishCallback("landing", OnFinishLanding);
            animation.AddFinishCallback("dropAttack", OnFinishDropAttack);
            animation.AddFinishCallback("dash", OnFinishDash);
            animation.AddFinishCallback("tonto", OnFinishDizzy);
            animation.AddFinishCallback("laser", OnFinishLaser);
            animation.AddFinishCallback("morte", OnFinishDeath);

            collidesWithSolid = true;
            ignoresSemiSolid = true;
            isSolid = false;

            ChangeState("idle");

            flipHorizontal = false;

            // Hurt also multiplies the mecha's damage by 8 or 16, so its larger HP pool still
            // drains faster.
            int hitpoints = mecha ? 1150 : 800;
            HP = hitpoints;
            MaxHP = hitpoints;
            _healthBar = new BossHealthBar(this);

            if (!_mecha)
            {
                new ActionTimer(840, AddHud);
                SoundManager.CreateSound("bossTheme", "Content/Music/All/boss.ogg", MODE.LOOP_NORMAL | MODE._2D);
                // The theme loops between 14.4 s and 52.8 s, so the intro before 14.4 s plays only
                // once.
                SoundManager.soundList["bossTheme"].setLoopPoints(14400, TIMEUNIT.MS, 52800, TIMEUNIT.MS);

                DisconectedMelodyEventManager.CreateDisconectedMelodyEvent("boss2Start", "Content/Sound/Level 2/boss2start" + LanguageManager.GetCurrentLanguagePrefix() + ".ogg");
            }
            else
            {
                _sorcererBoss = new SorcererBoss(true);
                SoundManager.CreateSound("bossTheme", "Content/Music/All/miniboss.ogg", MODE.LOOP_NORMAL | MODE._2D);
                SoundManager.soundList["bossTheme"].setLoopPoints(12800, TIMEUNIT.MS, 51200, TIMEUNIT.MS);
            }

            InitMusic();
        }



        /// <summary>
        /// Looks up the CustomMarker named "Arena"; First throws if no such marker exists.
        /// </summary>
        public override void Initialize()
        {
            var markers = Sandbox.Self.GetObjects<CustomMarker>();
            _arena = markers.Where((cm) => { return cm.name == "Arena"; }).First().area;

            base.Initialize();
        }

        /// <summary>
        /// Switching state also restarts the animation of the same name unless changeAnimation is
        /// false.
        /// </summary>
        public override void ChangeState(string state, bool changeAnimation = true)
        {
            currentState = states[state];
            if (changeAnimation)
                animation.Play(state);
            stateChanged = true;
        }

        public bool IsDead()
        {
            return kill;
        }
        /// <summary>
        /// Speed is reset to 1 each update and then scaled: 1.4 below half HP (except while dizzy
        /// or dying), and the mecha adds a further x1.2, giving 1.68 when both apply.
        /// </summary>
        private void VerifyIsPissed()
        {
            animation.Speed = 1;
            if (isPissed && currentState.name != "tonto" && currentState.name != "morte") animation.Speed = 1.4f;
            if (_mecha && currentState.name != "morte") animation.Speed *= 1.2f;


        }
        /// <summary>
        /// Turns the boss toward the far side of the arena: closer to the left edge gives flipped,
        /// which faces right.
        /// </summary>
        private void VerifyFacing()
        {
            if (MathHelper.Distance(Position.X, _arena.Left) < MathHelper.Distance(Position.X, _arena.Right))
            {
                flipHorizontal = true;
            }
            else
            {
                flipHorizontal = false;
            }
        }
        /// <summary>
        /// The normal boss goes straight into its death animation. The mecha plays the looping
        /// laser death from time 0 while its cutscene runs.
        /// </summary>
        private void TriggerCutscene()
        {
            if (!_mecha)
            {
                CutSceneManager.TriggerCutscene("CutScene24BossEnd", Rectangle.Empty);

                ChangeState("morte");
            }
            else
            {
                ChangeState("laser_morte");

                CutSceneManager.TriggerCutscene("CutScene102GorilaDeath", Rectangle.Empty);

                animation.Time = 0;
            }

        }

        /// <summary>
        /// Places the sorcerer 80 pixels left of the arena centre and makes this boss its attack
        /// target.
        /// </summary>
        public SorcererBoss AddScorcerer()
        {
            Sandbox.Self.AddObject(_sorcererBoss);
            _sorcererBoss.Position = _arena.Center.ToVector2() - new Vector2(80, 0);
            _sorcererBoss.ChangeState("teleporte_aparecendo");
            _sorcererBoss.AttackTarget = this;
            return _sorcererBoss;
        }

        /// <summary>
        /// The beaten flag is keyed on the current world before nextWorld is overwritten with world
        /// 10. The second switch name concatenates to "act102Beaten". The stage save becomes the
        /// current save before writing, then a stage change to stage 3 starts from checkpoint 0.
        /// </summary>
        private void ChangeLevel()
        {
            Sandbox.Self.nextWorld = Sandbox.Self.currentWorld;
            Save.StageSave.saveInfo.globalSwitches.SetSwitch(string.Format("Miniboss{0}Beaten", Sandbox.Self.currentWorld), true);
            Save.CurrentSave.saveInfo.globalSwitches.SetSwitch("act" + 10 + 2 + "Beaten", true);
            Save.StageSave.saveInfo.globalSwitches.SetSwitch("minibossKilled", true);
            Save.CurrentSave = Save.StageSave;
            Save.SaveGame();

            Sandbox.Self.StageEnded = true;
            Sandbox.Self.nextStage = 3;
            Sandbox.Self.nextWorld = 10;
            Sandbox.Self.checkPoint = 0;
            Sandbox.Self.changingStage = true;
            Sandbox.Self.drawAlpha = -6;
        }

        public void InitMusic()
        {
            if (!_mecha)
                PlayMusic();
        }
        /// <summary>
        /// Stops the scene music and starts the boss theme only if the stored channel is not
        /// already playing, so repeated calls do not restart it.
        /// </summary>
        void PlayMusic()
        {
            ChannelGroupManager.SceneMusic.stop();

            bool isPlaying = false;

            if (BossMusic.hasHandle())
            {
                BossMusic.isPlaying(out isPlaying);
            }

            if (!isPlaying)
            {
                BossMusic = SoundManager.PlaySound("bossTheme", false, ChannelGroupManager.SceneMusic);

                if (!_mecha)
                {
                    DisconectedMelodyEventManager.PlayDisconectedEvent("boss2Start", ChannelGroupManager.MusicVoices);
                }
            }
        }
        /// <summary>
        /// Only the mecha does anything here: it widens the loop to the whole sound, turns looping
        /// off and seeks to 51.2 s, the loop end set in the constructor, so the track plays its
        /// ending and stops.
        /// </summary>
        public void EndMusic()
        {
            if (_mecha)
            {
                RESULT result;

                Sound sound;

                result = BossMusic.getCurrentSound(out sound);

                uint soundLength;

                result = sound.getLength(out soundLength, TIMEUNIT.MS);

                result = BossMusic.setLoopPoints(0, TIMEUNIT.MS, (soundLength - 1), TIMEUNIT.MS);

                result = BossMusic.setMode(MODE.LOOP_OFF | MODE._2D);

                result = BossMusic.setPosition(51200, TIMEUNIT.MS);
            }
        }

        private void AddHud()
        {
            Sandbox.Self.hud.hudParts.Add(_healthBar);
        }

        #region gorillize

        /// <summary>
        /// Palette passed to the gorillize shader; channels are written in 0–255 and divided by 255
        /// for the shader's 0–1 range.
        /// </summary>
        private static Vector4[] InitializeColors()
        {
            Vector4[] colors = new Vector4[6];

            //positive
            colors[0] = new Vector4(225, 180, 136, 255) / 255; //skin
            colors[1] = new Vector4(148, 104, 105, 255) / 255; //mouth
            colors[2] = new Vector4(238, 204, 163, 255) / 255; //dull skin
            colors[3] = new Vector4(104, 74, 79, 255) / 255; //dull mouth
            colors[4] = new Vector4(109, 74, 79, 255) / 255; //shadow
            colors[5] = new Vector4(66, 43, 52, 255) / 255; //lightColor

            return colors;
        }
        #endregion
        #region States
        #region idle
        private void UpdateIdle()
        {

        }
        /// <summary>
        /// Runs each time the idle animation completes and is the only place a new attack is
        /// chosen. A defeated boss is routed to its death here, and regular attacks wait for all
        /// condition switches and for startDelay.
        /// </summary>
        private void OnFinishIdle()
        {
            foreach (Switch condition in _conditions)
            {
                if (condition.value == false)
                    return;
            }

            if (!_fightStarted)
            {
                _fightStarted = true;
                if (_mecha)
                {
                    PlayMusic();

                    AddHud();
                }
            }

            // A defeated boss dies only within 72 pixels of the right edge, or of the left edge
            // for the normal boss; otherwise it jumps toward the right side and comes back through
            // landing.
            if (HP <= 0)
            {
                if (MathHelper.Distance(_arena.Right, Position.X) < 72)
                {
                    TriggerCutscene();

                    if (!_mecha)
                        animation.Time = 3150;
                }
                else if (MathHelper.Distance(_arena.Left, Position.X) < 72 && !_mecha)
                {
                    TriggerCutscene();

                    if (!_mecha)
                        animation.Time = 3150;
                }
                else if (!DisableHJumpToPosition)
                {
                    ChangeState("jump");
                    jumpType = JumpType.Move;
                }
                return;
            }

            idleCounter++;

            startDelay++;

            // idleCounter is always at least 1 after the increment, so startDelay decides: the
            // first two completed idle loops pass without an attack.
            if (idleCounter < 1 || startDelay < 3) return;

            idleCounter = 0;

            GorillaAttack nextAttack;

            // Rerolls until the attack differs from the previous one.
            do
            {
                nextAttack = (GorillaAttack)RNG.NextInt(0, 3);
            }
            while (nextAttack == lastAttack);

            // After a stomp, the next idle loop spends its turn on a repositioning jump to the
            // other side instead of the rolled attack. The jumped flag lets the following loop
            // attack normally.
            if (lastAttack == GorillaAttack.JumpStomp && !jumped)
            {
                ChangeState("jump");
                jumpType = JumpType.Move;
                jumped = true;
                return;
            }
            else
                jumped = false;

            // Counter 0 and 1 allow a regular attack and increment; at 2 (the usual
            // attacksRequired) the attack becomes a dash and the counter resets, giving two
            // attacks then a dash.
            if (attacksCounter >= attacksRequired)
            {
                nextAttack = GorillaAttack.Dash;
                attacksCounter = 0;
            }
            else
            {
                attacksCounter++;
            }

            switch (nextAttack)
            {
                case GorillaAttack.JumpStomp:
                    ChangeState("jump");
                    jumpType = JumpType.UpStomp;
                    break;
                case GorillaAttack.ThrowCoconut:
                    ChangeState("jump");
                    jumpType = JumpType.UpHang;
                    break;
                case GorillaAttack.Laser:
                    ChangeState("laser");
                    break;
                case GorillaAttack.Dash:
                    // Clears the previous dash's hero-hit state so the overshoot logic starts
                    // fresh.
                    _hurtHeroOnDash = false;
                    _dashOvershootOnHeroHurtTimer = 0;
                    ChangeState("dash");
                    break;
            }

            lastAttack = nextAttack;
        }
        #endregion

        #region dash
        bool dashLocked = false;
        /// <summary>
        /// The dash run is the animation window 1800–1900 ms, which is held at 1800 every frame
        /// while the boss moves. The run ends by hitting a wall, which makes it dizzy, or, after
        /// hitting the hero, by an overshoot that jumps the animation past 1900 to play out the
        /// rest.
        /// </summary>
        private void UpdateDash()
        {
            if (animation.Time >= 1800 && animation.Time < 1900)
            {
                animation.Time = 1800;

                dashLocked = true;

                particleTimer++;

                if (particleTimer % 3 == 0)
                {
                    var particle = new Particle(Loader.LoadTexture("Enemies/bossGorilla/dash_full", Loader.ContentGroup.LEVEL), Position);
                    particle.position.Y -= particle.texture.Height / 2;
                    particle.alpha = .75f;
                    particle.alphaDecay = .075f;
                    particle.spriteEffect = flipHorizontal ? SpriteEffects.FlipHorizontally : SpriteEffects.None;
                    Sandbox.Self.particleLayers[2].AddSimpleParticle(particle);
                }
                // Flipped moves right; 7.5 pixels per update, or 8.5 below half HP.
                if (flipHorizontal)
                    Velocity.X = 7.5f;
                else
                    Velocity.X = -7.5f;

                if (isPissed)
                {
                    if (flipHorizontal)
                        Velocity.X = 8.5f;
                    else
                        Velocity.X = -8.5f;
                }

                // After hitting the hero, wall collision is ignored: the dash stops within 100
                // pixels of the far wall or after 60 frames, whichever comes first, so it never
                // ends in a dizzy state.
                if (_hurtHeroOnDash)
                {
                    bool hitWall = false;

                    if (flipHorizontal)
                    {
                        hitWall = Position.X > (_arena.Right - 100);
                    }
                    else
                    {
                        hitWall = Position.X < (_arena.Left + 100);
                    }

                    // The post-decrement counts the timer down once per frame: from 60 the stop
                    // happens on the 61st frame.
                    if (hitWall || _dashOvershootOnHeroHurtTimer-- <= 0)
                    {
                        Velocity.X = 0;
                        animation.Time = 1901;
                    }

                    return;
                }

                if (flipHorizontal)
                {
                    // Probes a point 2 pixels beyond the leading edge at mid-height; touching a
                    // solid means the dash hit the wall.
                    if (Sandbox.Self.PointCastSolid(new Point(collisionBounds.Right + 2, collisionBounds.Center.Y)))
                    {
                     
                        ShakeScreen(64, 4, 20);
                        Core.Controller.VibrateController(0f, 30);
                        ChangeState("tonto");
                        Velocity.X = 0;
                        dizzyTimer = 0;
                        dizzyDamageTaken = 0;
                        // A wall hit counts as success, so the next attacksRequired goes back to
                        // depending on HP.
                        attacksFailed = 0;

                        if (_mecha && isPissed)
                            Coconut.CreateExplosionWave(Position.X, _arena);
                    }
                }
                else
                {
                    if (Sandbox.Self.PointCastSolid(new Point(collisionBounds.Left - 2, collisionBounds.Center.Y)))
                    {
                        
                        ShakeScreen(64, 4, 20);
                        Core.Controller.VibrateController(30, 0f);
                        ChangeState("tonto");
                        Velocity.X = 0;
                        dizzyTimer = 0;
                        dizzyDamageTaken = 0;
                        attacksFailed = 0;

                        if (_mecha && isPissed)
                            Coconut.CreateExplosionWave(Position.X, _arena);
                    }
                }
            }
            else
            {
                // Outside the run window: if the clock passed 1800 before the lock ever engaged,
                // it is pulled back so the run still happens; otherwise the boss stands still
                // during windup and recovery.
                if (animation.Time >= 1800 && !dashLocked)
                {
                    animation.Time = 1800;
                    return;
                }


                Velocity.X = 0;
            }
        }
        /// <summary>
        /// Reached only when the dash animation completes without a wall hit, since a wall hit
        /// switches to dizzy; the miss is counted and the boss jumps to reposition.
        /// </summary>
        private void OnFinishDash()
        {
            attacksFailed++;
            Velocity.X = 0;
            ChangeState("jump");
            jumpType = JumpType.Move;
        }
        #endregion

        #region jump
        private void UpdateJumpPrepare()
        {

        }

        /// <summary>
        /// During landing the X captured at touchdown overrides any horizontal drift before the
        /// base post-update runs.
        /// </summary>
        public override void PostUpdate()
        {
            if (currentState.name == "landing")
            {
                if (_areialXPosition != 0)
                    Position.X = _areialXPosition;
            }

            base.PostUpdate();
        }

        /// <summary>
        /// Launches the jump by type. Move picks the edge opposite the nearer one and spreads the
        /// distance over 77 updates: from x 900 with the arena's left at 100, the target is 200 and
        /// Velocity.X = -700 / 77 ≈ -9.1. A defeated boss always takes the right-side branch.
        /// </summary>
        private void OnFinishJumpPrepare()
        {
            ChangeState("jump__air");
            switch (jumpType)
            {
                case JumpType.UpHang:
                    Velocity.Y = -9;
                    break;
                case JumpType.UpStomp:
                    Velocity.Y = -13;
                    break;
                case JumpType.Move:
                    Velocity.Y = -10;

                    if (MathHelper.Distance(Position.X, _arena.Left) > MathHelper.Distance(Position.X, _arena.Right) && HP > 0)
                    {
                        Velocity.X = (-Position.X + _arena.Left + 100) / 77f;
                        flipHorizontal = false;
                    }
                    else
                    {
                        Velocity.X = (-Position.X + _arena.Right - 100) / 77f;
                        flipHorizontal = true;
                    }
                    // Move becomes Fall so UpdateJumpAir watches for the ground while airborne.
                    jumpType = JumpType.Fall;
                    break;
            }
        }
        private void UpdateJumpAir()
        {
            switch (jumpType)
            {
                case JumpType.UpHang:
                    // Grabs hold on the way down (Velocity.Y at least 1) once below the arena top,
                    // and drops 32 leaves from a strip at the camera top, 40 pixels wider on each
                    // side than the boss.
                    if (Velocity.Y >= 1 && Position.Y > _arena.Top)
                    {
                        Velocity.Y = 0;
                        ApplyGravity = false;
                        ChangeState("hanging_idle");
                        hangAttacksCounter = 0;

                        Rectangle leafSpawn = new Rectangle(collisionBounds.Left, Sandbox.Self.camera.GetCameraBounds().Top,
                            collisionBounds.Width, 64);
                        leafSpawn.Inflate(40, 0);

                        for (int i = 0; i < 32; i++)
                        {
                            AddLeaf(RNG.NextVector2(leafSpawn));
                        }
                    }
                    break;
                case JumpType.UpStomp:
                    // Once above the arena top, gravity is switched off and the boss hangs out of
                    // view for the drop attack's countdown.
                    if (Position.Y < _arena.Top)
                    {
                        ApplyGravity = false;
                        ChangeState("dropAttack");
                        dropCounter = 0;
                    }
                    break;
                case JumpType.Fall:
                    // Records the touchdown X for PostUpdate and shakes the screen as the landing
                    // starts.
                    if (onSolidGround)
                    {
                        _areialXPosition = Position.X;
                        Velocity.X = 0;
                        ChangeState("landing");
                        ShakeScreen(64, 3, 25);
                        Core.Controller.VibrateController(15, 15);
                    }

                    break;
                case JumpType.Move:

                    break;
            }
        }
        #endregion 

        #region dropAttack
        /// <summary>
        /// Counts 120 updates hidden above the arena, holding the animation at 0 and dropping
        /// leaves above the hero every third update. It then reappears 200 pixels above the arena
        /// top over the hero's X, clamped to the arena, and falls. The impact frame at 1490 ms
        /// plays only after touching ground within 300 pixels of the floor.
        /// </summary>
        private void UpdateDropAttack()
        {
            dropCounter++;

            if (dropCounter == 120 && !ApplyGravity)
            {
                ApplyGravity = true;
                Position.X = Sandbox.Self.hero.Position.X;
                Position.X = MathHelper.Clamp(Position.X, _arena.Left, _arena.Right);
                Position.Y = _arena.Top - 200;

                VerifyFacing();
            }
            else
            {
                if (!ApplyGravity)
                {
                    animation.Time = 0;

                    if (dropCounter % 3 == 0)
                    {
                        AddLeaf(new Vector2(Sandbox.Self.hero.collisionBounds.Center.X + RNG.NextInt(-64, 64),
                                    Sandbox.Self.camera.GetCameraBounds().Top));
                    }
                }
            }

            if (ApplyGravity && onSolidGround && animation.Time < 1450 && Position.Y > _arena.Bottom - 300)
            {
                animation.Time = 1490;
                ShakeScreen(64, 4, 25);

                Core.Controller.VibrateController(30, 30);

                // Below half HP the mecha also sends an explosion wave from the impact point.
                if (_mecha && isPissed)
                    Coconut.CreateExplosionWave(Position.X, _arena);
            }
            else if (animation.Time < 1490)
            {
                animation.Time = 0;
            }
        }
        private void OnFinishDropAttack()
        {
            VerifyFacing();
            ChangeState("idle");
        }
        #endregion

        #region hang
        private void UpdateHangIdle()
        {

        }
        private void OnFinishHangIdle()
        {
            ChangeState("hanging_attack");
        }
        /// <summary>
        /// From 770 ms the coconut follows the animation's "coco_point", being created on first
        /// use. When that point disappears it is thrown from "coco_release" with the current facing
        /// and throw index, and the reference is cleared so the next throw makes a new coconut.
        /// </summary>
        private void UpdateHangAttack()
        {
            if (animation.Time >= 770)
            {
                Vector2? coco_position = animation.GetPoint("coco_point");
                if (coco_position != null)
                {
                    if (coconut == null)
                    {
                        coconut = new Coconut(_mecha, _arena);
                        Sandbox.Self.AddObject(coconut);
                    }
                    coconut.UpdatePosition(coco_position.Value);
                }
                else
                {
                    if (coconut != null)
                    {
                        var releasePosition = animation.GetPoint("coco_release");

                        if (releasePosition != null)
                        {
                            coconut.UpdatePosition(releasePosition.Value);
                            coconut.Release(flipHorizontal, hangAttacksCounter);
                            coconut = null;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Throw indices 0, 1 and 2 give three throws per hang unless HP is gone; then gravity
        /// returns and the boss falls as a Fall jump.
        /// </summary>
        private void OnFinishHangAttack()
        {
            hangAttacksCounter++;
            if (hangAttacksCounter < 3 && HP > 0)
            {
                ChangeState("hanging_idle");
            }
            else
            {
                jumpType = JumpType.Fall;
                ChangeState("jump__air");
                ApplyGravity = true;
            }
        }
        #endregion

        #region landing
        /// <summary>
        /// The boss is set to idle first; a defeated boss past the arena centre turns left and
        /// starts dying, while one on the left half idles again and jumps toward the right from
        /// there.
        /// </summary>
        private void OnFinishLanding()
        {
            VerifyFacing();
            ChangeState("idle");
            if (HP <= 0)
            {
                if (Position.X > _arena.Center.X)
                {
                    flipHorizontal = false;

                    if (!_mecha)
                    {
                        ChangeState("morte");
                        animation.Time = 3150;
                    }

                    TriggerCutscene();
                }
                else
                    jumpType = JumpType.Move;
            }
        }
        #endregion

        #region dizzy
        /// <summary>
        /// While undamaged, the dizzy animation loops back from 1800 to 1000 ms: 4 extra loops, or
        /// 2 for the mecha. Reaching the 200-damage cap jumps once to 1800 so the spell ends early.
        /// </summary>
        private void UpdateDizzy()
        {
            int dizzyTimerTotal = _mecha ? 2 : 4;

            if (animation.Time > 1800 && dizzyTimer < dizzyTimerTotal && dizzyDamageTaken < 200)
            {
                animation.Time = 1000;
                dizzyTimer++;
            }

            if (dizzyDamageTaken >= 200 && !_skipDizzy)
            {
                _skipDizzy = true;
                animation.Time = 1800;
            }
        }
        /// <summary>
        /// Makes the early skip to 1800 happen once per dizzy spell; cleared when the dizzy
        /// animation finishes.
        /// </summary>
        bool _skipDizzy;
        private void OnFinishDizzy()
        {
            _skipDizzy = false;
            ChangeState("jump");
            jumpType = JumpType.Move;
        }
        #endregion

        #region laser
        /// <summary>
        /// The screen shakes lightly while the laser fires, between 4170 and 5180 ms.
        /// </summary>
        private void UpdateLaser()
        {
            if (animation.Time.Between(4170, 5180))
            {
                ShakeScreen(2, 3, 1);
                Core.Controller.VibrateController(5f, 5f);
            }
        }

        /// <summary>
        /// Mecha death pose: runs at normal speed and loops the firing section 4170–5800 ms for as
        /// long as the state lasts.
        /// </summary>
        private void UpdateLaserMorte()
        {
            animation.Speed = 1;

            if (animation.Time.Between(4170, 6000))
            {
                ShakeScreen(2, 3, 1);
                Core.Controller.VibrateController(10f, 10f);
            }

            if (animation.Time > 5800)
                animation.Time = 4170;
        }

        private void OnFinishLaser()
        {
            ChangeState("idle");
        }
        #endregion

        #region bossDeath
        bool _flashedScreenOnDeath;
        /// <summary>
        /// Keeps the animation at or past 3150 ms, stops the stage timer and fades the shader out.
        /// The boss faces away from the nearer edge. Once past 6050 ms it flashes the screen a
        /// single time and scatters 300 sparkles.
        /// </summary>
        private void UpdateDeath()
        {
            StageTimeCounter.StopTime();
            gorilationFactor = gorilationFactor.StepTowards(0, .02f);

            if (animation.Time < 3150) animation.Time = 3150;

            animation.CurrentAnimation.Looping = false;

            if (MathHelper.Distance(Position.X, _arena.Right) < MathHelper.Distance(Position.X, _arena.Left))
            {
                flipHorizontal = false;
            }
            else
            {
                flipHorizontal = true;
            }


            if (animation.Time > 6050 && !_flashedScreenOnDeath)
            {
                _flashedScreenOnDeath = true;

                Sandbox.Self.AddObject(new ScreenFlash(120, 0.025f));

                if (_mecha)
                {
                    if (CutSceneManager.CurrentCutScene is CutScene102GorilaDeath)
                    {
                        ((CutScene102GorilaDeath)CutSceneManager.CurrentCutScene).RespositionCamera();
                    }
                }

                Rectangle cameraBounds = Sandbox.Self.camera.GetCameraBounds();

                // Moves the spawn area's top up 300 pixels and its bottom up 150, so sparkles also
                // start above the view and drift down.
                cameraBounds.Y -= 300;
                cameraBounds.Height += 150;

                for (int i = 0; i < 300; i++)
                {
                    AnimatedParticle particle = new AnimatedParticle(Loader.LoadTexture("Particles/sparkle" + RNG.NextInt(1, 4), Loader.ContentGroup.LEVEL), RNG.NextVector2(cameraBounds), 2, 6, LoopType.InfiniteLoop);
                    particle.alpha = 2.8f;
                    particle.alphaDecay = 0.01f;
                    particle.velocity.Y = RNG.NextFloat(0.65f, 2f);
                    Sandbox.Self.particleLayers[RNG.NextInt(0, 4)].AddSimpleParticle(particle);
                }
            }
        }
        /// <summary>
        /// Removes the boss; the normal boss also grants the no-damage achievement if no hit landed
        /// during this fight.
        /// </summary>
        private void OnFinishDeath()
        {
            kill = true;

            if (!_mecha)
            {
                AchievementSystem.Achieve(2);
                if (willEarnAchievement)
                    SteamManager.ToggleAchievement("NO_DAMAGE_BOSS_WORLD2");
            }
            else
            {
                AchievementSystem.Achieve(17);
            }
        }
        #endregion
        #endregion

        /// <summary>
        /// Shakes the camera and drops the given number of leaves from a 72-pixel strip that starts
        /// 48 pixels above the view.
        /// </summary>
        public static void ShakeScreen(int particles, float intensity = 2, int duration = 20)
        {
            Sandbox.Self.cameraManager.ShakeCamera(duration, intensity);

            Rectangle cameraBounds = Sandbox.Self.camera.GetCameraBounds();

            Rectangle leafSpawn = new Rectangle(cameraBounds.Left, cameraBounds.Top - 48,
                cameraBounds.Width, 72);

            for (int i = 0; i < particles; i++)
            {
                Particle particle = new Particle(Loader.LoadTexture("Particles/leaf" + RNG.NextInt(1, 3), Loader.ContentGroup.LEVEL),
                    RNG.NextVector2(leafSpawn));
                particle.velocity.Y = RNG.NextFloat(1.5f, 5);
                particle.velocity.X = RNG.NextFloat(-.5f, .5f);
                particle.alphaDecay = 0.0025f;
                particle.angle = RNG.NextFloat(0, MathHelper.TwoPi);
                Sandbox.Self.particleLayers[RNG.NextInt(0, 4)].AddSimpleParticle(particle);
            }
        }

        private static void AddLeaf(Vector2 position)
        {
            Particle particle = new Particle(Loader.LoadTexture("Particles/leaf" + RNG.NextInt(1, 3), Loader.ContentGroup.LEVEL), position);
            particle.velocity.Y = RNG.NextFloat(1.5f, 5);
            particle.velocity.X = RNG.NextFloat(-.5f, .5f);
            particle.alphaDecay = 0.0025f;
            particle.angle = RNG.NextFloat(0, MathHelper.TwoPi);
            Sandbox.Self.particleLayers[RNG.NextInt(0, 4)].AddSimpleParticle(particle);
        }

        public override void OnCollide(Object2D otherObject)
        {

        }

        /// <summary>
        /// Takes the first "collision_bound" rectangle of the current frame; frames without one
        /// keep the previous bounds.
        /// </summary>
        public override void CalculateCollisionBounds()
        {
            animation.CharLocation = Position;

            int count = animation.GetRectangles("collision_bound", _collisionBoundsRects);

            if (count > 0)
                collisionBounds = _collisionBoundsRects[0];

        }
        /// <summary>
        /// Nothing runs until the hero-on-arena switch is on. Hurt checks and animation speed are
        /// updated before base.Update moves the boss.
        /// </summary>
        public override void Update(GameTime gameTime)
        {
            if (!_heroOnArenaSwitch.value)
                return;

            animation.CharLocation = Position;

            VerifyHurtHero();
            VerifyIsPissed();

            base.Update(gameTime);


            // Undoes this frame's downward step when standing on ground, so the boss does not
            // sink.
            if (onSolidGround)
            {
                if (Velocity.Y > 0)
                {
                    Position.Y -= Velocity.Y;
                    Velocity.Y = 0;
                }
            }
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            if (kill)
                return;

            if (!_heroOnArenaSwitch.value)
                return;

            effectList.Clear();

            // The shader factor climbs by 0.005 per draw, so it reaches 0.5 after 100 draws below
            // half HP.
            if (isPissed)
            {
                if (HP > 0)
                    gorilationFactor = gorilationFactor.StepTowards(.5f, .005f);
                _gorillize.Parameters["factor"].SetValue(gorilationFactor);
                effectList.Add(_gorillize);
            }

            if (tintTimer > 0)
            {
                // The damage tint fades with tintTimer: at 10 it is full strength, at 5 half.
                ShaderManager.tintEffect.Parameters["tintColor"].SetValue((damageTint * (tintTimer / 10f)).ToVector4());
                effectList.Add(ShaderManager.tintEffect);
            }

            animation.Draw(effectList, (float)HeroGame.GameTime.ElapsedGameTime.TotalMilliseconds, spriteBatch);

            if (HeroGame.DrawDebug)
            {
                spriteBatch.DrawRectangle(collisionBounds, Color.Red * .5f);
            }
        }

        /// <summary>
        /// The normal boss takes x34 while vulnerable and raw damage otherwise, adding all of it to
        /// the dizzy cap. The mecha takes x16 or x8 and never fills the cap. For example, hits of 1
        /// in the vulnerable window become 34 each, so the sixth brings the dizzy total to 204 and
        /// ends the spell.
        /// </summary>
        public override bool Hurt(int damage, int invulTime = 0)
        {
            if (this.invulTime > 0) return false;

            if (!_mecha)
            {
                if (isVulnerable)
                    damage *= 34;

                dizzyDamageTaken += damage;
            }
            else
            {
                if (isVulnerable)
                    damage *= 16;
                else
                    damage *= 8;

            }

            HP -= damage;
            this.invulTime = invulTime;
            // Tint length grows with damage: 34 damage gives 2 + 17 = 19.
            tintTimer = 2 + damage / 2;

            return base.Hurt(damage, invulTime);
        }

        /// <summary>
        /// Checks each hurt rectangle of the current frame against the hero and stops after the
        /// first overlap, so one frame deals at most one hit of 2.
        /// </summary>
        void VerifyHurtHero()
        {
            if (ignoreCollisionWith.Contains(typeof(Hero))) return;

            int length = animation.GetRectangles("hurt", _hurtBoundsRects);

            for (int i = 0; i < length; i++)
            {
                Rectangle boundsRect = _hurtBoundsRects[i];

                if (boundsRect.Intersects(Sandbox.Self.hero.collisionBounds))
                {
                    float knockX = 1;

                    // A dash hit knocks the hero back 2.5 times as far, and the first one starts
                    // the 60-frame overshoot in UpdateDash.
                    if (currentState.name == "dash" && !Sandbox.Self.hero.ethereal)
                    {
                        knockX = 2.5f;

                        if (!_hurtHeroOnDash)
                        {
                            _hurtHeroOnDash = true;
                            _dashOvershootOnHeroHurtTimer = 60;
                        }
                        Sandbox.Self.cameraManager.ShakeCamera(3, 25);
                    }

                    bool hurtSucessfull = Sandbox.Self.hero.Hurt(2, boundsRect, true, false, knockX);

                    if (hurtSucessfull)
                    {
                        willEarnAchievement = false;
                        Trace.WriteLine("Gorilla hited hero");
                    }

                    return;
                }
            }
        }

        public override string CalculateDrops()
        {
            return "NoDrop";
        }

        public Texture2D LoadHealthBarTexture()
        {
            if (_mecha)
            {
                return Loader.LoadLanguageDependentTexture("Hud/HealthBar/HP_name_gorillamec", Loader.ContentGroup.LEVEL);
            }
            return Loader.LoadLanguageDependentTexture("Hud/HealthBar/HP_name_gorilla", Loader.ContentGroup.LEVEL);
        }

        /// <summary>
        /// HP over MaxHP, e.g. 400 / 800 = 0.5 for the health bar.
        /// </summary>
        public float GetHealthRatio()
        {
            return HP / MaxHP;
        }

        #region gorillizeShader
        #endregion
    }
}
