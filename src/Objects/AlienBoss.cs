/*
 * Runs a three-phase boss fight as a state machine in which every state name is also an animation
 * name: per-frame handlers run while a state is active, and animation finish callbacks choose the
 * next state. In phase one the closing shield animation is held at 1630 ms while MonsterWave
 * objects are spawned and updated one after another. The shield then opens, and an idle and hurt
 * loop scaled by HP tiers keeps drones and pooled AlienTentacle objects topped up. At 320 HP the
 * first death clears the field. Once the phase-three intro finishes, AlienBase and two drone
 * bosses join, and the health bar combines all three. The death explosion is timed against the
 * music position.
 */
using MelneTia.Engine;
using MelneTia.Engine.Core;
using MelneTia.Engine.Core.Objects;
using MelneTia.Engine.Core.Particles;
using MelneTia.Engine.Music;
using MelneTia.HUD;
using MelneTia.Objects.Bosses;
using MelneTia.Objects.Enemies;
using MelneTia.Objects.Projectiles;
using MelneTia.Scenes;
using MelneTia.src.Engine;
using FMOD;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using static MelneTia.HeroGame;
using OldSpriterImplementation.Monogame;
using Penumbra;
using System;
using System.Collections.Generic;
using System.Linq;

namespace MelneTia.Objects
{
    /// <summary>
    /// Sword, fireball and boomerang hits are read from the world each update, not received as
    /// calls, and HP is lowered directly. Bounds and hurt areas come from named rectangles in the
    /// animation file.
    /// </summary>
    internal class AlienBoss : Enemies.Enemy, IHealthBar, ILightSource
    {
        #region FIELDS

        public ShadedAnimator animationS;

        private bool introComplete = false;
        private bool phaseOneComplete = false;
        private bool phaseThreeStarted = false;

        public float lightIntensity = 0f;

        /// <summary>
        /// Minimum number of ground and flying drones that SpawnDrones keeps alive. In phase one it
        /// is set by HP tier; in phase three it equals the number of drone bosses whose HP is at or
        /// below zero.
        /// </summary>
        public int minDroneCount = 0;
        /// <summary>
        /// Minimum number of enabled tentacles that SpawnTentacles keeps up. It can be at most 2
        /// before the two-tentacle pool runs out.
        /// </summary>
        public int minTentacleCount = 0;

        private MonsterWave currentWave = null;
        /// <summary>
        /// Index of the next wave to build. Waves 1 to 3 spawn enemies, and reaching 4 marks phase
        /// one complete.
        /// </summary>
        private int currentWaveIndex = 1;

        public AlienEye eye;

        /// <summary>
        /// Counted down once per UpdateFlyingIdle call, so it is measured in updates, not
        /// milliseconds.
        /// </summary>
        public int laserCooldown = 300;

        private Bosses.GunDroneBoss gunDrone;
        private Bosses.HammerDroneBoss hammerDrone;
        private AlienBase alienBase;

        private bool triggered;

        /// <summary>
        /// Handle to the tint shader's colour parameter, set to white on frames where tintTimer is
        /// positive.
        /// </summary>
        private readonly EffectParameter _tintEffectColor;
        /// <summary>
        /// Cleared and refilled on every Draw, so one list serves every frame.
        /// </summary>
        private List<Effect> effectList = new List<Effect>();

        /// <summary>
        /// Nominal maximum of 560, which is the divisor in GetHealthRatio. The constructor takes
        /// off 16, so the fight starts at 544 and the bar starts near 0.971.
        /// </summary>
        private float HP = 560;

        /// <summary>
        /// Cleared by Update on any frame where the hero is below max HP, and never set back.
        /// OnFinishDeathBoom reads it.
        /// </summary>
        private bool willEarnAchiev = true;

        private Rectangle[] _headHurtBoundsRects = new Rectangle[4];

        #endregion FIELDS

        #region CONSTRUCTORS

        /// <summary>
        /// Each AddState pairs an animation name with its per-frame handler. Several names share
        /// one handler, and empty lambdas mark states whose only logic is their finish callback.
        /// The base is created while Position is still unset, so OnFinishSecondIntro moves it into
        /// place later.
        /// </summary>
        public AlienBoss(Vector2 position) : base(null, null)
        {
            _tintEffectColor = ShaderManager.tintEffect.Parameters["tintColor"];
            canEnterCut = SwitchManager.local.GetSwitch("canEnterCut");

            animationS = new ShadedAnimator("Content/Enemies/bossAlien/alien.scml", "Enemies/bossAlien", 0);

            alienBase = new AlienBase { Position = this.Position };

            gunDrone = new Bosses.GunDroneBoss(new Vector2(280, 984)) { Position = new Vector2(280, 564) };
            hammerDrone = new Bosses.HammerDroneBoss(new Vector2(680, 984)) { Position = new Vector2(680, 564) };



            AddState("idle_1a", UpdateIdle);
            AddState("idle_1b", UpdateIdle);
            AddState("idle_1c", UpdateIdle);
            AddState("apanhando_1a", UpdateIdle);
            AddState("apanhando_1b", UpdateIdle);
            AddState("apanhando_1c", UpdateIdle);
            AddState("escudo fechando", UpdateCloseShield);
            AddState("escudo fechado", UpdateCloseShield);
            AddState("escudo abrindo", () => { });
            AddState("primeira morte", () => { });
            AddState("primeira morte cut", UpdatePrimeiraMorteCut);
            AddState("primeira morte cut_2", UpdatePrimeiraMorteCut);
            AddState("primeira cut", () => { });
            AddState("introdução_forma 3", () => { });
            AddState("introdução_forma 3_001", () => { });
            AddState("idle_2", UpdateFlyingIdle);
            AddState("laser_do_olho", UpdateEyeLaser);
            AddState("morte_inicio", () => { });
            AddState("morte_movendo", UpdateMorteMovendo);
            AddState("morte_explosão", () => { });

            AddState("pre_intro", () => { });
            AddState("introdução", () => { });
            AddState("olhando por fresta", () => { });
            AddState("escudo fechando fresta", () => { });

            // These two callbacks move the intro from the shield opening to peeking, and from the
            // shield closing over the gap to the closed shield that starts the wave phase.
            animationS.AddFinishCallback("escudo fechando fresta", OnFinishCloseShieldIntro);
            animationS.AddFinishCallback("introdução", OnFinishOpenShieldIntro);

            animationS.AddFinishCallback("laser_do_olho", OnFinishEyeLaser);
            animationS.AddFinishCallback("idle_1a", OnFinishIdle);
            animationS.AddFinishCallback("idle_1b", OnFinishIdle);
            animationS.AddFinishCallback("idle_1c", OnFinishIdle);
            animationS.AddFinishCallback("apanhando_1a", OnFinishHurt);
            animationS.AddFinishCallback("apanhando_1b", OnFinishHurt);
            animationS.AddFinishCallback("apanhando_1c", OnFinishHurt);
            animationS.AddFinishCallback("escudo fechando", OnFinishCloseShield);
            animationS.AddFinishCallback("escudo fechado", OnFinishCloseShield);
            animationS.AddFinishCallback("escudo abrindo", OnFinishOpenShield);
            animationS.AddFinishCallback("primeira morte", OnFinishFirstDeath);
            animationS.AddFinishCallback("introdução_forma 3", OnFinishSecondIntro);
            animationS.AddFinishCallback("idle_2", OnFinishFlyingIdle);
            animationS.AddFinishCallback("morte_inicio", OnFinishDeathStart);
            animationS.AddFinishCallback("morte_explosão", OnFinishDeathBoom);

            // Called before Position is assigned; the animator's location is set from Position on
            // every Draw and bounds pass anyway.
            ChangeState("pre_intro", true);

            spriteLayer = 1;
            this.Position = position;

            // Brings the starting HP to 544, which is above the 476 tier, so the first idle and
            // hurt animations are the "a" variants.
            HP -= 16;

            // Starts 136 units above the boss. Update later replaces initialPos with the
            // animation's eye_point whenever that point exists.
            eye = new AlienEye(Position + new Vector2(0, -136));
            Sandbox.Self.AddObject(eye);

            ApplyGravity = false;
            crossbowLock = false;

            // A fixed pool of two tentacles. SpawnTentacles reuses these instead of creating new
            // ones, which caps how many can be out at once.
            _tentacles.Add(new AlienTentacle());
            _tentacles.Add(new AlienTentacle());
        }

        #endregion CONSTRUCTORS

        #region OVERRIDES

        /// <summary>
        /// Acts only on the first call. It resumes the music base channel, removes every door and
        /// every other enemy in the sandbox so the arena is closed and empty, then runs the base
        /// trigger.
        /// </summary>
        public override void Trigger()
        {
            if (!triggered)
            {
                MusicManager.Self.musicBaseChannel.setPaused(false);
                triggered = true;
                foreach (Door door in Sandbox.Self.GetObjects<Door>())
                {
                    door.kill = true;
                }

                foreach (Enemies.Enemy enemies in Sandbox.Self.GetObjects<Enemies.Enemy>())
                {
                    if (enemies != this)
                        enemies.kill = true;
                }

                base.Trigger();
            }
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            // X is snapped to a whole number after copying Position, so the sprite is drawn on
            // whole pixels.
            animationS.CharLocation = this.Position;
            animationS.CharLocation.X = Position.intX();

            effectList.Clear();
            // tintTimer is set to 3 on each hit, so the sprite flashes white for those frames.
            if (tintTimer > 0)
            {
                _tintEffectColor.SetValue(Color.White.ToVector4());
                effectList.Add(ShaderManager.tintEffect);
            }

            animationS.Draw(effectList, (float)HeroGame.GameTime.ElapsedGameTime.TotalMilliseconds, spriteBatch);
        }

        /// <summary>
        /// Bounds follow the animation's current collision_bounds rectangle, or become empty when
        /// the current frame has none.
        /// </summary>
        public override void CalculateCollisionBounds()
        {
            animationS.CharLocation = this.Position;


            Rectangle? bounds = animationS.GetRectangle("collision_bounds");
            if (bounds != null)
            {
                Rectangle rect = (Rectangle)bounds;
                collisionBounds = rect;
            }
            else
            {
                collisionBounds = Rectangle.Empty;
            }
        }

        /// <summary>
        /// The same string picks the handler from states and, when changeAnimation is true, the
        /// animation to play. Every state name must therefore also exist in the animation file.
        /// </summary>
        public override void ChangeState(string state, bool changeAnimation = true)
        {
            currentState = states[state];

            if (changeAnimation)
                animationS.Play(state);

            stateChanged = true;
        }

        #endregion OVERRIDES

        #region METHODS

        #region ANIMATION CALLBACKS
        private void OnFinishOpenShieldIntro()
        {
            ChangeState("olhando por fresta", true);
        }

        private void OnFinishCloseShieldIntro()
        {
            ChangeState("escudo fechado", true);
        }

        #endregion ANIMATION CALLBACKS

        #region STATE METHODS

        /// <summary>
        /// Before Trigger, the idle animation is held at time 0, so it never finishes and no idle
        /// callbacks run. After the first idle cycle completes, every update checks for hits and
        /// ends phase one once HP reaches 320 or less.
        /// </summary>
        private void UpdateIdle()
        {
            if (!triggered)
            {
                animationS.Time = 0;
            }
            else if (introComplete)
            {
                VerifyHurtAlien();
                if (HP <= 320) EndFirstPhase();
            }
        }
        /// <summary>
        /// The first completed idle cycle only sets introComplete, so hits are not checked during
        /// that cycle. Later cycles either end phase one or pick the idle tier and refill spawns.
        /// </summary>
        private void OnFinishIdle()
        {
            if (!introComplete) introComplete = true;
            else if (HP <= 320) EndFirstPhase();
            else
            {
                VerifyChangeIdle();
                VerifySpawnsOnIndle();
            }
        }
        /// <summary>
        /// Hurts every drone for 1000 after clearing its invulnerability so the hit always lands,
        /// and tells each tentacle to vanish. It then scatters 80 glass shards and sets
        /// CanPlayMorte. The move to "primeira morte", whose handler is empty, keeps this from
        /// running again on later updates.
        /// </summary>
        void EndFirstPhase()
        {
            foreach (GroundDrone groundDrone in Sandbox.Self.GetObjects<GroundDrone>())
            {
                groundDrone.invulTime = 0;
                groundDrone.Hurt(1000, 0);
            }
            foreach (FlyingDrone flyingDrone in Sandbox.Self.GetObjects<FlyingDrone>())
            {
                flyingDrone.invulTime = 0;
                flyingDrone.Hurt(1000, 0);
            }

            foreach (AlienTentacle alienTentacle in Sandbox.Self.GetObjects<AlienTentacle>())
            {
                alienTentacle.Disappear();
            }

            // The shard area starts 200 above the bounds and ends 20 above their bottom. For
            // example, Y 500 and height 300 become Y 300 and height 480, so the bottom moves from
            // 800 to 780.
            Rectangle bounds = this.collisionBounds;
            bounds.Y -= 200;
            bounds.Height += 180;

            for (int i = 0; i < 80; i++)
            {
                Particle particle = new Particle(Loader.LoadTexture("Enemies/bossAlien/glass_shard_" + RNG.NextInt(1, 4), Loader.ContentGroup.LEVEL), RNG.NextVector2(bounds))
                {
                    velocity = new Vector2(RNG.NextFloat(-1.5f, 1.5f), RNG.NextFloat(-2f, -1f)),
                    acceleration = new Vector2(0f, 0.1f),
                    alphaDecay = 0.025f,
                    alpha = 1.0f * 2.5f,
                    angle = RNG.NextFloat(0, 3),
                    rotation = RNG.NextFloat(-0.2f, 0.2f),
                    origin = new Vector2(0.5f, 0.5f)
                };
                Sandbox.Self.particleLayers[(int)ParticleLayer.TopParticles].AddSimpleParticle(particle);
            }

            SwitchManager.local.SetSwitch("CanPlayMorte", true);
            ChangeState("primeira morte", true);
        }
        /// <summary>
        /// A hurt animation that finishes sends the boss back to the idle tier for its current HP
        /// and tops up spawns, as a finished idle cycle does.
        /// </summary>
        private void OnFinishHurt()
        {
            VerifyChangeIdle();
            VerifySpawnsOnIndle();
        }


        /// <summary>
        /// Past 1630 ms the shield animation is pinned there until phase one is complete. Each
        /// update either builds the next wave or advances the current one; the wave is not in the
        /// sandbox and only moves through this call. Once phaseOneComplete is set, the pin is
        /// released and the animation runs to its finish callback.
        /// </summary>
        private void UpdateCloseShield()
        {
            if(animationS.Time > 1630 && !phaseOneComplete)
            {
                animationS.Time = 1630;
                if (currentWave == null)
                {
                    VerifyNextWave();
                }
                else
                {
                    currentWave.Update(null);
                    if (currentWave.kill) currentWave = null;
                }
            }
        }
        /// <summary>
        /// Ensures CutScene83Mid is started only once, the first time canEnterCut is on while in a
        /// "primeira morte cut" state.
        /// </summary>
        private bool midCutsceneTriggered = false;
        /// <summary>
        /// Switch fetched in the constructor and kept, so its value is read fresh on every update.
        /// </summary>
        private Switch canEnterCut;
        private void UpdatePrimeiraMorteCut()
        {
            if (!midCutsceneTriggered)
            {
                if (canEnterCut.value)
                {
                    midCutsceneTriggered = true;
                    CutSceneManager.TriggerCutscene("CutScene83Mid", Rectangle.Empty);
                }
            }
        }
        /// <summary>
        /// After the wave phase, finishing the shield animation opens it, adds the boss health bar
        /// and sets phaseOneComplete. A finish that comes earlier only rewinds to the 1630 ms hold.
        /// </summary>
        private void OnFinishCloseShield()
        {
            if(phaseOneComplete)
            {
                ChangeState("escudo abrindo", true);
                Sandbox.Self.hud.hudParts.Add(new BossHealthBar(this));
                SwitchManager.local.SetSwitch("phaseOneComplete", true);
            }
            else
            {
                animationS.Time = 1630;
            }
            
        }
        /// <summary>
        /// Opening the shield leads into the idle tier for the current HP, which begins the idle
        /// and hurt loop.
        /// </summary>
        private void OnFinishOpenShield()
        {
            VerifyChangeIdle();
        }
        private void OnFinishFirstDeath()
        {
            ChangeState("primeira morte cut", true);
           
        }


        /// <summary>
        /// Starts phase three. The base is moved to the boss position and added along with both
        /// drone bosses. phaseThreeStarted changes the hurt area, the damage multiplier, the health
        /// ratio and IsDead.
        /// </summary>
        private void OnFinishSecondIntro()
        {
            ChangeState("idle_2",true);
            alienBase.Position = this.Position;
            Sandbox.Self.AddObject(alienBase);
            Sandbox.Self.AddObject(gunDrone);
            Sandbox.Self.AddObject(hammerDrone);
            phaseThreeStarted = true;
        }
        /// <summary>
        /// Counts down to the eye laser and checks for hits. For example, if the gun drone is dead
        /// and the hammer drone is alive, minDroneCount becomes 1 and one regular drone is kept
        /// out.
        /// </summary>
        private void UpdateFlyingIdle()
        {
            laserCooldown--;
            if (laserCooldown <= 0)
            {
                ChangeState("laser_do_olho", true);
            }

            VerifyHurtAlien();
            minDroneCount = (gunDrone.HP > 0 ? 0 : 1) + (hammerDrone.HP > 0 ? 0 : 1);
            SpawnDrones();
        }
        /// <summary>
        /// Death can only begin at the end of an idle_2 cycle, so the boss finishes its current
        /// loop after the combined ratio reaches 0.
        /// </summary>
        private void OnFinishFlyingIdle()
        {
            if (GetHealthRatio() <= 0)
            {
                StageTimeCounter.StopTime();
                ChangeState("morte_inicio", true);
            }
        }


        private void UpdateEyeLaser()
        {
            VerifyHurtAlien();
        }
        /// <summary>
        /// The next laser comes 360 to 600 updates later. The 13 blasts sit 55 apart from
        /// Position.X + 330 down to Position.X - 330, each delayed 8 more than the one before.
        /// </summary>
        private void OnFinishEyeLaser()
        {
            laserCooldown = RNG.NextInt(360,600);
            for (int i = 0; i < 13; i++)
            {
                LaserBoom explosion = new LaserBoom(8 * i, new Vector2( Position.X + 330 - 55 * i,1126));
                Sandbox.Self.AddObject(explosion);
            }
            ChangeState("idle_2", true);
        }


        private void OnFinishDeathStart()
        {
            ChangeState("morte_movendo", true);
        }
        /// <summary>
        /// The explosion is timed to the music: remaining is the current harmony's duration minus
        /// the time played since its entry. For example, duration 4000, entry 10000 and position
        /// 13800 leave 200 ms, which is under 300, so the explosion, the end cutscene and a 2000
        /// hit on every enemy all fire.
        /// </summary>
        private void UpdateMorteMovendo()
        {
            uint currentPos = 0;
            MusicManager.Self.musicBaseChannel.getPosition(out currentPos, TIMEUNIT.MS);
            int remainingTime = (int)(MusicManager.Self.currentHarmony.duration - (currentPos - MusicManager.Self.currentHarmony.entry_time));

            if (remainingTime < 300)
            {
                ChangeState("morte_explosão", true);
                CutSceneManager.TriggerCutscene("CutScene83DiEnd", Rectangle.Empty);
                foreach (var enemy in Sandbox.Self.GetObjects<Enemies.Enemy>())
                {
                    enemy.invulTime = 0;
                    enemy.Hurt(2000, 0);
                }
            }
        }
        private void OnFinishDeathMove()
        {
        }


        /// <summary>
        /// Grants achievement 8 in every case. The Steam no-damage achievement is granted only if
        /// the hero never dropped below max HP during the fight. The boss and its eye are then
        /// removed, hidden and covered by a screen flash.
        /// </summary>
        private void OnFinishDeathBoom()
        {
            GameObjects.AchievementSystem.Achieve(8);
            if(willEarnAchiev)
                SteamManager.ToggleAchievement("NO_DAMAGE_BOSS_WORLD8");
            kill = true;
            eye.kill = true;

            animationS.Alpha = 0;
            Sandbox.Self.AddObject(new ScreenFlash(50, 0.01f));

        }

        #endregion

        #region VERIFICATION METHODS
        /// <summary>
        /// Called only after the previous wave has cleared. Index 4 sets phaseOneComplete and
        /// builds a wave that spawns nothing.
        /// </summary>
        void VerifyNextWave()
        {
            if (currentWaveIndex == 4)
                phaseOneComplete = true;

            currentWave = new MonsterWave(currentWaveIndex);
            currentWaveIndex++;
        }

        /// <summary>
        /// Works out the hurt area first, then checks for hits while invulTime is zero. Sword, then
        /// fireball, then boomerang is the order of priority, and at most one hit counts per call,
        /// followed by 10 frames of invulnerability. In phase three the hero's factor is multiplied
        /// by 2.25; at factor 1, sword hits deal (int)9 = 9, fireballs (int)22.5 = 22 and
        /// boomerangs (int)13.5 = 13.
        /// </summary>
        void VerifyHurtAlien()
        {
            Rectangle alienHurtBounds;
            if (phaseThreeStarted)
            {
                if (animationS.GetRectangle("idle_2") != null && this.animationS.GetRectangle("idle_2").HasValue)
                {
                    alienHurtBounds = this.animationS.GetRectangle("idle_2").Value;
                }
                else
                {
                    alienHurtBounds = this.collisionBounds;
                }
            }
            else
            {
                // Before phase three, the area is raised 200 above the collision top with the
                // bottom unchanged. For example, Y 600 and height 300 become Y 400 and height 500.
                alienHurtBounds = this.collisionBounds;
                alienHurtBounds.Y -= 200;
                alienHurtBounds.Height += 200;
            }

            if (invulTime > 0) return;

            float damageFactor = Sandbox.Self.hero.damageDealtFactor;
            if (phaseThreeStarted)
                damageFactor *= 2.25f;

            foreach (Rectangle swordRect in Sandbox.Self.hero.swordBounds)
            {
                if (swordRect.Intersects(alienHurtBounds))
                {
                    HP -= (int)(4 * damageFactor);
                    invulTime = 10;
                    tintTimer = 3;
                    VerifyChangeHurt();
                    return;
                }
            }
            foreach (var fireball in Sandbox.Self.GetObjects<HeroFireball>())
            {
                if (fireball.collisionBounds.Intersects(alienHurtBounds))
                {
                    fireball.Detonate();
                    HP -= (int)(10 * damageFactor);
                    invulTime = 10;
                    tintTimer = 3;
                    VerifyChangeHurt();
                    return;
                }
            }
            foreach (var boomerang in Sandbox.Self.GetObjects<BoomerangProjectile>())
            {
                // TargetsHit stops one boomerang from striking the boss more than once in a single
                // flight.
                if (!boomerang.TargetsHit.Contains(this) && boomerang.collisionBounds.Intersects(alienHurtBounds))
                {
                    boomerang.TargetsHit.Add(this);

                    HP -= (int)(6 * damageFactor);
                    invulTime = 10;
                    tintTimer = 3;
                    VerifyChangeHurt();
                    return;
                }
            }
        }

        /// <summary>
        /// HP tiers are 476 and up for "a", 371 to 475 for "b" and below that for "c";
        /// VerifyChangeHurt and VerifySpawnsOnIndle use the same cut-offs. For example, 544 HP
        /// gives idle_1a.
        /// </summary>
        void VerifyChangeIdle()
        {
            char word;
            if (HP >= 476) word = 'a';
            else if (HP >= 371) word = 'b';
            else word = 'c';
            ChangeState("idle_1" + word, true);
        }
        /// <summary>
        /// No hurt animation plays in phase three, or while one is already playing, so a hurt
        /// animation is never restarted.
        /// </summary>
        void VerifyChangeHurt()
        {
            if (phaseThreeStarted) return;
            if (animationS.CurrentAnimation.Name.Contains("apanha")) return;

            char word;
            if (HP >= 476) word = 'a';
            else if (HP >= 371) { word = 'b'; }
            else word = 'c';
            ChangeState("apanhando_1" + word, true);
        }
        /// <summary>
        /// Lower HP tiers demand more drones and tentacles, then both spawners top the field up to
        /// those minimums.
        /// </summary>
        void VerifySpawnsOnIndle()
        {
            if (HP >= 476)
            {
                minDroneCount = 2;
                minTentacleCount = 1;
            }
            else if (HP >= 371)
            {
                minDroneCount = 2;
                minTentacleCount = 2;
            }
            else
            {
                minDroneCount = 3;
                minTentacleCount = 2;
            }

            SpawnDrones();
            SpawnTentacles();
        }
        void VerifyHurtHero()
        {
            int headHurtBoundsCount = animationS.GetRectangles("head_hurt", _headHurtBoundsRects);

            for (int i = 0; i < headHurtBoundsCount; ++i)
            {
                Rectangle headHurtBounds = _headHurtBoundsRects[i];
                if (headHurtBounds.Intersects(Sandbox.Self.hero.collisionBounds))
                {
                    Sandbox.Self.hero.Hurt(2, headHurtBounds, knockback: true);
                }
            }
        }


        #region SPAWNERS
        /// <summary>
        /// Keeps adding a ground drone at a random side edge or a flying drone at a random point,
        /// each of random type. The live count is re-read after each add, until it reaches
        /// minDroneCount.
        /// </summary>
        void SpawnDrones()
        {
            int droneCount = Sandbox.Self.GetObjects<GroundDrone>().Count + Sandbox.Self.GetObjects<FlyingDrone>().Count;

            while (droneCount < minDroneCount)
            {
                bool spawnGroundDrone = RNG.NextBool(0.5f);

                if (spawnGroundDrone)
                {
                    Vector2 pos = new Vector2(RNG.NextBool(0.5f) ? -300 : 1200, 1118);
                    GroundDrone groundDrone = new GroundDrone(RNG.NextInt(1, 4), pos);
                    Sandbox.Self.AddObject(groundDrone);
                }
                else
                {
                    Vector2 pos = RNG.NextVector2(100, 800, -450, 814);
                    FlyingDrone flyingDrone = new FlyingDrone(RNG.NextInt(1, 4), pos);
                    Sandbox.Self.AddObject(flyingDrone);
                }

                droneCount = Sandbox.Self.GetObjects<GroundDrone>().Count + Sandbox.Self.GetObjects<FlyingDrone>().Count;
            }
        }

        private List<AlienTentacle> _tentacles = new List<AlienTentacle>();
        /// <summary>
        /// Fills each missing slot with a tentacle at x 280 or 680, rerolling while an enabled
        /// tentacle stands within 16 of that x. Attack marks the chosen tentacle enabled, so the
        /// next slot avoids its spot. Tentacles are taken from the pool, the last disabled one
        /// first, and the method stops early if none is free.
        /// </summary>
        void SpawnTentacles()
        {
            int tentaclesEnabled = 0;
            for (int i = 0; i < _tentacles.Count; ++i)
            {
                if (_tentacles[i].Enabled)
                {
                    ++tentaclesEnabled;
                }
            }

            for (; tentaclesEnabled < minTentacleCount; ++tentaclesEnabled)
            {
                Vector2 pos = new Vector2(480 + (RNG.NextBool(0.5f) ? 200 : -200), 1170);

                while (_tentacles.Any(t => t.Enabled && MathHelper.Distance(t.Position.X, pos.X) < 16))
                {
                    pos = new Vector2(480 + (RNG.NextBool(0.5f) ? 200 : -200), 1170);
                }

                AlienTentacle tentacle = null;
                for (int i = 0; i < _tentacles.Count; ++i)
                {
                    if (!_tentacles[i].Enabled)
                    {
                        tentacle = _tentacles[i];
                    }
                }

                if (tentacle == null)
                {
                    return;
                }

                tentacle.Position = pos;
                tentacle.Attack();
                Sandbox.Self.AddObject(tentacle);
            }
        }

        #endregion

        #endregion

        #endregion

        #region HEALTH IMPLEMENTS
        public Texture2D LoadHealthBarTexture()
        {
            return Loader.LoadLanguageDependentTexture("Hud/HealthBar/HP_name_alien", Loader.ContentGroup.LEVEL);
        }

        /// <summary>
        /// In phase three the bar adds the boss HP capped at 280 to each drone boss's HP capped at
        /// 140, over 560. For example, 140 + 280 + 140 gives 1.0, and a dead hammer drone with 140
        /// boss HP gives (0 + 140 + 140) / 560 = 0.5. Before that it is HP / 560.
        /// </summary>
        public float GetHealthRatio()
        {
            if (phaseThreeStarted)
            {
                return (MathHelper.Clamp(hammerDrone.HP, 0, 140) +
                    MathHelper.Clamp(HP, 0, 280) +
                    MathHelper.Clamp(gunDrone.HP, 0, 140))
                    / 560;
            }
            return HP / 560;
        }
        /// <summary>
        /// Reports death only in phase three, so the earlier drop to 320 HP never counts as dead.
        /// </summary>
        public bool IsDead()
        {
            if (phaseThreeStarted && GetHealthRatio() <= 0)
            {
                return true;
            }
            return false;
        }
        #endregion

        #region LIGHT IMPLEMENTS

        /// <summary>
        /// Each update refreshes the light and the achievement flag, then re-anchors the eye on the
        /// animation's eye_point when the current frame has one, before the base update runs the
        /// state handler.
        /// </summary>
        public override void Update(GameTime gameTime)
        {
            UpdateLight();
            if(Sandbox.Self.hero.currentHP < Sandbox.Self.hero.maxHP)
            {
                willEarnAchiev = false;
            }
            if (animationS.GetPoint("eye_point") != null)
            {
                eye.initialPos = animationS.GetPoint("eye_point").Value;
            }
            base.Update(gameTime);
        }
        /// <summary>
        /// A single light object is reused, and GetLight and UpdateLight only change its
        /// properties.
        /// </summary>
        Penumbra.PointLight light = new Penumbra.PointLight() { };

        /// <summary>
        /// Sets every light property and returns the shared instance, 8 units above the boss.
        /// </summary>
        public Light GetLight()
        {
            light.Color = new Color(225, 220, 220);
            light.Intensity = lightIntensity;
            light.SetScale = 600;
            light.Enabled = true;
            light.Position = new Vector2(this.Position.X, this.Position.Y - 8);
            light.ShadowType = Sandbox.Self.shadowtype;

            return light;
        }

        /// <summary>
        /// Refreshes only intensity and position, and does nothing while scene lighting is off.
        /// </summary>
        public void UpdateLight()
        {
            if (Sandbox.Self.EnableLighting == false)
            {
                return;
            }

            light.Intensity = lightIntensity;
            light.Position = new Vector2(this.Position.X, this.Position.Y - 8);
        }

        #endregion
    }

    /// <summary>
    /// Built by the boss with a wave index. It adds that wave's enemies straight to the sandbox and
    /// remembers them. It marks itself killed once every spawned enemy has kill set; an index
    /// outside 1 to 3 spawns nothing and is killed on its first update.
    /// </summary>
    internal class MonsterWave : Object2D
    {
        List<Enemies.Enemy> spawnedEnemies = new List<Enemies.Enemy>();

        public MonsterWave(int index) : base(null)
        {
            switch (index)
            {
                case 1:
                    AddEnemy(new Enemies.GroundDrone(2, new Vector2(1200, 1118)));
                    AddEnemy(new FlyingDrone(2, new Vector2(RNG.NextFloat(100, 800), 614)));
                    AddEnemy(new FlyingDrone(1, new Vector2(RNG.NextFloat(100, 800), 414)));
                    break;
                case 2:
                    AddEnemy(new Enemies.GroundDrone(3, new Vector2(-300, 1118)));
                    AddEnemy(new FlyingDrone(3, new Vector2(RNG.NextFloat(100, 800), 814)));
                    AddEnemy(new FlyingDrone(2, new Vector2(RNG.NextFloat(100, 800), 614)));
                    break;
                case 3:
                    AddEnemy(new Enemies.GroundDrone(3, new Vector2(-300, 1118)));
                    AddEnemy(new Enemies.GroundDrone(3, new Vector2(1200, 1118)));
                    AddEnemy(new FlyingDrone(3, new Vector2(RNG.NextFloat(100, 800), 614)));
                    AddEnemy(new FlyingDrone(3, new Vector2(RNG.NextFloat(100, 800), 414)));
                    break;
            }
        }
        private void AddEnemy(Enemies.Enemy enemy)
        {
            spawnedEnemies.Add(enemy);
            Sandbox.Self.AddObject(enemy);
        }

        /// <summary>
        /// Any(v =&gt; !v.kill) keeps the wave alive while at least one of its enemies has not been
        /// killed.
        /// </summary>
        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);
            if (spawnedEnemies.Any(v => !v.kill))
                return;
            kill = true;
        }
    }

    /// <summary>
    /// Draws the eye texture. Its X leans toward the hero, or toward overrideTarget when set, and Y
    /// stays fixed at initialPos.
    /// </summary>
    internal class AlienEye : Object2D
    {
        public Vector2 initialPos;

        public AlienEye(Vector2 initialPos) : base(Loader.LoadTexture("Enemies/bossAlien/eye", Loader.ContentGroup.LEVEL))
        {
            this.initialPos = initialPos;
            spriteLayer = 1;
            lowPriority = true;
            overrideTarget = null;
        }

        public Vector2? overrideTarget;

        public override void Update(GameTime gameTime)
        {
            if (overrideTarget != null)
            {
                // The offset is the target's distance from x 480 divided by 32. For example, a
                // target at 800 moves the eye 10 right, and one at 160 moves it 10 left.
                Position.X = this.initialPos.X + ((overrideTarget.Value.X - 480) / 32);
            }
            else
            {
                Position.X = this.initialPos.X + ((Sandbox.Self.hero.Position.X - 480) / 32);
            }
                
            Position.Y = this.initialPos.Y;

            base.Update(gameTime);
        }

        public override void CalculateCollisionBounds()
        {
            //So that the eye doesn't count as collision for the hero
        }
    }

    /// <summary>
    /// One reusable tentacle. Attack makes it appear, it idles, turns toward the hero and strikes,
    /// then vanishes. On vanishing it leaves the sandbox and marks itself disabled so the boss can
    /// send it out again.
    /// </summary>
    internal class AlienTentacle : Enemies.Enemy
    {
        ShadedAnimator animation;

        float animSpeed;

        public bool Enabled;

        /// <summary>
        /// Buffer for up to nine tentacle_hurt rectangles, filled again on every check.
        /// </summary>
        Rectangle[] _tentacleBoundsRects = new Rectangle[9];

        public AlienTentacle() : base(null, null)
        {
            animation = new ShadedAnimator("Content/Enemies/bossAlien/alien.scml", "Enemies/bossAlien", 0);

            AddState("tentáculo", () => { });
            AddState("tentáculo_aparecendo", () => { });
            AddState("tentáculo_ataque", () => { });
            AddState("tentáculo_sumido", () => { });
            AddState("tentáculo_sumindo", () => { });

            animation.AddFinishCallback("tentáculo", OnFinishIdle);
            animation.AddFinishCallback("tentáculo_aparecendo", OnFinishAppear);
            animation.AddFinishCallback("tentáculo_ataque", OnFinishAttack);
            animation.AddFinishCallback("tentáculo_sumindo", OnFinishDisappear);

            ChangeState("tentáculo_sumido", true);

            spriteLayer = 1;

            NoDrop = true;
            crossbowLock = false;
        }
        /// <summary>
        /// Starts the appear animation and picks a playback speed between 0.75 and 1.1. The speed
        /// is applied on each bounds pass.
        /// </summary>
        public void Attack()
        {
            ChangeState("tentáculo_aparecendo", true);
            animSpeed = RNG.NextFloat(0.75f, 1.1f);
            Enabled = true;
        }
        /// <summary>
        /// Hurt is called once for each tentacle_hurt rectangle that overlaps the hero on this
        /// frame.
        /// </summary>
        void VerifyHurtHero()
        {
            int tentacleHurtCount = animation.GetRectangles("tentacle_hurt", _tentacleBoundsRects);

            for (int i = 0; i < tentacleHurtCount; ++i)
            {
                Rectangle tentacleHurt = _tentacleBoundsRects[i];
                if (tentacleHurt.Intersects(Sandbox.Self.hero.collisionBounds))
                {
                    Sandbox.Self.hero.Hurt(2, tentacleHurt, knockback: true);
                }
            }
        }

        /// <summary>
        /// Bounds are left unchanged while vanishing. Every other state reached here must define
        /// collision_tentacle, because .Value on an empty nullable throws.
        /// </summary>
        public override void CalculateCollisionBounds()
        {
            if (currentState.name == "tentáculo_sumindo") return;

            animation.Speed = animSpeed;
            animation.CharLocation = this.Position;

            this.collisionBounds = animation.GetRectangle("collision_tentacle").Value;

        }

        private void OnFinishAppear()
        {
            ChangeState("tentáculo", true);
        }
        /// <summary>
        /// The strike faces left when the hero's left edge is left of the tentacle's X, and right
        /// otherwise.
        /// </summary>
        private void OnFinishIdle()
        {
            ChangeState("tentáculo_ataque", true);
            if (Sandbox.Self.hero.collisionBounds.Left < Position.X)
                animation.ScaleX = -1;
            else
                animation.ScaleX = 1;
        }
        private void OnFinishAttack()
        {
            ChangeState("tentáculo_sumindo", true);
        }
        /// <summary>
        /// The tentacle returns to the hidden state after being removed, so it is ready for the
        /// next Attack.
        /// </summary>
        private void OnFinishDisappear()
        {
            Enabled = false;
            Sandbox.Self.RemoveObject(this);
            ChangeState("tentáculo_sumido", true);
        }
        /// <summary>
        /// Skips the rest of the cycle and goes straight to vanishing; EndFirstPhase uses this to
        /// clear tentacles.
        /// </summary>
        public void Disappear()
        {
            ChangeState("tentáculo_sumindo", true);
        }
        public override void Update(GameTime gameTime)
        {
            VerifyHurtHero();
            base.Update(gameTime);
        }

        public override void ChangeState(string state, bool changeAnimation = true)
        {
            currentState = states[state];

            if (changeAnimation)
                animation.Play(state);

            stateChanged = true;
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            animation.CharLocation = this.Position;
            animation.CharLocation.X = Position.intX();

            animation.Draw((float)HeroGame.GameTime.ElapsedGameTime.TotalMilliseconds, spriteBatch);
        }
    }

    /// <summary>
    /// Static phase-three base sprite that plays base_forma_3 with no collision and an empty
    /// update, so it only draws.
    /// </summary>
    internal class AlienBase : AnimatedObject
    {
        ShadedAnimator animation;

        public AlienBase() : base(null)
        {
            animation = new ShadedAnimator("Content/Enemies/bossAlien/alien.scml", "Enemies/bossAlien", 0);
            animation.Play("base_forma_3");

            collidesWithSolid = false;

            spriteLayer = 1;
            lowPriority = true;
        }

        public override void CalculateCollisionBounds()
        {
        }

        public override void Update(GameTime gameTime)
        {
        }


        /// <summary>
        /// Advances the animation by a fixed 16.66 ms per draw, not by the real elapsed game time.
        /// </summary>
        public override void Draw(SpriteBatch spriteBatch)
        {
            animation.CharLocation = this.Position;
            animation.Draw(16.66f, spriteBatch);
        }
    }
}
