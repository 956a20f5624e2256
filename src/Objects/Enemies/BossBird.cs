/*
 * Runs a boss fight as a state machine. Each named state has a per-frame update method, and most
 * also have an animation-finish callback. ChangeState switches the state and the animation
 * together, because a state and its animation share one name. Idle repeats a pattern of flyby
 * dashes, a tornado and feather volleys. After the volleys the bird tires, and a sword hit while
 * tired makes it fall and lie dizzy; there hits deal multiplied damage, and its defeat is
 * detected. Update checks hits both ways each frame, and Draw adds a red recolor shader below half
 * HP.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using static MelneTia.Core.Animation;
using MelneTia.Core.Utils;
using MelneTia.Engine;
using MelneTia.Engine.Core.Particles;
using MelneTia.Engine.Music;
using MelneTia.Engine.Core;
using MelneTia.Objects.GameObjects;
using MelneTia.Objects.Projectiles;
using MelneTia.Objects.Bosses;
using MelneTia.Scenes;
using static MelneTia.Save;
using MelneTia.HUD;
using static MelneTia.HeroGame;
using Steamworks;
using MelneTia.src;
using MelneTia.src.Engine;
using OldSpriterImplementation.Monogame;
using System.Diagnostics;

namespace MelneTia.Objects.Enemies
{
    /// <summary>
    /// Implements IHealthBar so the BossHealthBar created in AddHud can read the bird's name
    /// texture, its HP ratio and its defeat flag.
    /// </summary>
    class BossBird : Enemy, IHealthBar
    {
        /// <summary>
        /// Four flyby paths. The horizontal pair crosses the arena at the hero's height, and the
        /// diagonal pair dives from high above the hero. RandomizeFlyby never picks the same path
        /// twice in a row.
        /// </summary>
        private enum FlybyDirection
        {
            HORIZONTAL_LEFT,
            HORIZONTAL_RIGHT,
            DIAGONAL_LEFT,
            DIAGONAL_RIGHT,
        }

        private bool _flipHorizontal = false;
        
        /// <summary>
        /// Setting this also mirrors the animation through ScaleX. True means the bird faces and
        /// dashes right (positive X), false means left.
        /// </summary>
        private bool flipHorizontal
        {
            get { return _flipHorizontal; }
            set { 
                _flipHorizontal = value;
                this.animation.ScaleX = value ? -1 : 1;
            }
        }

        /// <summary>
        /// Enraged phase, once HP falls to half of the starting 800. It shortens the tornado, adds
        /// flybys and volleys, speeds up the volley animation and switches to red textures and the
        /// recolor shader.
        /// </summary>
        private bool isPissed
        {
            get { return this.HP <= 400; }
        }

        /// <summary>
        /// appearing drives the entrance rise started by Trigger. preparingFlyby makes idle climb
        /// offscreen before a flyby burst. tornadoSpawned and feathersShot limit each animation
        /// play to one tornado or one volley.
        /// </summary>
        private bool appearing, triggered, willEarnAchievement, preparingFlyby, tornadoSpawned, feathersShot;
        /// <summary>
        /// Stays true only while the hero has never been below max HP during the fight (checked
        /// each frame in Update). It is read when the dying animation ends.
        /// </summary>
        private bool willEarnAchiev = true;
        private int flybyCount;
        ShadedAnimator animation;
        /// <summary>
        /// moveCycle indexes the attack pattern (0 and 2 are flybys, 1 the tornado, 3 the
        /// feathers). idleCycles counts idle loops before the next attack, tiredCycles counts tired
        /// loops, and featherStrikes counts the volleys left.
        /// </summary>
        private int moveCycle = 0, idleCycles = 2, tiredCycles = 5, featherStrikes;
        private int counter;
        FlybyDirection lastDirection;
        FlybyDirection currentDirection;
        /// <summary>
        /// Damage taken during the current dizzy spell. It is reset on landing and ends the spell
        /// early once it reaches 200.
        /// </summary>
        private int vulnDamageTaken;
        private int dizzyCounter;
        private bool defeated;
        /// <summary>
        /// Strength of the red recolor. Update steps it toward 0.9 once the bird is enraged, and
        /// Draw passes it to the shader.
        /// </summary>
        private float colorizeFactor = 0;
        private List<Effect> effectList = new List<Effect>();
        private Effect redSkin;
        /// <summary>
        /// Held so the death sequence can turn off the theme's looping and seek to its ending.
        /// </summary>
        private FMOD.Channel bossMusic;

        public BossBird() : base(null, null)
        {
            animation = new ShadedAnimator("Content/Enemies/bossEagle/Tempest_Eagle.scml", "Enemies/bossEagle", 0);

            // ChangeState plays each of these state names as an animation, so every name must
            // exist in the scml. trans_cansada_idle does nothing per frame and leaves only through
            // its finish callback.
            AddState("idle", UpdateIdle);
            AddState("dash", UpdateDash);
            AddState("dash_diagonal", UpdateDiagonalDash);
            AddState("tornado", UpdateTornado);
            AddState("atirar_penas", UpdateFeatherStrike);
            AddState("cansada", UpdateTired);
            AddState("cansada_hit", UpdateFall);
            AddState("caindo_chao", UpdateHitGround);
            AddState("trans_cansada_idle", ()=>{/* Just wait */});
            AddState("tonta", UpdateDizzy);
            AddState("levantando", UpdateLift);
            AddState("morte", UpdateDying);
            
            // These fire when the named animation finishes a play, which is how the idle, tired
            // and volley states count their loops.
            animation.AddFinishCallback("idle", OnFinishIdle);
            animation.AddFinishCallback("tornado", OnFinishTornado);
            animation.AddFinishCallback("atirar_penas", OnFinishFeatherStrike);
            animation.AddFinishCallback("cansada", OnFinishTired);
            animation.AddFinishCallback("caindo_chao", OnFinishHitGround);
            animation.AddFinishCallback("trans_cansada_idle", OnFinishTransition);
            animation.AddFinishCallback("levantando", OnFinishLift);
            animation.AddFinishCallback("morte", OnFinishDying);
            
            // The bird flies freely. Gravity and solid collision are switched on only during the
            // fall after a hit while tired.
            ApplyGravity = false;
            this.collidesWithSolid = false;
            this.willEarnAchiev = true;
            this.damageTint = Color.WhiteSmoke;
            this.ChangeState("idle");
            // Starts in the layer drawn before the hero for the entrance, and UpdateIdle moves it
            // to OBJECTS when the rise ends.
            this.spriteLayer = (int)Megaman.SPRITELAYERS.OBJECTS_PRE_HERO;
            this.lowPriority = true;
            lastDirection = FlybyDirection.HORIZONTAL_LEFT;
            HP = 800;
            
            // The recolor shader's parameters are cached in readonly fields so Draw can set them
            // each frame without a lookup.
            redSkin = Loader.Load<Effect>("Shaders/Eaglify", Loader.ContentGroup.LEVEL);
            redSkin.Parameters["tintColor"].SetValue(new Color(255, 58, 58).ToVector4());
            redSkin.Parameters["colors"].SetValue(InitializeColors());
            _effectFactor = this.redSkin.Parameters["factor"];
            _effectAddedBrightness = this.redSkin.Parameters["addedBrightness"];
            
            _tintEffectColor = ShaderManager.tintEffect.Parameters["tintColor"];

            SoundManager.CreateSound("hawk", "Content/Sound/Level 5/hawk.ogg", FMOD.MODE.LOOP_OFF | FMOD.MODE._2D);
            SoundManager.CreateSound("bossTheme", "Content/Music/All/boss.ogg", FMOD.MODE.LOOP_NORMAL | FMOD.MODE._2D);
            // Only a section of the theme loops. UpdateDizzy later seeks to this loop end with
            // looping off, so the track plays its ending.
            SoundManager.soundList["bossTheme"].setLoopPoints(0x3840, FMOD.TIMEUNIT.MS, 0xCE40, FMOD.TIMEUNIT.MS);
            DisconectedMelodyEventManager.CreateDisconectedMelodyEvent("boss5Start", "Content/Sound/Level 5/boss5start" + LanguageManager.GetCurrentLanguagePrefix(true) + ".ogg");
        }



        /// <summary>
        /// Each idle frame does one of three things. During the entrance the bird rises 2 px per
        /// frame until above Y 270, then changes layer and starts the music. While preparing a
        /// flyby it rises until above Y -50, offscreen, and starts the burst. Otherwise it eases
        /// back to the hover height of 270.
        /// </summary>
        private void UpdateIdle()
        {
            if (this.appearing)
            {
                this.Position.Y -= 2;
                if (this.Position.Y < 270)
                {
                    this.appearing = false;
                    Sandbox.Self.MoveObjectToLayer(this, Megaman.SPRITELAYERS.OBJECTS);
                    this.bossMusic = SoundManager.PlaySound("bossTheme", false, ChannelGroupManager.SceneMusic);
                    DisconectedMelodyEventManager.PlayDisconectedEvent("boss5Start", ChannelGroupManager.MusicVoices);
                }
                return;
            }

            if (this.preparingFlyby)
            {
                this.Position.Y -= 2;
                if (this.Position.Y < -50)
                {
                    this.preparingFlyby = false;
                    // RandomizeFlyby decrements before checking, so a count of 3 gives three
                    // dashes: 3→2, 2→1 and 1→0 each start a dash, and 0→-1 returns to idle. When
                    // enraged, 5 gives five dashes.
                    this.flybyCount = this.isPissed ? 5 : 3;
                    this.RandomizeFlyby();
                }
                return;
            }

            if (this.Position.Y != 270)
            {
                this.Position.Y = ExtensionMethods.StepTowards(this.Position.Y, 270f, 2f);
            }
        }

        /// <summary>
        /// Each finished idle loop spends one idle cycle, and when they run out moveCycle picks the
        /// attack. Loops played during the entrance or the flyby climb don't count.
        /// </summary>
        private void OnFinishIdle()
        {
            if (this.appearing || this.preparingFlyby)
                return;


            this.idleCycles--;
            if (this.idleCycles <= 0)
            {
                this.idleCycles = 2;
                if (moveCycle == 0 || moveCycle == 2)
                {
                    // This only flags the climb. The state stays idle, and UpdateIdle starts the
                    // dashes once the bird is offscreen.
                    this.preparingFlyby = true;
                }

                if (moveCycle == 1)
                {
                    tornadoSpawned = false;
                    this.ChangeState("tornado");
                }

                if (moveCycle == 3)
                {
                    ChangeState("atirar_penas");

                    featherStrikes = isPissed ? 5 : 3;

                    // Setting -1 lets the increment below wrap moveCycle to 0, so the order
                    // repeats as flyby, tornado, flyby, feathers.
                    this.moveCycle = -1;
                }

                moveCycle++;
            }
        }

        /// <summary>
        /// Velocity is set every frame because RandomizeFlyby zeroes it between dashes. Past the
        /// far edge (X &gt; 1200 going right, X &lt; -200 going left) the next flyby is chosen.
        /// </summary>
        private void UpdateDash()
        {
            this.Velocity.X = this.flipHorizontal ? 11 : -11;

            counter++;
            if (counter >= 4)
            {
                counter = 0;

                Vector2 pos = Position;
                pos.Y -= 24;
                // Places the trail sprite 48 px behind the direction of travel. One is left every
                // 4 frames and fades by 0.05 alpha per frame.
                pos.X -= this.flipHorizontal ? 48 : -48;
                Particle p = new Particle(Loader.LoadTexture("Enemies/bossEagle/dash_1" + (isPissed ? "_red" : ""), Loader.ContentGroup.LEVEL), pos);
                p.alphaDecay = 0.05f;
                p.spriteEffect = this.flipHorizontal ? SpriteEffects.FlipHorizontally : SpriteEffects.None;
                Sandbox.Self.particleLayers[(int)Megaman.SPRITELAYERS.OBJECTS_PRE_HERO].AddSimpleParticle(p);
            }

            if (this.flipHorizontal && this.Position.X > 1200)
                this.RandomizeFlyby();
            else if (!this.flipHorizontal && this.Position.X < -200)
                this.RandomizeFlyby();
        }

        /// <summary>
        /// Dives down and across at equal speed on both axes. RandomizeFlyby starts it 800 px to
        /// the side of the hero and 798 px above the hero's center, so the path passes close to
        /// where the hero stood at the start. The dash ends once Y passes 650.
        /// </summary>
        private void UpdateDiagonalDash()
        {
            this.Velocity = new Vector2(this.flipHorizontal ? 8 : -8, 8);
            counter++;
            if (counter >= 4)
            {
                counter = 0;

                Vector2 pos = Position;
                pos.Y -= 32;
                pos.X -= this.flipHorizontal ? 32 : -32;
                Particle p = new Particle(Loader.LoadTexture("Enemies/bossEagle/dash_d" + (isPissed ? "_red" : ""), Loader.ContentGroup.LEVEL), pos);
                p.alphaDecay = 0.05f;
                p.spriteEffect = this.flipHorizontal ? SpriteEffects.FlipHorizontally : SpriteEffects.None;
                Sandbox.Self.particleLayers[(int)Megaman.SPRITELAYERS.OBJECTS_PRE_HERO].AddSimpleParticle(p);
            }

            if (Position.Y > 650)
                this.RandomizeFlyby();
        }

        private void UpdateTornado()
        {
            // Spawns the tornado once, after 1500 of animation time, at a fixed arena point. When
            // enraged it gets a 720-update life instead of 820.
            if (this.animation.Time > 1500 && !tornadoSpawned)
            {
                Sandbox.Self.AddObject(new Tornado(isPissed ? 720 : 820, new Vector2(482, 426)));
                tornadoSpawned = true;
            }
        }

        private void OnFinishTornado()
        {
            this.ChangeState("idle");
            // Two idle loops pass before the next attack.
            this.idleCycles = 2;
        }

        /// <summary>
        /// Descends to Y 320 while the volley animation plays. Each play fires one fan once its
        /// time passes 1000, guarded by feathersShot, which the finish callback clears for the next
        /// play.
        /// </summary>
        private void UpdateFeatherStrike()
        {
            if (Position.Y != 320)
            {
                Position.Y = ExtensionMethods.StepTowards(Position.Y, 320, 2);
            }

            if (isPissed)
                animation.Speed = 1.25f;

            if (this.animation.Time > 1000 && !feathersShot)
            {
                this.feathersShot = true;
                this.ShootFeathers();
            }

        }

        private void OnFinishFeatherStrike()
        {
            this.featherStrikes--;
            this.feathersShot = false;

            if (this.featherStrikes <= 0)
            {
                // After the last volley the speed-up is removed, and the bird tires for 8 loops.
                // This is the window in which a sword hit knocks it down.
                animation.Speed = 1;
                this.ChangeState("cansada");
                this.tiredCycles = 8;
            }
        }

        private void UpdateTired()
        {
            this.Position.Y = ExtensionMethods.StepTowards(this.Position.Y, 320, 2);
        }

        /// <summary>
        /// When the tired loops run out, the transition plays and its finish returns the bird to
        /// idle. A hit during the window switches to cansada_hit instead, leaving the count
        /// unfinished.
        /// </summary>
        private void OnFinishTired()
        {
            this.tiredCycles--;
            if (this.tiredCycles == 0)
            {
                this.ChangeState("trans_cansada_idle");
            }
        }

        /// <summary>
        /// The bird hangs in place for the first 600 of animation time, then gravity and solid
        /// collision turn on. Landing is detected by probing 2 px below the bottom center of the
        /// collision box.
        /// </summary>
        private void UpdateFall()
        {
            if (this.animation.Time > 600)
            {
                this.ApplyGravity = true;
                this.collidesWithSolid = true;
            }

            if (Sandbox.Self.PointCast(new Point(collisionBounds.Center.X, collisionBounds.Bottom + 2)))
            {
                this.ChangeState("caindo_chao");
            }
        }

        /// <summary>
        /// Holds the bird still on the ground for the impact animation.
        /// </summary>
        private void UpdateHitGround()
        {
            this.ApplyGravity = false;
            this.collidesWithSolid = false;
            this.Velocity = Vector2.Zero;
        }

        private void OnFinishHitGround()
        {
            this.ChangeState("tonta");
            // The dizzy spell lasts at most 240 frames and starts with no vulnerable damage
            // counted.
            this.dizzyCounter = 240;
            this.vulnDamageTaken = 0;
        }

        private void OnFinishTransition()
        {
            this.ChangeState("idle");
            this.ApplyGravity = false;
            this.collidesWithSolid = false;
            this.Velocity = Vector2.Zero;
        }

        /// <summary>
        /// Within this class the bird's death is detected only here, so it goes to the dying state
        /// only while dizzy. Otherwise the spell ends after 240 frames, or once 200 vulnerable
        /// damage lands. With damageDealtFactor 1 each hit counts 40, so five hits end it early.
        /// </summary>
        private void UpdateDizzy()
        {
            if (this.HP <= 0)
            {
                this.ApplyGravity = false;
                this.collidesWithSolid = false;
                this.Velocity = Vector2.Zero;
                // Turns looping off and jumps to the loop end set in the constructor, so the theme
                // plays out instead of repeating.
                this.bossMusic.setMode(FMOD.MODE.LOOP_OFF);
                this.bossMusic.setPosition(0xCE40, FMOD.TIMEUNIT.MS);
                StageTimeCounter.StopTime();
                this.ChangeState("morte");
            }
            else
            {
                dizzyCounter--;
                if (this.dizzyCounter <= 0 || this.vulnDamageTaken >= 200)
                {
                    this.ChangeState("levantando");
                    this.ApplyGravity = false;
                    this.collidesWithSolid = false;
                    this.Velocity = Vector2.Zero;
                }
            }
        }

        /// <summary>
        /// Returns to dizzy only while the dizzy timer still has frames left.
        /// </summary>
        private void OnFinishHurtAnim()
        {
            if (this.dizzyCounter > 0)
            {
                this.ChangeState("tonta");
            }
        }

        /// <summary>
        /// Climbs back to the hover height of 270 only after 2100 of the lift animation.
        /// VerifyHurtHero also spares the hero until 1700 of it.
        /// </summary>
        private void UpdateLift()
        {
            if (this.animation.Time > 2100)
            {
                this.Position.Y = ExtensionMethods.StepTowards(this.Position.Y, 270, 2);
            }
        }

        private void OnFinishLift()
        {
            this.ChangeState("idle");
            this.ApplyGravity = false;
            this.collidesWithSolid = false;
            this.Velocity = Vector2.Zero;
        }

        private void UpdateDying()
        {
            // Runs every frame while dying. defeated is what IsDead reports to the health bar.
            AchievementSystem.Achieve(5);
            defeated = true;
        }

        private void OnFinishDying()
        {
            // Removes and hides the bird, grants the no-damage achievement if willEarnAchiev held,
            // then ends the stage.
            this.kill = true;
            this.animation.Alpha = 0;
            if (this.willEarnAchiev)
                SteamManager.ToggleAchievement("NO_DAMAGE_BOSS_WORLD5");

            ChangeLevel();
        }

        /// <summary>
        /// Aims at a random point within 40 px of the hero's X on the line Y 448. It fires five
        /// feathers at speed 8, rotated -0.2, -0.1, 0, 0.1 and 0.2 radians from that aim to form a
        /// fan. Normalizing before rotating gives every feather the same speed.
        /// </summary>
        private void ShootFeathers()
        {
            float posX = RNG.NextFloat(Sandbox.Self.hero.Position.X - 40, Sandbox.Self.hero.Position.X + 40);
            for (int i = -2; i <= 2; i++)
            {
                Vector2 vel = new Vector2(posX, 448);
                vel -= this.Position;
                vel.Normalize();
                vel = Vector2.Transform(vel, Matrix.CreateRotationZ(0.1f * i));
                Feather f = new Feather(vel * 8, isPissed);
                f.Position = this.Position;
                f.ignoredTypes.Add(typeof(BossBird));

                Sandbox.Self.AddObject(f);
            }
        }

        /// <summary>
        /// Called when a burst starts and whenever a dash ends, and it spends one flyby each call.
        /// Once the count drops below zero it parks the bird at Y 0, at X 384 or 584 by its last
        /// facing. The bird then returns to idle with 5 loops before the next attack.
        /// </summary>
        private void RandomizeFlyby()
        {
            this.Velocity = Vector2.Zero;
            this.flybyCount--;

            Trace.WriteLine("Flyby count = " + flybyCount);
            if (this.flybyCount < 0)
            {
                ChangeState("idle");
                this.idleCycles = 5;
                this.Position.Y = 0;
                this.Position.X = this.flipHorizontal ? 384 : 584;
                return;
            }

            FlybyDirection newDir = lastDirection;

            // Rerolls until the direction differs from the last one, so two consecutive flybys
            // never share a path.
            while (newDir == this.lastDirection)
                newDir = (FlybyDirection)RNG.NextInt(0, 4);

            this.lastDirection = currentDirection = newDir;

            // The hawk cry is panned toward the side the bird enters from: positive for paths
            // starting right of the hero, negative for those starting left.
            float pan = 0.75f;

            switch (newDir)
            {
                case FlybyDirection.HORIZONTAL_LEFT:
                    {
                        this.flipHorizontal = false;
                        ChangeState("dash");
                        // Horizontal dashes run at the hero's height as measured at the moment the
                        // dash starts.
                        this.Position = new Vector2(1500, Sandbox.Self.hero.collisionBounds.Center.Y);
                        SoundManager.PlaySceneSoundFX("hawk").setPan(pan);
                        break;
                    }

                case FlybyDirection.HORIZONTAL_RIGHT:
                    {
                        this.flipHorizontal = true;

                        this.Position = new Vector2(-500, Sandbox.Self.hero.collisionBounds.Center.Y);
                        ChangeState("dash");
                        SoundManager.PlaySceneSoundFX("hawk").setPan(-pan);
                        break;
                    }

                case FlybyDirection.DIAGONAL_LEFT:
                    {
                        this.flipHorizontal = false;
                        this.Position.X = Sandbox.Self.hero.Position.X + 800;
                        this.Position.Y = Sandbox.Self.hero.collisionBounds.Center.Y - 798;
                        ChangeState("dash_diagonal");
                        SoundManager.PlaySceneSoundFX("hawk").setPan(pan);
                        break;
                    }

                case FlybyDirection.DIAGONAL_RIGHT:
                    {
                        this.flipHorizontal = true;
                        this.Position.X = Sandbox.Self.hero.Position.X - 800;
                        this.Position.Y = Sandbox.Self.hero.collisionBounds.Center.Y - 798;
                        ChangeState("dash_diagonal");
                        SoundManager.PlaySceneSoundFX("hawk").setPan(-pan);
                        break;
                    }
            }
        }




        /// <summary>
        /// Seven palette colors, scaled from 0–255 to the 0–1 range the shader's colors parameter
        /// takes.
        /// </summary>
        private static Vector4[] InitializeColors()
        {
            Vector4[] colors = new Vector4[7];

            colors[0] = new Vector4(153, 168, 179, 255) / 255;
            colors[1] = new Vector4(225, 237, 238, 255) / 255;
            colors[2] = new Vector4(61, 81, 117, 255) / 255;
            colors[3] = new Vector4(83, 112, 152, 255) / 255;
            colors[4] = new Vector4(62, 70, 89, 255) / 255;
            colors[5] = new Vector4(43, 50, 76, 255) / 255;
            colors[6] = new Vector4(188, 202, 209, 255) / 255;


            return colors;
        }




        /// <summary>
        /// Starts the entrance: appearing makes idle rise to hover height, the camera is centered,
        /// and a timer adds the health bar after 990.
        /// </summary>
        public override void Trigger()
        {
            this.appearing = true;
            this.triggered = true;
            Sandbox.Self.cameraManager.overrideHorizontalState = CameraManager.HorizontalState.CENTERED;
            new ActionTimer(990, AddHud, false);
            base.Trigger();
        }

        private void AddHud()
        {
            Sandbox.Self.hud.hudParts.Add(new BossHealthBar(this));
        }

        /// <summary>
        /// The collision box follows the first collision_bounds rectangle of the current animation
        /// frame. If the frame has none, the previous box is kept.
        /// </summary>
        public override void CalculateCollisionBounds()
        {
            this.animation.CharLocation = this.Position;
            int count = this.animation.GetRectangles("collision_bounds", this._collisionBoundsRects);
            if (count <= 0)
                return;
            this.collisionBounds = this._collisionBoundsRects[0];
        }

        readonly EffectParameter _effectFactor;
        readonly EffectParameter _effectAddedBrightness;
        readonly EffectParameter _tintEffectColor;
        /// <summary>
        /// Buffers reused by GetRectangles so nothing is allocated each frame. The returned count
        /// says how many entries are valid.
        /// </summary>
        readonly Rectangle[] _collisionBoundsRects = new Rectangle[2];
        readonly Rectangle[] _hurtBoundsRects = new Rectangle[8];

        /// <summary>
        /// Contact damage is off while the bird is tired, falling, grounded or dizzy, and during
        /// the early part of the transition and lift animations. Otherwise the first hurt rectangle
        /// that overlaps the hero hits it for 2, and checking stops.
        /// </summary>
        private void VerifyHurtHero()
        {
            if (!this.triggered)
                return;

            if (this.currentState.name == "cansada")
                return;

            if (this.currentState.name == "cansada_hit")
                return;

            if (this.currentState.name == "caindo_chao")
                return;

            if (this.currentState.name == "tonta")
                return;

            if (this.currentState.name == "apanhando")
                return;

            if (this.currentState.name == "trans_cansada_idle" && this.animation.Time <= 0x1AE)
                return;

            if (this.currentState.name == "levantando" && this.animation.Time <= 1700)
                return;

            int collisionCount = this.animation.GetRectangles("hurt", this._hurtBoundsRects);
            for (int i = 0; i < collisionCount; i++)
            {
                if (this._hurtBoundsRects[i].Intersects(Sandbox.Self.hero.collisionBounds))
                {
                    float damageAmount = 1;
                    bool hurt = Sandbox.Self.hero.Hurt(2, this.collisionBounds, true, false, damageAmount, "");
                    if (hurt)
                        willEarnAchievement = false;

                    return;
                }
            }
        }

        /// <summary>
        /// Allows one sword hit per 15 frames of invulnerability. Hits while dizzy are multiplied
        /// by 40 and tallied in vulnDamageTaken, and a hit while tired knocks the bird down.
        /// </summary>
        private void VerifyHurtBird()
        {
            if (!this.triggered)
                return;
            
            if (this.invulTime > 0)
                return;

            int collisionCount = this.animation.GetRectangles("hurt", this._hurtBoundsRects);

            foreach (Rectangle swordBound in Sandbox.Self.hero.swordBounds)
            {
                for (int collisionIndex = 0; collisionIndex < collisionCount; collisionIndex++)
                {
                    if (swordBound.Intersects(this._hurtBoundsRects[collisionIndex]))
                    {
                        this.tintTimer = 5;
                        invulTime = 15;
                        // The factor is truncated before multiplying: 1.5 deals 1, or 40 while
                        // dizzy.
                        int damage = (int)Sandbox.Self.hero.damageDealtFactor;
                        if (currentState.name == "tonta" || (currentState.name == "apanhando" && vulnDamageTaken < 200))
                        {
                            damage *= 40;
                            vulnDamageTaken += damage;
                        }
                        if (currentState.name == "cansada")
                            this.ChangeState("cansada_hit");

                        this.HP -= damage;
                        return;
                    }
                }

            }
        }
        public override void Update(GameTime gameTime)
        {
            // Synced before the hit checks so the animation's rectangles match the current
            // position.
            this.animation.CharLocation = this.Position;
            
            if (Sandbox.Self.hero.currentHP < Sandbox.Self.hero.maxHP)
                willEarnAchiev = false;

            this.VerifyHurtBird();
            
            this.VerifyHurtHero();

            if (this.isPissed)
            {
                // At 0.01 per frame the red fades in from 0 to 0.9 over 90 frames.
                this.colorizeFactor = ExtensionMethods.StepTowards(colorizeFactor, 0.9f, 0.01f);
            }

            // While grounded, this cancels the downward step and zeroes the fall speed.
            if (this.onSolidGround && Velocity.Y > 0)
            {
                this.Position.Y -= Velocity.Y;
                this.Velocity.Y = 0;
            }

            base.Update(gameTime);
        }


        /// <summary>
        /// The bird is invisible until triggered. The effect list is rebuilt every frame: first the
        /// red shader, with brightness 1 + 0.5 × colorizeFactor (up to 1.45). Then the damage tint,
        /// scaled by tintTimer/10, so a fresh hit with tintTimer 5 tints at half strength.
        /// </summary>
        public override void Draw(SpriteBatch spriteBatch)
        {
            this.animation.Alpha = triggered ? 1f : 0f;
            this.effectList.Clear();
            if (this.isPissed)
            {
                _effectFactor.SetValue(this.colorizeFactor);
                _effectAddedBrightness.SetValue(1 + 0.5f * colorizeFactor);
                this.effectList.Add(redSkin);
            }
            if (this.tintTimer > 0)
            {
                _tintEffectColor.SetValue((this.damageTint * (this.tintTimer / 10f)).ToVector4());
                this.effectList.Add(ShaderManager.tintEffect);
            }
            this.animation.Draw(this.effectList, (float)HeroGame.GameTime.ElapsedGameTime.TotalMilliseconds, spriteBatch);
        }

        /// <summary>
        /// The state name doubles as the animation name. stateChanged is set even when the
        /// animation is left running.
        /// </summary>
        public override void ChangeState(string state, bool changeAmation = true)
        {
            this.currentState = this.states[state];
            if (changeAmation)
            {
                this.animation.Play(state);
            }
            this.stateChanged = true;
        }

        public Texture2D LoadHealthBarTexture()
        {
            return Loader.LoadLanguageDependentTexture("Hud/HealthBar/HP_name_eagle", Loader.ContentGroup.LEVEL);
        }

        /// <summary>
        /// Measured against the starting HP of 800. HP is not clamped, so the ratio can drop below
        /// zero.
        /// </summary>
        public float GetHealthRatio()
        {
            return this.HP / 800f;
        }

        public bool IsDead()
        {
            return this.defeated;
        }

        /// <summary>
        /// Unlocks the world after the current one if it isn't already, marks the current world
        /// beaten in the save's global switches, and writes the save. It then sets the sandbox
        /// fields that end the stage.
        /// </summary>
        private void ChangeLevel()
        {
            Sandbox.Self.nextWorld = Sandbox.Self.currentWorld;
            if (Sandbox.Self.nextWorld + 1 > Save.StageSave.saveInfo.worldsUnlocked)
            {
                Save.StageSave.saveInfo.worldsUnlocked = Sandbox.Self.nextWorld + 1;
            }
            Save.StageSave.saveInfo.globalSwitches.SetSwitch("world" + Sandbox.Self.currentWorld.ToString() + "Beaten", true);
            Save.CurrentSave = Save.StageSave;
            Save.SaveGame();
            Sandbox.Self.StageEnded = true;
            Sandbox.Self.nextStage = -2;
            Sandbox.Self.nextWorld = -2;
            Sandbox.Self.checkPoint = 0;
            Sandbox.Self.changingStage = true;
            Sandbox.Self.drawAlpha = -6f;
        }
    }
}
