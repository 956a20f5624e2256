/*
 * Runs a Spriter-animated scorpion boss as a state machine. Each state name doubles as an
 * animation name, and most transitions happen in animation finish callbacks. The fight repeats a
 * cycle: walk right to the next StopPoint marker, stomp three times to start falling debris, walk
 * on, then rear up and strike with the tail. A sting that lands on sand leaves the tail exposed,
 * and only sword hits on it lower HP. A melee swipe interrupts walking when the hero comes close.
 * On death the boss unlocks the next world, saves the game and starts a stage transition.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using FMOD;
using MelneTia.Engine.Core;
using MelneTia.Core;
using MelneTia.Engine;
using MelneTia.Engine.Core.Particles;
using MelneTia.Scenes;
using MelneTia.Objects.GameObjects;
using MelneTia.Objects.Platforms;
using MelneTia.Objects.Bosses;
using MelneTia.Objects.Enemies;
using MelneTia.src.Engine;

namespace MelneTia.Objects
{
    class ScorpionBoss : Enemy, IHealthBar
    {
        OldSpriterImplementation.Monogame.ShadedAnimator animation;
        /// <summary>
        /// OnFinishIdle keeps the boss in Idle until this switch is on.
        /// </summary>
        Switch cutsceneEndedSwitch = SwitchManager.local.GetSwitch("cut_end");
        /// <summary>
        /// Counts down by one per update; set to 180 after a melee swipe, and it must be zero
        /// before OnFinishWalk starts another.
        /// </summary>
        int attackMeleeCooldown;

        /// <summary>
        /// cycles counts finished loops of the weak animation; currentAreaIndex is the number of
        /// the next StopPoint marker to look up.
        /// </summary>
        int cycles = 0;
        int currentAreaIndex = 0;

        /// <summary>
        /// vulnDamageTaken caps damage per exposure at 200; debrisAttackCount counts stomps toward
        /// three; debrisFallCounter holds the updates of falling debris left; standupTimer measures
        /// time in the standing phase before the tail strike.
        /// </summary>
        int vulnDamageTaken = 0;
        int debrisAttackCount = 0;
        int debrisFallCounter = 0;
        int standupTimer = 0;

        /// <summary>
        /// debrisAttackInProgress marks an Attack as a stomp rather than a melee swipe.
        /// debrisAttackDone means the stomps are over, so the next arrival at a target starts the
        /// stand-up.
        /// </summary>
        bool debrisAttackDone = false;
        bool debrisAttackInProgress = false;
        bool introHappened = false;

        /// <summary>
        /// Cleared on the first update that the hero is below max HP and never set back, so the
        /// no-damage achievement needs a fight without taking damage.
        /// </summary>
        bool willEarnAchiev = true;

        public Object2D dummyObject;

        float targetWalkX = 0;

        FMOD.Channel bossMusic;

        public ScorpionBoss()
            : base(null, null)
        {
            animation = new OldSpriterImplementation.Monogame.ShadedAnimator("Content/Enemies/bossScorpion/scorpion.scml", "Enemies/bossScorpion");

            _tintEffectColor = ShaderManager.tintEffect.Parameters["tintColor"];

            // ChangeState plays the animation with the state's name, so every name here must also
            // exist in the Spriter file. The Turn and Return states have empty updates and advance
            // only through their finish callbacks.
            AddState("Intro", UpdateIntro);
            AddState("Idle", UpdateIdle);
            AddState("Walk", UpdateWalk);
            AddState("Attack", UpdateAttack);
            AddState("Attack 2 Turn", () => { });
            AddState("Attack 2 Walk", UpdateStandupWalk);
            AddState("Attack 2 Idle", UpdateStandupIdle);
            AddState("Attack 2 Attack", UpdateStandupAttack);
            AddState("Attack 2 Weak", UpdateStandupWeak);
            AddState("Attack 2 Return", () => { });
            AddState("Death", UpdateDeath);

            animation.AddFinishCallback("Intro", OnFinishIntro);
            animation.AddFinishCallback("Idle", OnFinishIdle);
            animation.AddFinishCallback("Walk", OnFinishWalk);
            animation.AddFinishCallback("Attack", OnFinishAttack);
            animation.AddFinishCallback("Attack 2 Turn", OnFinishStandup);
            animation.AddFinishCallback("Attack 2 Walk", OnFinishStandupWalk);
            animation.AddFinishCallback("Attack 2 Idle", OnFinishStandupIdle);
            animation.AddFinishCallback("Attack 2 Weak", OnFinishStandupWeak);
            animation.AddFinishCallback("Attack 2 Attack", OnFinishStandupAttack);
            animation.AddFinishCallback("Attack 2 Return", OnFinishStandupReturn);

            animation.AddFinishCallback("Death", OnFinishDeath);

            dummyObject = new Object2D(null);

            ChangeState("Idle");
            currentAreaIndex = 0;
            spriteLayer = 1;

            // GetHealthRatio divides by the same 800.
            HP = 800;

            SoundManager.CreateSound("scorp_quake", "Content/Enemies/bossScorpion/Scorpion Chao tremendo.ogg", MODE.LOOP_OFF | MODE._2D);
            SoundManager.CreateSound("scorp_tail_sand", "Content/Enemies/bossScorpion/Scorpion Cauda na areia.ogg", MODE.LOOP_OFF | MODE._2D);
            SoundManager.CreateSound("scorp_tail_rock", "Content/Enemies/bossScorpion/Scorpion Cauda na pedra.ogg", MODE.LOOP_OFF | MODE._2D);

            SoundManager.CreateSound("bossTheme", "Content/Music/All/boss.ogg", MODE.LOOP_NORMAL | MODE._2D);
            // Loop points are in milliseconds: 240 * 60 = 14,400 ms to 880 * 60 = 52,800 ms. On
            // death the channel seeks to the loop end with looping off, so the track plays past
            // it.
            SoundManager.soundList["bossTheme"].setLoopPoints(240 * 60, TIMEUNIT.MS, 880 * 60, TIMEUNIT.MS);

            MelneTia.Engine.Music.DisconectedMelodyEventManager.CreateDisconectedMelodyEvent("boss4Start", "Content/Sound/Level 4/boss4start" + LanguageManager.GetCurrentLanguagePrefix(true) + ".ogg");
        }

        /// <summary>
        /// Buffers filled in place by the animation's rectangle queries; their lengths bound how
        /// many rectangles can be read.
        /// </summary>
        Rectangle[] _hitRects = new Rectangle[10];
        Rectangle[] _hurtRects = new Rectangle[4];
        Rectangle[] _stingRects = new Rectangle[2];
        /// <summary>
        /// Stops the ordinary Scorpion enemies from dropping items, then sends the boss walking to
        /// x = 404 before any StopPoint lookup.
        /// </summary>
        public override void Trigger()
        {
            foreach (var c in Sandbox.Self.GetObjects<Scorpion>())
                c.NoDrop = true;

            ChangeState("Walk");
            targetWalkX = 404;
            base.Trigger();
        }

        /// <summary>
        /// Callers also add to standupTimer, so the 480 threshold is reached at different rates.
        /// While repositioning it gains 1 per update; in Attack 2 Idle it gains 2 (241 updates); in
        /// Attack 2 Walk with the hero in range it gains 3.
        /// </summary>
        void VerifyStandupAttack()
        {
            standupTimer++;

            if (standupTimer > 8 * 60)
            {
                ChangeState("Attack 2 Attack");
                animation.Speed = 1;
            }
        }

        /// <summary>
        /// Reads the X of the marker named StopPoint plus the index, then advances the index, so
        /// calls step through StopPoint 0, 1, 2 and so on. If the lookup throws, the catch moves
        /// the target right by the boss's X plus 1200 and leaves the index unchanged.
        /// </summary>
        void VerifyNextWalkPosition()
        {
            try
            {
                targetWalkX = Sandbox.Self.GetObjectByName<CustomMarker>("StopPoint " + currentAreaIndex.ToString()).Position.X;
                currentAreaIndex++;
            }
            catch { targetWalkX += this.Position.X + 1200; }
        }

        /// <summary>
        /// The frame's hit and hurt rectangles both deal 2 damage to the hero on contact, checked
        /// on every update.
        /// </summary>
        void VerifyHurtHero()
        {
            var hitRectsCount = animation.GetRectangles("hit", _hitRects);

            for (int i = 0; i < hitRectsCount; i++)
            {
                var c = _hitRects[i];
                if (c.Intersects(Sandbox.Self.hero.collisionBounds))
                    Sandbox.Self.hero.Hurt(2, c);
            }

            var hurtRectsCount = animation.GetRectangles("hurt", _hurtRects);

            for (int i = 0; i < hurtRectsCount; i++)
            {
                var c = _hurtRects[i];
                if (c.Intersects(Sandbox.Self.hero.collisionBounds))
                    Sandbox.Self.hero.Hurt(2, c);
            }
        }

        /// <summary>
        /// The animation is positioned first so its collision_bounds rectangle comes out in world
        /// space; a frame without one keeps the previous bounds.
        /// </summary>
        public override void CalculateCollisionBounds()
        {
            animation.CharLocation = Position;
            dummyObject.Position = Position + new Vector2(128, 0);

            var rect = animation.GetRectangle("collision_bounds");

            if (rect.HasValue)
            {
                var r = rect.Value;
                collisionBounds = r;
            }
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            // X is snapped to a whole pixel for drawing. While tintTimer is positive, the tint
            // shader is added with white, which flashes the boss after a sting hit.
            animation.CharLocation = Position;
            animation.CharLocation.X = animation.CharLocation.intX();
            effectList.Clear();

            if (tintTimer > 0)
            {
                _tintEffectColor.SetValue(Color.White.ToVector4());
                effectList.Add(ShaderManager.tintEffect);
            }

            animation.Draw(effectList, (float)HeroGame.GameTime.ElapsedGameTime.TotalMilliseconds, spriteBatch);
        }

        List<Microsoft.Xna.Framework.Graphics.Effect> effectList = new List<Microsoft.Xna.Framework.Graphics.Effect>();
        readonly Microsoft.Xna.Framework.Graphics.EffectParameter _tintEffectColor;

        /// <summary>
        /// After the intro, the hero is held inside the camera's horizontal bounds.
        /// </summary>
        public override void PostUpdate()
        {
            if (introHappened)
            {
                var bounds = Sandbox.Self.camera.GetCameraBounds();
                Sandbox.Self.hero.Position.X = MathHelper.Clamp(Sandbox.Self.hero.Position.X, bounds.Left, bounds.Right);
            }

            base.PostUpdate();
        }

        public override void Update(GameTime gameTime)
        {
            if (Sandbox.Self.hero.currentHP < Sandbox.Self.hero.maxHP)
                willEarnAchiev = false;

            if (attackMeleeCooldown > 0)
                attackMeleeCooldown--;

            if (debrisFallCounter > 0)
                VerifyFallDebris();

            // Attack sets its own speed in UpdateAttack: 1.3 for stomps and 1 for swipes.
            if (currentState.name != "Attack")
                animation.Speed = .7f;

            VerifyHurtHero();

            dummyObject.Position = Position + new Vector2(112, 0);

            base.Update(gameTime);

            // Y is truncated to a whole pixel after the base update.
            Position.Y = Position.intY();
        }

        /// <summary>
        /// Called each update while debrisFallCounter is positive, so for 600 updates after the
        /// third stomp. X positions are random across the camera bounds widened 80 pixels to the
        /// right. Rubble particles (30% per update) start at y = 172, and DebrisAlert objects (6%
        /// per update) appear at y = 230.
        /// </summary>
        void VerifyFallDebris()
        {
            debrisFallCounter--;
            var bounds = Sandbox.Self.camera.GetCameraBounds();
            bounds.Width += 80;
            Vector2 vector2 = RNG.NextVector2(bounds);
            vector2.Y = 172;

            if (RNG.NextBool(0.3f))
            {
                var p = new MelneTia.Engine.Core.Particles.Particle(Loader.LoadTexture("Enemies/bossScorpion/rubble_part" + RNG.NextInt(1, 4).ToString(), Loader.ContentGroup.LEVEL), vector2);
                p.acceleration.Y = 0.1f;
                p.alpha = 2;
                p.alphaDecay = 0.01f;
                p.angle = RNG.NextFloat(0, MathHelper.Pi);
                var particle = p;

                var layerId = RNG.NextInt(2, 4);

                Sandbox.Self.particleLayers[layerId].AddSimpleParticle(particle);
            }

            if (RNG.NextBool(0.06f))
            {
                Vector2 vector2_2 = RNG.NextVector2(bounds);
                vector2_2.Y = 230;
                Sandbox.Self.AddObject(new DebrisAlert(vector2_2, 1f));
            }
        }

        /// <summary>
        /// Picks the state by name and, by default, restarts the animation with the same name; that
        /// animation's finish callback then decides the next transition.
        /// </summary>
        public override void ChangeState(string state, bool changeAnimation = true)
        {
            currentState = states[state];

            if (changeAnimation)
                animation.Play(state);

            stateChanged = true;
        }

        /// <summary>
        /// Each particle_point on the current frame, offset by Position, emits one particle. If a
        /// slope lies 6 pixels below the point, a faint small sand grain (alpha 0.75, scale 0.2,
        /// growing) replaces the rubble chip.
        /// </summary>
        void VerifySpawnParticles()
        {
            foreach (var Point in animation.GetPoints("particle_point"))
            {
                for (int i = 0; i < 1; i++)
                {
                    var tex = Loader.LoadTexture("Enemies/bossScorpion/rubble_part" + RNG.NextInt(1, 4).ToString(), Loader.ContentGroup.LEVEL);
                    var isSand = false;

                    if (Sandbox.Self.PointCastSlope((Point + Position + new Vector2(0, 6)).ToPoint()))
                    {
                        tex = Loader.LoadTexture("Enemies/bossScorpion/sand", Loader.ContentGroup.LEVEL);
                        isSand = true;
                    }

                    var p = new MelneTia.Engine.Core.Particles.Particle(tex, Point + Position);
                    p.acceleration.Y = 0.1f;
                    p.alpha = isSand ? .75f : 2;
                    p.scaleVariation = isSand ? .03f : 0;
                    p.alphaDecay = 0.02f;
                    p.angle = RNG.NextFloat(0, MathHelper.Pi);
                    p.velocity = RNG.NextVector2(-2, 2, -2.5f, -1.25f);
                    p.scale = isSand ? .2f : 1;
                    p.rotation = RNG.NextFloat(-0.1f, 0.1f);
                    var particle = p;

                    Sandbox.Self.particleLayers[1].AddSimpleParticle(particle);
                }
            }
        }

        #region Intro

        void UpdateIntro()
        {
            VerifySpawnParticles();
        }

        /// <summary>
        /// Gravity and solid collision are switched off here, so the boss keeps the height the
        /// intro left it at. The first StopPoint becomes the walk target.
        /// </summary>
        void OnFinishIntro()
        {
            introHappened = true;
            ChangeState("Idle");
            ApplyGravity = false;
            collidesWithSolid = false;
            // The health bar is added when this 790-unit ActionTimer fires.
            MelneTia.Core.Utils.ActionTimer actionTimer = new MelneTia.Core.Utils.ActionTimer(790, new Action(AddHud));
            VerifyNextWalkPosition();
        }

        void AddHud()
        {
            Sandbox.Self.hud.hudParts.Add((HUD.HudPart)new HUD.BossHealthBar((Bosses.IHealthBar)this)
            {
                Offset = new Vector2(0.0f, 4f)
            });
        }

        #endregion

        #region Idle

        void UpdateIdle()
        {
        }

        void OnFinishIdle()
        {
            // Idle ends only when its animation finishes, and then only if the boss has not passed
            // its target.
            if (!introHappened || !cutsceneEndedSwitch.value) return;

            if (Position.X <= targetWalkX)
                ChangeState("Walk");
        }
        #endregion

        #region Walk

        void UpdateWalk()
        {
            VerifySpawnParticles();

            // Moves 1.5 pixels per update, with a hard stop at x = 13912.
            if (Position.X < 13912) Position.X += 1.5f;
            else ChangeState("Idle");
        }

        /// <summary>
        /// Decisions happen only at the end of a walk cycle. A melee swipe comes first if the hero
        /// is no more than 270 pixels right of the boss (or anywhere left of it) and the cooldown
        /// is zero. Otherwise, on reaching the target, the first arrival plays the intro and
        /// schedules the music. Later arrivals alternate between the three stomps and the stand-up,
        /// which also resets the stomp bookkeeping.
        /// </summary>
        void OnFinishWalk()
        {
            if (Sandbox.Self.hero.Position.X <= Position.X + 270 && attackMeleeCooldown == 0)
            {
                debrisAttackInProgress = false;
                ChangeState("Attack");
            }
            else if (Position.X >= targetWalkX)
            {
                if (!introHappened)
                {
                    var timer = new MelneTia.Core.Utils.ActionTimer(52, new Action(PlayMusic));

                    ChangeState("Intro");
                }
                else if (!debrisAttackDone)
                {
                    ChangeState("Attack");
                    debrisAttackInProgress = true;
                }
                else
                {
                    ChangeState("Attack 2 Turn");

                    debrisAttackInProgress = false;
                    debrisAttackDone = false;
                    debrisAttackCount = 0;
                }
            }
        }

        void PlayMusic()
        {
            // Boss music goes to the scene music group and the spoken start event to the voices
            // group.
            bossMusic = SoundManager.PlaySound("bossTheme", false, ChannelGroupManager.SceneMusic);

            MelneTia.Engine.Music.DisconectedMelodyEventManager.PlayDisconectedEvent("boss4Start", ChannelGroupManager.MusicVoices);
        }
        #endregion

        #region Attack

        void UpdateAttack()
        {
            VerifySpawnParticles();

            // Camera shake and controller rumble repeat on every update while the animation time
            // is between 450 and 550.
            if (animation.Time.Between(450, 550))
            {
                Sandbox.Self.cameraManager.ShakeCamera(10, 3, false, false);
                MelneTia.Core.Controller.VibrateController(10);
            }

            animation.Speed = debrisAttackInProgress ? 1.3f : 1f;
        }

        /// <summary>
        /// The state is not changed between stomps. Each stomp's end adds to the count and shakes
        /// briefly. The third stomp starts a 600-update debris fall with a long quake, then walks
        /// to the next StopPoint. A melee swipe just resumes walking with a 180-update cooldown.
        /// </summary>
        void OnFinishAttack()
        {
            if (debrisAttackInProgress)
            {
                debrisAttackCount++;
                Sandbox.Self.cameraManager.ShakeCamera(24, 1, false, false);
                MelneTia.Core.Controller.VibrateController(30);

                if (debrisAttackCount >= 3)
                {
                    debrisAttackInProgress = false;
                    debrisAttackDone = true;
                    debrisFallCounter = 600;

                    SoundManager.PlaySceneSoundFX("scorp_quake");

                    Sandbox.Self.cameraManager.ShakeCamera(700, 2, false, false);
                    MelneTia.Core.Controller.VibrateController(1000);

                    ChangeState("Walk");
                    VerifyNextWalkPosition();
                }
            }
            else
            {
                ChangeState("Walk");
                attackMeleeCooldown = 60 * 3;
            }
        }
        #endregion

        #region Stand up

        /// <summary>
        /// standupTimer restarts as the standing phase begins.
        /// </summary>
        void OnFinishStandup()
        {
            ChangeState("Attack 2 Idle");
            standupTimer = 0;
        }

        #region Walk

        void UpdateStandupWalk()
        {
            // Keeps the hero 400 to 460 pixels right of the boss. The boss steps forward when the
            // hero is farther, backs up with the animation reversed when closer, and charges the
            // timer faster while the hero is in range.
            if (Sandbox.Self.hero.Position.X > Position.X + 460)
            {
                Position.X += 1.5f;
                animation.Speed = 1;
            }
            else if (Sandbox.Self.hero.Position.X < Position.X + 400)
            {
                Position.X -= 1.5f;
                animation.Speed = -1;
            }
            else
            {
                standupTimer += 2;
            }
            VerifyStandupAttack();
        }

        void OnFinishStandupWalk()
        {
            // Uses the same 400–460 window as UpdateStandupWalk, but checks it only when a walk
            // cycle ends.
            var initialX = Position.X + 400;
            var finalX = Position.X + 460;

            if (Sandbox.Self.hero.Position.X.Between(initialX, finalX))
                ChangeState("Attack 2 Idle");
        }
        #endregion

        #region Idle

        void UpdateStandupIdle()
        {
            standupTimer++;
            VerifyStandupAttack();
        }

        void OnFinishStandupIdle()
        {
            var initialX = Position.X + 400;
            var finalX = Position.X + 460;

            if (!Sandbox.Self.hero.Position.X.Between(initialX, finalX))
                ChangeState("Attack 2 Walk");
        }
        #endregion

        #region Attack

        void UpdateStandupAttack()
        {
        }

        /// <summary>
        /// The sting point is lifted 16 pixels, and a 32-pixel downward line cast against slopes
        /// decides the outcome. On sand, the tail sticks: a splash appears at y = 473, the weak
        /// phase starts and its loop count resets. Otherwise the tail retracts with the rock sound.
        /// </summary>
        void OnFinishStandupAttack()
        {
            Vector2 finalStingPoint = animation.GetPoint("sting_point").Value;
            finalStingPoint.Y -= 16;

            if (Sandbox.Self.LineCastOnlySlope(finalStingPoint, new Vector2(finalStingPoint.X, finalStingPoint.Y + 32), 16))
            {
                Sandbox.Self.AddObject(new Sandsplash() { Position = new Vector2(finalStingPoint.X, 473) });
                ChangeState("Attack 2 Weak");

                SoundManager.PlaySceneSoundFX("scorp_tail_sand");

                cycles = 0;
            }
            else
            {
                ChangeState("Attack 2 Return");

                SoundManager.PlaySceneSoundFX("scorp_tail_rock");
            }

        }
        #endregion

        #region Weak

        /// <summary>
        /// Only sword contact with the sting rectangles counts, and only once the boss's
        /// invulnerability is over. Each hit takes 40 HP and gives 20 updates of invulnerability.
        /// The phase ends at 200 damage, so an exposure allows at most five hits, and the full 800
        /// HP takes twenty hits over at least four exposures.
        /// </summary>
        void UpdateStandupWeak()
        {
            animation.GetRectangles("hurt_sting", _stingRects);

            if (invulTime <= 0)
            {
                if ((from v in _stingRects
                     from sword in Sandbox.Self.hero.swordBounds
                     where v.Intersects(sword)
                     select v).Any(v => vulnDamageTaken < 200))
                {
                    HP -= 40;
                    vulnDamageTaken += 40;
                    invulTime = 20;

                    tintTimer = 10;
                }
            }
            if (HP <= 1)
            {
                ChangeState("Death");

                // Looping is turned off and the channel jumps to the 52,800 ms loop end, so the
                // closing part of the track plays.
                bossMusic.setMode(MODE.LOOP_OFF);
                bossMusic.setPosition(880 * 60, TIMEUNIT.MS);

                src.Engine.StageTimeCounter.StopTime();
            }
            else if (vulnDamageTaken >= 200)
            {
                ChangeState("Attack 2 Return");
            }
        }

        /// <summary>
        /// The tail stays exposed for 10 loops of the weak animation unless the damage cap ends the
        /// phase sooner.
        /// </summary>
        void OnFinishStandupWeak()
        {
            cycles++;
            if (cycles >= 10)
            {
                ChangeState("Attack 2 Return");
            }
        }
        #endregion

        #region Return

        /// <summary>
        /// Resets the per-exposure damage cap and makes the next StopPoint the walk target.
        /// </summary>
        void OnFinishStandupReturn()
        {
            vulnDamageTaken = 0;

            ChangeState("Idle");
            VerifyNextWalkPosition();
        }
        #endregion

        #endregion

        #region Death

        /// <summary>
        /// The camera shakes on every update of the death animation; after 2000 ms of animation
        /// time, its own sounds are muted.
        /// </summary>
        void UpdateDeath()
        {
            Sandbox.Self.cameraManager.ShakeCamera(30, 2, false, false);

            if (animation.Time > 2000f)
                animation.playSounds = false;
        }

        /// <summary>
        /// The achievement check, flash and kill come before ChangeLevel starts the transition. The
        /// camera bounds are read before that, so the 48 falling particles spread over the screen
        /// as it looked at death.
        /// </summary>
        void OnFinishDeath()
        {
            AchievementSystem.Achieve(4);

            if (willEarnAchiev)
                SteamManager.ToggleAchievement("NO_DAMAGE_BOSS_WORLD4");

            Sandbox.Self.AddObject(new ScreenFlash(60, 0.1f));

            kill = true;

            var bounds = Sandbox.Self.camera.GetCameraBounds();

            ChangeLevel();

            for (int i = 0; i < 48; i++)
            {
                SorcererParticle sorcererParticle = new SorcererParticle(MelneTia.Loader.LoadTexture("Enemies/bossSorcerer/fpart" + RNG.NextInt(1, 4).ToString(), Loader.ContentGroup.LEVEL), RNG.NextVector2(bounds));
                sorcererParticle.velocity.Y = RNG.NextFloat(0.2f, 1f);
                sorcererParticle.alphaDecay = 0.002f;
                sorcererParticle.rotation = RNG.NextFloat(-0.01f, 0.01f);
                SorcererParticle particle = sorcererParticle;

                Sandbox.Self.particleLayers[4].AddIuminatedParticle(particle);
            }
        }
        #endregion

        #region Healthbar

        public Texture2D LoadHealthBarTexture()
        {
            return Loader.LoadLanguageDependentTexture("Hud/HealthBar/HP_name_scorpion", Loader.ContentGroup.LEVEL);
        }

        /// <summary>
        /// For example, 560 HP gives 0.7.
        /// </summary>
        public float GetHealthRatio()
        {
            return HP / 800f;
        }

        public bool IsDead()
        {
            return HP <= 0;
        }
        #endregion

        /// <summary>
        /// nextWorld first holds a copy of the current world to raise worldsUnlocked; for example,
        /// world 4 with 4 unlocked becomes 5. The method then marks that world as beaten, saves,
        /// and only afterwards overwrites nextWorld while setting the Sandbox transition fields.
        /// </summary>
        void ChangeLevel()
        {
            Sandbox.Self.nextWorld = Sandbox.Self.currentWorld;

            if (Sandbox.Self.nextWorld + 1 > Save.StageSave.saveInfo.worldsUnlocked)
            {
                Save.StageSave.saveInfo.worldsUnlocked = Sandbox.Self.nextWorld + 1;
            }

            Save.StageSave.saveInfo.globalSwitches.SetSwitch("world" + (Sandbox.Self.currentWorld).ToString() + "Beaten", true);
            Save.CurrentSave = Save.StageSave;

            Save.SaveGame();

            Sandbox.Self.transitionCounter = -6;
            Sandbox.Self.nextStage = -2;
            Sandbox.Self.nextWorld = -2;
            Sandbox.Self.checkPoint = 0;
            Sandbox.Self.changingStage = true;
        }
    }
}
