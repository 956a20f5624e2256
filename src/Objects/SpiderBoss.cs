/*
 * Runs a spider boss fight as a state machine keyed by animation names: each state has a
 * per-update action, and the finish callback of its animation picks the next state.
 * VerifyChangeState appends the _rachada suffix while the armor is cracked. From idle the boss
 * sidesteps toward the hero, throws eggs, attacks left and right in turn, and after an ended cycle
 * climbs: it lowers the lava's TargetHeight from climbHeights and steps up to stay 270 above it.
 * Blocking an attack with an upward shield first cracks the armor, then breaks it into a
 * vulnerable phase where sword hits cost HP. At zero HP the boss saves progress and falls into the
 * lava. The boss owns the RisingLava, and it drops spawn areas the lava has risen past.
 */
using System;
using System.Collections.Generic;
using MelneTia.Core.Utils;
using MelneTia.Engine;
using MelneTia.Engine.Core;
using MelneTia.Engine.Core.Objects;
using MelneTia.Engine.Utils;
using MelneTia.HUD;
using MelneTia.src.Engine;
using MelneTia.Objects.Bosses;
using MelneTia.Objects.Enemies;
using MelneTia.Objects.GameObjects;
using MelneTia.Scenes;
using MelneTia.Engine.Music;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using OldSpriterImplementation.Monogame;
using Penumbra;

namespace MelneTia.Objects
{
    internal class SpiderBoss : Enemy, IHealthBar
    {
        /// <summary>
        /// States come in plain and _rachada pairs because VerifyChangeState adds the suffix while
        /// the armor is cracked. The finish callbacks are what advance the fight. States with empty
        /// actions (the recoils, Recover and morte) only wait for their animation to end.
        /// </summary>
        public SpiderBoss() : base(null, null)
        {
            this.animation = new ShadedAnimator("Content/Enemies/bossSpider/aranha.scml", "Enemies/bossSpider", 0);
            this.AddState("idle", new Action(this.UpdateIdle));
            this.AddState("idle_rachada", new Action(this.UpdateIdle));
            this.AddState("step up", new Action(this.UpdateStepUp));
            this.AddState("step up_rachada", new Action(this.UpdateStepUp));
            this.AddState("side step_L", new Action(this.UpdateSideStep));
            this.AddState("side step_L_rachada", new Action(this.UpdateSideStep));
            this.AddState("side step_R", new Action(this.UpdateSideStep));
            this.AddState("side step_R_rachada", new Action(this.UpdateSideStep));
            this.AddState("shoot egg", new Action(this.UpdateShootEggs));
            this.AddState("shoot egg_rachada", new Action(this.UpdateShootEggs));
            this.AddState("attack L", new Action(this.UpdateAttack));
            this.AddState("attack R", new Action(this.UpdateAttack));
            this.AddState("attack L_rachada", new Action(this.UpdateAttack));
            this.AddState("attack R_rachada", new Action(this.UpdateAttack));
            this.AddState("attack_L_recoil", delegate() {});
            this.AddState("attack_R_recoil", delegate() {});
            this.AddState("fraqueza", new Action(this.UpdateVulnerable));
            this.AddState("Recover", delegate() {});
            this.AddState("quebrando_L", new Action(this.UpdateBreaking));
            this.AddState("quebrando_R", new Action(this.UpdateBreaking));
            this.AddState("dano", new Action(this.UpdateVulnerable));
            this.AddState("morte", delegate() {});
            this.AddState("morte_caindo", new Action(this.UpdateDeadDrop));
            this.AddState("morte_lava", new Action(this.UpdateDeadLava));
            this.animation.AddFinishCallback("idle", new Action(this.OnFinishIdle));
            this.animation.AddFinishCallback("idle_rachada", new Action(this.OnFinishIdle));
            this.animation.AddFinishCallback("step up", new Action(this.OnFinishStepUp));
            this.animation.AddFinishCallback("step up_rachada", new Action(this.OnFinishStepUp));
            this.animation.AddFinishCallback("side step_L", new Action(this.OnFinishSideStep));
            this.animation.AddFinishCallback("side step_L_rachada", new Action(this.OnFinishSideStep));
            this.animation.AddFinishCallback("side step_R", new Action(this.OnFinishSideStep));
            this.animation.AddFinishCallback("side step_R_rachada", new Action(this.OnFinishSideStep));
            this.animation.AddFinishCallback("shoot egg", new Action(this.OnFinishShootEggs));
            this.animation.AddFinishCallback("shoot egg_rachada", new Action(this.OnFinishShootEggs));
            this.animation.AddFinishCallback("attack L", new Action(this.OnFinishAttack));
            this.animation.AddFinishCallback("attack R", new Action(this.OnFinishAttack));
            this.animation.AddFinishCallback("attack L_rachada", new Action(this.OnFinishAttack));
            this.animation.AddFinishCallback("attack R_rachada", new Action(this.OnFinishAttack));
            this.animation.AddFinishCallback("attack_L_recoil", new Action(this.OnFinishRecoil));
            this.animation.AddFinishCallback("attack_R_recoil", new Action(this.OnFinishRecoil));
            this.animation.AddFinishCallback("fraqueza", new Action(this.OnFinishVulnerable));
            this.animation.AddFinishCallback("Recover", new Action(this.OnFinishRecover));
            this.animation.AddFinishCallback("quebrando_L", new Action(this.OnFinishBreaking));
            this.animation.AddFinishCallback("quebrando_R", new Action(this.OnFinishBreaking));
            this.animation.AddFinishCallback("dano", new Action(this.OnFinishHurt));
            this.animation.AddFinishCallback("morte", new Action(this.OnFinishDeath));
            this.animation.AddFinishCallback("morte_lava", new Action(this.OnFinishDeathLava));
            base.ApplyGravity = false;
            this.collidesWithSolid = false;
            // The lava starts with TargetHeight equal to its position, so it stays put until the
            // first climb lowers the target.
            this.risingLava = new RisingLava(this)
            {
                Position = new Vector2(0f, 6222f),
            };
            this.risingLava.TargetHeight = 6222f;
            Sandbox.Self.AddObject(this.risingLava);
            this.VerifyChangeState("idle");
            this._legParticlesTexture = Loader.LoadTexture("Enemies/bossSpider/pata3armor_rachada", Loader.ContentGroup.LEVEL);
            this._legParticlesSources = JewUtils.ShatterSource(this._legParticlesTexture, 3, 6);
            SoundManager.CreateSound("bossTheme", "Content/Music/All/boss.ogg", FMOD.MODE.LOOP_NORMAL | FMOD.MODE._2D);
            // The theme loops between 14.4 s and 52.8 s. On death, OnFinishVulnerable turns
            // looping off and jumps to 52.8 s, so playback continues past the loop end.
            SoundManager.soundList["bossTheme"].setLoopPoints(14400U, FMOD.TIMEUNIT.MS, 52800U, FMOD.TIMEUNIT.MS);
            DisconectedMelodyEventManager.CreateDisconectedMelodyEvent("boss3Start", "Content/Sound/Level 3/boss3start" + LanguageManager.GetCurrentLanguagePrefix(true) + ".ogg");
        }

        public override void Initialize()
        {
            // Spawn areas are gathered here, once the scene's objects exist. GetHeroSpawnPoint and
            // UpdateSpawnPointList index the first entry, so Initialize must run before either.
            this._spawns = Sandbox.Self.GetObjects<SpiderSpawnArea>();
            base.Initialize();
        }

        /// <summary>
        /// Runs once. It starts the music, points the camera at the lava's dummy object, and adds
        /// the health bar after an ActionTimer of 840.
        /// </summary>
        public override void Trigger()
        {
            if (this.triggered)
            {
                return;
            }
            this.triggered = true;
            this.bossMusic = SoundManager.PlaySound("bossTheme", false, ChannelGroupManager.SceneMusic);
            DisconectedMelodyEventManager.PlayDisconectedEvent("boss3Start", ChannelGroupManager.MusicVoices);
            Sandbox.Self.cameraManager.linkedObject = this.risingLava.dummyObject;
            new ActionTimer(840, new Action(this.AddHud), false);
            base.Trigger();
        }

        private void AddHud()
        {
            Sandbox.Self.hud.hudParts.Add(new BossHealthBar(this)
            {
                Offset = new Vector2(0f, 2f),
            });
        }

        private bool isPissed
        {
            get
            {
                // True once a third of the starting 600 HP is gone; this raises the egg volley
                // from 3 to 6.
                return this.HP <= 400;
            }
        }

        private void UpdateIdle()
        {
        }

        private void OnFinishIdle()
        {
            // While climbing, each idle finish starts another step up until the boss stands 270
            // above the lava target, for example at 5390 for a target of 5660.
            if (this.goingUp)
            {
                if (this.Position.Y > this.risingLava.TargetHeight - 270f)
                {
                    this.VerifyChangeState("step up");
                    return;
                }
            }
            else
            {
                // Every fourth idle finish makes a move. A return while small spiders are alive
                // leaves idleCycles as is, so the move is retried at the next idle finish.
                // Off-center, the move is a step back to the center. At the center the boss climbs
                // if a cycle has ended, otherwise throws eggs, otherwise starts the attack run.
                this.idleCycles++;
                if (this.idleCycles >= 4)
                {
                    if (Sandbox.Self.GetObjects<Spider>().Count > 0)
                    {
                        return;
                    }
                    SpiderBoss.SpiderPosition spiderPosition = this.currentPosition;
                    if (spiderPosition == SpiderBoss.SpiderPosition.LEFT)
                    {
                        this.VerifyChangeState("side step_R");
                        this.currentPosition = SpiderBoss.SpiderPosition.CENTER;
                        return;
                    }
                    if (spiderPosition != SpiderBoss.SpiderPosition.RIGHT)
                    {
                        this.idleCycles = 0;
                        // cycleEnded starts true, and it is set again when a recoil, vulnerable
                        // phase or recovery ends. So the first centered move is a climb, and later
                        // climbs follow each blocked attack.
                        if (this.cycleEnded)
                        {
                            this.cycleEnded = false;
                            this.goingUp = true;
                            // climbCycle is clamped to 6, the last index, both before and after
                            // use. Trace: the first climb uses 5660 and leaves climbCycle at 1;
                            // the sixth uses 2320 and leaves 6; every later climb reuses 0.
                            if (this.climbCycle > 6)
                            {
                                this.climbCycle = 6;
                            }
                            this.risingLava.TargetHeight = (float)this.climbHeights[this.climbCycle];
                            this.climbCycle++;
                            if (this.climbCycle > 6)
                            {
                                this.climbCycle = 6;
                            }
                            Sandbox.Self.cameraManager.ShakeCamera(180, 2f, false, false);
                            Core.Controller.VibrateController(1030f);
                            return;
                        }
                        if (!this.hasShotEggs)
                        {
                            this.VerifyChangeState("shoot egg");
                            this.hasShotEggs = true;
                            this.numEggsShot = 0;
                            return;
                        }
                        this.VerifyChangeState("attack L");
                        this.attackingLeft = true;
                        this.numAttacks = 0;
                        return;
                    }
                    else
                    {
                        this.VerifyChangeState("side step_L");
                        this.currentPosition = SpiderBoss.SpiderPosition.CENTER;
                    }
                }
                else if (ExtensionMethods.InterceptHeight(Sandbox.Self.hero.collisionBounds, new Rectangle(this.Position.intX(), this.Position.intY() - 32, 1, 128)) && this.currentPosition == SpiderBoss.SpiderPosition.CENTER)
                {
                    // Between moves, while centered, the boss sidesteps toward a hero who meets a
                    // 1-wide, 128-tall probe starting 32 above the boss and stands more than 120
                    // pixels to one side.
                    if (Sandbox.Self.hero.Position.X < this.Position.X - 120f)
                    {
                        this.VerifyChangeState("side step_L");
                        this.currentPosition = SpiderBoss.SpiderPosition.LEFT;
                        return;
                    }
                    if (Sandbox.Self.hero.Position.X > this.Position.X + 120f)
                    {
                        this.VerifyChangeState("side step_R");
                        this.currentPosition = SpiderBoss.SpiderPosition.RIGHT;
                        return;
                    }
                }
            }
        }

        private void UpdateStepUp()
        {
            // The boss steps up at 1.5 per update toward 270 above the lava target, with the
            // animation slowed to 0.8 until OnFinishStepUp restores it.
            this.animation.Speed = 0.8f;
            if (this.Position.Y > this.risingLava.TargetHeight - 270f)
            {
                this.Position.Y = this.Position.Y.StepTowards(this.risingLava.TargetHeight - 270f, 1.5f);
            }
        }

        private void OnFinishStepUp()
        {
            this.VerifyChangeState("idle");
            this.animation.Speed = 1f;
            // goingUp stays set, and OnFinishIdle keeps issuing step ups, until the boss reaches
            // that height.
            if (this.Position.Y <= this.risingLava.TargetHeight - 270f)
            {
                this.goingUp = false;
            }
        }

        private void UpdateSideStep()
        {
            // The three columns are x 504, 664 and 824, 160 apart. currentPosition is set to the
            // destination before the step begins, and the boss moves toward it at 2 per update.
            if (this.currentPosition == SpiderBoss.SpiderPosition.LEFT)
            {
                this.Position.X = this.Position.X.StepTowards(504f, 2f);
            }
            if (this.currentPosition == SpiderBoss.SpiderPosition.RIGHT)
            {
                this.Position.X = this.Position.X.StepTowards(824f, 2f);
            }
            if (this.currentPosition == SpiderBoss.SpiderPosition.CENTER)
            {
                this.Position.X = this.Position.X.StepTowards(664f, 2f);
            }
        }

        private void OnFinishSideStep()
        {
            this.VerifyChangeState("idle");
        }

        private void UpdateShootEggs()
        {
        }

        private void OnFinishShootEggs()
        {
            // Each finish throws up to two eggs, at a random x within 270 of the boss and 160
            // above it. With a limit of 3, the first finish throws two and the second one, then
            // stops; with 6 it takes three finishes. Setting idleCycles to -2 makes the next move
            // wait six idle finishes.
            for (int i = 0; i < 2; i++)
            {
                this.numEggsShot++;
                SpiderEgg spiderEgg = new SpiderEgg(this.Position.intY() + 100);
                spiderEgg.Position = new Vector2(RNG.NextFloat(this.Position.X - 270f, this.Position.X + 270f), this.Position.Y - 160f);
                Sandbox.Self.AddObject(spiderEgg);
                if (this.numEggsShot >= (this.isPissed ? 6 : 3))
                {
                    this.VerifyChangeState("idle");
                    this.idleCycles = -2;
                    break;
                }
            }
        }

        private void UpdateAttack()
        {
            // attack_point exists only on some frames; without it the attack does nothing this
            // update.
            Vector2? point = this.animation.GetPoint("attack_point");
            if (point == null)
            {
                return;
            }
            Rectangle attackBounds = this.attackingLeft ? this.animation.GetRectangle("hurt_3").Value : this.animation.GetRectangle("hurt_6").Value;
            // A block counts only when the hero's state name contains both defense and up. The
            // hero is then spared this update through ignoreHurtHero. The first such block cracks
            // the armor and recoils; a block against cracked armor breaks the leg, which leads
            // into the vulnerable phase.
            if (Sandbox.Self.hero.BlockedByShield(attackBounds))
            {
                if (!Sandbox.Self.hero.currentState.name.Contains("defense") || !Sandbox.Self.hero.currentState.name.Contains("up"))
                {
                    return;
                }
                this.ignoreHurtHero = true;
                this.previousPoint = Vector2.Zero;
                Sandbox.Self.cameraManager.ShakeCamera(30, 2f, false, false);
                Core.Controller.VibrateController(20f);
                if (!this.armorCracked)
                {
                    this.armorCracked = true;
                    if (this.attackingLeft)
                    {
                        this.ChangeState("attack_L_recoil", true);
                    }
                    else
                    {
                        this.ChangeState("attack_R_recoil", true);
                    }
                }
                else
                {
                    // Cleared so that UpdateBreaking emits the leg shards for this break.
                    this.generatedParticles = false;
                    if (this.attackingLeft)
                    {
                        this.ChangeState("quebrando_L", true);
                    }
                    else
                    {
                        this.ChangeState("quebrando_R", true);
                    }
                }
            }
            this.previousPoint = point.Value;
        }

        private void OnFinishAttack()
        {
            this.previousPoint = Vector2.Zero;
            this.numAttacks++;
            // Attacks alternate sides three times, L R L from the idle start. The boss then
            // returns to idle with idleCycles at 2, so the next move comes after two idle
            // finishes. hasShotEggs is cleared, so eggs come first again.
            if (this.numAttacks < 3)
            {
                if (this.attackingLeft)
                {
                    this.attackingLeft = false;
                    this.VerifyChangeState("attack R");
                    return;
                }
                this.attackingLeft = true;
                this.VerifyChangeState("attack L");
                return;
            }
            else
            {
                this.numAttacks = 0;
                this.hasShotEggs = false;
                this.VerifyChangeState("idle");
                this.idleCycles = 2;
            }
        }

        private void OnFinishRecoil()
        {
            this.VerifyChangeState("idle");
            this.cycleEnded = true;
            this.hasShotEggs = false;
        }

        private void UpdateVulnerable()
        {
            // Sword hits count only in the vulnerable states. Once the phase has taken 200 damage
            // it ends at once through OnFinishVulnerable.
            this.ignoreHurtHero = true;
            this.VerifyHurtSpider();
            if (this._vulnDamageTaken >= 200)
            {
                this.OnFinishVulnerable();
            }
        }

        private void OnFinishVulnerable()
        {
            if (this.HP <= 0)
            {
                this.ChangeState("morte", true);
                src.Engine.StageTimeCounter.StopTime();
                this.bossMusic.setMode(FMOD.MODE.LOOP_OFF);
                this.bossMusic.setPosition(52800U, FMOD.TIMEUNIT.MS);
                return;
            }
            // Otherwise the phase lasts four fraqueza finishes or until 200 damage, then goes to
            // Recover. A dano hit returns to fraqueza through OnFinishHurt and does not reset
            // vulnCycles.
            this.vulnCycles++;
            if (this.vulnCycles < 4 && this._vulnDamageTaken < 200)
            {
                return;
            }
            this.vulnCycles = 0;
            this.ChangeState("Recover", true);
            this.cycleEnded = true;
            this.hasShotEggs = false;
        }

        private void OnFinishRecover()
        {
            // Recovery mends the armor and ends the cycle, so the next centered move is a climb,
            // and the phase damage count starts over.
            this.armorCracked = false;
            this.VerifyChangeState("idle");
            this.cycleEnded = true;
            this._vulnDamageTaken = 0;
        }

        private void UpdateBreaking()
        {
            // generatedParticles is set inside the loop, so when the animation has no particle
            // points yet, the shards are tried again next update.
            if (!this.generatedParticles)
            {
                foreach (Vector2 point in this.animation.GetPoints("particle"))
                {
                    this.generatedParticles = true;
                    Engine.Core.Particles.Particle particle = new Engine.Core.Particles.Particle(this._legParticlesTexture, point + this.Position);
                    particle.velocity = RNG.NextVector2(-3f, 3f, -3f, 1f);
                    particle.acceleration = new Vector2(0f, 0.1f);
                    particle.alphaDecay = 0.015f;
                    particle.alpha = 2f;
                    particle.rotation = RNG.NextFloat(-0.2f, 0.2f);
                    particle.origin = new Vector2(0.5f, 0.5f);
                    particle.ChangeSourceRect(this._legParticlesSources.GetRandomElement<Rectangle>(RNG.rand));
                    Sandbox.Self.particleLayers[3].AddSimpleParticle(particle);
                }
            }
        }

        private void OnFinishBreaking()
        {
            this.ChangeState("fraqueza", true);
        }

        private void OnFinishHurt()
        {
            this.ChangeState("fraqueza", true);
        }

        /// <summary>
        /// After death the boss falls under gravity until its collision rectangle meets the lava.
        /// It then cuts its fall speed to a tenth and sets gravityMultiplier to 0.05.
        /// </summary>
        private void UpdateDeadDrop()
        {
            this.ApplyGravity = true;
            Rectangle? rectangle = this.animation.GetRectangle("collision_bounds");
            if (rectangle == null)
            {
                return;
            }
            if (rectangle.Value.Intersects(this.risingLava.collisionBounds))
            {
                this.ChangeState("morte_lava", true);
                this.Velocity.Y = this.Velocity.Y * 0.1f;
                this.gravityMultiplier = 0.05f;
            }
        }

        private void UpdateDeadLava()
        {
            // Holds the sinking animation at time 1250 until fall speed reaches 4. After that it
            // may play to its end, where OnFinishDeathLava removes the boss.
            if (this.Velocity.Y >= 4f || this.animation.Time <= 1250f)
            {
                return;
            }
            this.animation.Time = 1250f;
        }

        private void OnFinishDeath()
        {
            // The achievement is given only if the hero was never below full HP, since Update
            // clears willEarnAchiev for good.
            if (this.willEarnAchiev)
            {
                SteamManager.ToggleAchievement("NO_DAMAGE_BOSS_WORLD3");
            }
            this.ChangeLevel();
            AchievementSystem.Achieve(3);
            this.ChangeState("morte_caindo", true);
            Sandbox.Self.transitionCounter = -7f;
        }

        private void OnFinishDeathLava()
        {
            this.kill = true;
        }

        private void VerifyHurtSpider()
        {
            // Each hit does 40 times the hero's damageDealtFactor. At factor 1, five hits end a
            // phase at 200 and fifteen spend all 600 HP. The return after the first hit limits the
            // check to one hit per call.
            if (this.invulTime > 0 || this._vulnDamageTaken >= 200)
            {
                return;
            }
            foreach (Rectangle rectangle in Sandbox.Self.hero.swordBounds)
            {
                int rectangles = this.animation.GetRectangles("hurt", this._hurtBoundsRects);
                for (int i = 0; i < rectangles; i++)
                {
                    if (this._hurtBoundsRects[i].Intersects(rectangle))
                    {
                        float damage = Sandbox.Self.hero.damageDealtFactor;
                        damage = damage * 40f;
                        this.tintTimer = 15;
                        this.invulTime = 15;
                        if (this._vulnDamageTaken <= 200)
                        {
                            this.ChangeState("dano", true);
                        }
                        this._vulnDamageTaken += (int)damage;
                        this.HP -= (int)damage;
                        return;
                    }
                }
            }
        }

        private void VerifyHurt()
        {
            // Contact with any hurt rectangle costs the hero 2, except in the update where
            // ignoreHurtHero was set. The flag is cleared here afterwards.
            if (this.HP <= 0)
            {
                return;
            }
            if (!this.ignoreHurtHero)
            {
                int rectangles = this.animation.GetRectangles("hurt", this._hurtBoundsRects);
                for (int i = 0; i < rectangles; i++)
                {
                    Rectangle rectangle = this._hurtBoundsRects[i];
                    if (rectangle.Intersects(Sandbox.Self.hero.collisionBounds))
                    {
                        Sandbox.Self.hero.Hurt(2, rectangle, true, false, 1f, "", false, false);
                    }
                }
            }
            this.ignoreHurtHero = false;
        }

        public override void Update(GameTime gameTime)
        {
            // Dropping below full HP at any moment rules out the no-damage achievement for the
            // rest of the fight.
            if (Sandbox.Self.hero.currentHP < Sandbox.Self.hero.maxHP)
            {
                this.willEarnAchiev = false;
            }
            this.UpdateSpawnPointList();
            // Position is pushed into the animator before base.Update, so later rectangle and
            // point queries use the current location.
            this.animation.CharLocation = this.Position;
            base.Update(gameTime);
            this.VerifyHurt();
        }

        private void UpdateSpawnPointList()
        {
            // Drops at most one spawn area per update: the first in the list, once its respawn
            // point is below the lava's top edge. The last one is never dropped, so
            // GetHeroSpawnPoint always has an entry.
            SpiderSpawnArea spiderSpawnArea = this._spawns[0];
            if (spiderSpawnArea.GetRespawnPoint().Y > (float)this.risingLava.collisionBounds.Y && this._spawns.Count > 1)
            {
                spiderSpawnArea.kill = true;
                this._spawns.RemoveAt(0);
            }
        }

        public override void CalculateCollisionBounds()
        {
            this.animation.CharLocation = this.Position;
            // With no collision_bounds rectangle from the animation, the previous bounds are kept.
            int rectangles = this.animation.GetRectangles("collision_bounds", this._collisionBoundsRects);
            if (rectangles > 0)
            {
                this.collisionBounds = this._collisionBoundsRects[0];
            }
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            if (!this.triggered)
            {
                return;
            }
            this.effectList.Clear();
            if (this.tintTimer > 0)
            {
                // Tint strength is tintTimer over 10, so a fresh hit at 15 gives 1.5 times
                // damageTint.
                ShaderManager.tintEffect.Parameters["tintColor"].SetValue((this.damageTint * ((float)this.tintTimer / 10f)).ToVector4());
                this.effectList.Add(ShaderManager.tintEffect);
            }
            this.animation.Draw(this.effectList, (float)HeroGame.GameTime.ElapsedGameTime.TotalMilliseconds, spriteBatch);
        }

        private void VerifyChangeState(string state)
        {
            // Callers pass only names that have a _rachada variant; states without one are changed
            // through ChangeState directly.
            if (this.armorCracked)
            {
                state += "_rachada";
            }
            this.ChangeState(state, true);
        }

        public override void ChangeState(string state, bool changeAnimation = true)
        {
            // Looks the name up in states and plays the animation of the same name, so every state
            // name must match an animation.
            this.currentState = this.states[state];
            if (changeAnimation)
            {
                this.animation.Play(state);
            }
            this.stateChanged = true;
        }

        public Texture2D LoadHealthBarTexture()
        {
            return Loader.LoadLanguageDependentTexture("Hud/HealthBar/HP_name_spider", Loader.ContentGroup.LEVEL);
        }

        public float GetHealthRatio()
        {
            // 600 is the starting HP.
            return (float)this.HP / 600f;
        }

        public bool IsDead()
        {
            return this.HP <= 0;
        }

        public SpiderSpawnArea GetHeroSpawnPoint()
        {
            return this._spawns[0];
        }

        private void ChangeLevel()
        {
            // Raises worldsUnlocked to one past the current world if it is lower (world 3 with 3
            // unlocked becomes 4), marks this world beaten and saves. It then sets the stage and
            // world values to -2 and the checkpoint to 0, and flags the stage change.
            Sandbox.Self.nextWorld = Sandbox.Self.currentWorld;
            if (Sandbox.Self.nextWorld + 1 > Save.StageSave.saveInfo.worldsUnlocked)
            {
                Save.StageSave.saveInfo.worldsUnlocked = Sandbox.Self.nextWorld + 1;
            }
            Save.StageSave.saveInfo.globalSwitches.SetSwitch("world" + Sandbox.Self.currentWorld + "Beaten", true);
            Save.CurrentSave = Save.StageSave;
            Save.SaveGame();
            Sandbox.Self.nextStage = -2;
            Sandbox.Self.nextWorld = -2;
            Sandbox.Self.checkPoint = 0;
            Sandbox.Self.changingStage = true;
        }

        private ShadedAnimator animation;

        private bool triggered;

        private int HP = 600;

        private SpiderBoss.SpiderPosition currentPosition = SpiderBoss.SpiderPosition.CENTER;

        private bool goingUp;

        private bool cycleEnded = true;

        private bool armorCracked;

        private bool hasShotEggs;

        private bool ignoreHurtHero;

        private bool attackingLeft;

        private bool willEarnAchiev = true;

        private bool generatedParticles;

        private int idleCycles;

        private int climbCycle;

        private int numEggsShot;

        private int numAttacks;

        private int _vulnDamageTaken;

        private int vulnCycles;

        /// <summary>
        /// Lava targets for successive climbs, highest last; index 6 is the cap that climbCycle is
        /// clamped to.
        /// </summary>
        private int[] climbHeights = new int[]
        {
            5660,
            5104,
            4432,
            3824,
            3136,
            2320,
            0
        };

        private List<Effect> effectList = new List<Effect>();

        private RisingLava risingLava;

        private Vector2 previousPoint;

        private Rectangle[] _collisionBoundsRects = new Rectangle[1];

        /// <summary>
        /// Holds up to ten hurt rectangles filled by GetRectangles.
        /// </summary>
        private Rectangle[] _hurtBoundsRects = new Rectangle[10];

        private List<SpiderSpawnArea> _spawns;

        private List<Rectangle> _legParticlesSources;

        private Texture2D _legParticlesTexture;

        private FMOD.Channel bossMusic;

        private enum SpiderPosition
        {
            LEFT,
            CENTER,
            RIGHT
        }
    }
}
