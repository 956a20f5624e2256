/*
 * Implements a boss fight and its helper objects. YetiBoss is a state machine: each state name
 * maps to an update delegate and, through the animator, to a finish callback, so attacks move on
 * when their animation ends. Idle loops cycle through ground punches, wall punches that launch
 * Icepike volleys, and a storm that sets hasIce. While iced, face hits deal a hundredfold damage
 * until 200 points are taken, which starts the "pulo" state that clears the ice; HP at or below
 * zero while iced leads to death, the "baby yeti" state, a save and a stage change. The static
 * willEarnAchievement flag is shared: the boss, Icepike and Icehog each clear it when they land a
 * hit on the hero, and GroundBlock and FireballWave serve a SnakeBoss fight.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MelneTia.Scenes;
using MelneTia.Core.Utils;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using MelneTia.Objects.Projectiles;
using MelneTia.Objects.Bosses;
using MelneTia.Engine.Core.Particles;
using MelneTia.Engine.Core;
using MelneTia.Core;
using MelneTia.Objects.GameObjects;
using OldSpriterImplementation.Monogame;
using MelneTia.HUD;
using MelneTia.Engine;
using System.Xml.Serialization;
using System.Xml.Linq;
using MelneTia.Engine.Music;
using System.Diagnostics;
using FMOD;
using MelneTia.Objects.Particles;
using MelneTia.src.Engine;

namespace MelneTia.Objects.Enemies
{
    /// <summary>
    /// Rock piece that lifts while the SnakeBoss charges over it and settles back afterwards; it
    /// neither collides with solids nor is solid itself.
    /// </summary>
    class GroundBlock : Object2D
    {
        /// <summary>
        /// Resting position; both the rise target and the return target are measured from it.
        /// </summary>
        Vector2 initialPosition;
        SnakeBoss snake;
        /// <summary>
        /// True while the block is moving up; see Update for how it latches.
        /// </summary>
        bool sobe;

        /// <summary>
        /// The texture follows the snake's carnival flag, so both variants share this logic.
        /// </summary>
        public GroundBlock(Vector2 pos, SnakeBoss solid) : base(solid.GetIsCarnival() ? Loader.LoadTexture("Enemies/DLC_Beach/bossSnake/rock piece queen snake", Loader.ContentGroup.LEVEL) : Loader.LoadTexture("Enemies/bossSnake/rock piece queen snake", Loader.ContentGroup.LEVEL)) 
        {
            snake = solid;
            Position = initialPosition = pos;
            collidesWithSolid = false;
            isSolid = false;
            spriteLayer = 1;
            // Origin at the top-left corner, so Position is the block's top-left.
            setOrigin(0, 0);
        }

        public override void Update(GameTime gameTime)
        {
            // Raise when the snake's center column is over this block while it charges with
            // counterChangeDirection at zero. The distance test only runs when that test fails, so
            // once raised the flag stays set until the block has moved more than 20 pixels, even
            // if the snake has already passed.
            if(snake.collisionBounds.Center.X.Between(collisionBounds.Left, collisionBounds.Right) && snake.counterChangeDirection == 0 && snake.charging)
                sobe = true;
            else if (Vector2.Distance(initialPosition, Position) > 20)
                sobe = false;

            // Rising aims 35 pixels above rest with a step of 2.5; sinking returns to rest with
            // the slower step of 1.2.
            if (sobe)
                Position.Y = Position.Y.StepTowards(initialPosition.Y - 35, 2.5f);
            else
                Position.Y = Position.Y.StepTowards(initialPosition.Y, 1.2f);
            base.Update(gameTime);
        }
    }

    /// <summary>
    /// Delayed spawner with no texture: after 60 updates it clears existing snake fireballs, drops
    /// one row of falling fireballs and removes itself.
    /// </summary>
    class FireballWave : Object2D
    {
        int triggerTime;
        int offsetX;
        /// <summary>
        /// Static, so consecutive waves from any instance never repeat the same gap pattern.
        /// </summary>
        static int lastPattern;
        bool isCarnival;

        public FireballWave(int offsetX, bool isCarnival = false)
            : base (null)
        {
            this.isCarnival = isCarnival;
            this.offsetX = offsetX;
            triggerTime = 60;
        }

        public override void Update(GameTime gameTime)
        {
            triggerTime--;
            // The kill check keeps the wave from firing twice before removal. Old SnakeFireball
            // objects are killed before the new row is added, so the new ones are not caught by
            // that loop.
            if(triggerTime <= 0 && !kill)
            {
                foreach (SnakeFireball fire in Sandbox.Self.GetObjects<SnakeFireball>())
                    fire.kill = true;

                GenerateWave();
                kill = true;
            }
            base.Update(gameTime);
        }

        private void GenerateWave()
        {
            List<SnakeFireball> balls = new List<SnakeFireball>();
            int currentPattern;
            do
            {
                // Rerolls until the pattern differs from the previous wave's.
                currentPattern = RNG.NextInt(2, 5);
            }while (lastPattern == currentPattern );

            lastPattern = currentPattern;

            // Ten slots 40 pixels apart from offsetX + 790. Outside carnival mode two slots stay
            // empty, currentPattern and its mirror 9 - currentPattern: for pattern 3, slots 3 and
            // 6 are skipped, so eight fireballs spawn with gaps at offsetX + 910 and offsetX +
            // 1030. Carnival mode fills all ten.
            for (int i = 0; i < 10; i++)
            {
                if (isCarnival || (currentPattern != i && 9 - currentPattern != i))
                {
                    var snakeFire = isCarnival ?
                          CarnivalSnakeFireball.Sort(new Vector2(0f, 4f), 4) :
                          new SnakeFireball(new Vector2(0f, 4f), 4, "Particles/fireball");
                    // Each starts at y = -48 with a velocity of 4 along Y, its sprite turned 90
                    // degrees.
                    snakeFire.Position.Y = -48;
                    snakeFire.Position.X = offsetX + 790 + 40 * i;
                    snakeFire.animation.rotation = MathHelper.ToRadians(90);
                    balls.Add(snakeFire);
                    Sandbox.Self.AddObject(snakeFire);
                }
            }
        }
    }

    /// <summary>
    /// Boss driven by named animation states; the constructor holds the state table and the finish
    /// callbacks that chain the attacks.
    /// </summary>
    class YetiBoss : Enemy, IHealthBar
    {
        /// <summary>
        /// Set true when a boss is built and cleared by any successful hit on the hero from the
        /// boss, an Icepike or an Icehog; read at death to grant the no-damage achievement.
        /// </summary>
        public static bool willEarnAchievement = false;
        ShadedAnimator animation;
        List<Effect> effectList = new List<Effect>();
        /// <summary>
        /// Reused buffers for the animator's GetRectangles queries, so no array is allocated per
        /// update.
        /// </summary>
        new Rectangle[] _collisionBoundsRects = new Rectangle[1];
        Rectangle[] _faceRects = new Rectangle[1];
        Rectangle[] _collisionHurtRects = new Rectangle[5];
        bool ChangingLevel;
        bool triggered;
        bool hasIce;
        /// <summary>
        /// Side of the current punch; flipped between repeats and used to build the next state
        /// name.
        /// </summary>
        bool rightSide;
        bool shockwaveSpawned;
        bool iceSpikesSpawned;
        /// <summary>
        /// One-shot guard for the impact in UpdateJump; cleared when the jump starts and when it
        /// ends.
        /// </summary>
        bool jumpBreak;
        /// <summary>
        /// Set when the storm starts; UpdateStorm turns it into wind settings, and it keeps
        /// OnFinishIdle from starting a second storm.
        /// </summary>
        bool stormRaging;
        bool ragingLeft;
        /// <summary>
        /// Set by a jump at 400 HP or less and cleared only at death; it adds punches per attack,
        /// strengthens the wind, spawns the Icehog and enables the red shader.
        /// </summary>
        bool isPissed;
        int stormCounter;
        /// <summary>
        /// Index of the next attack in the idle cycle: 0 ground punch, 1 wall punch, 2 storm.
        /// </summary>
        int cycleStep;
        int timesPunched;
        int idleCount;
        /// <summary>
        /// Damage taken through the ice multiplier since the last jump; reaching 200 starts the
        /// jump.
        /// </summary>
        int vulnDamageTaken;
        int HP;
        /// <summary>
        /// Updates to wait after death before ChangeLevel runs.
        /// </summary>
        int changeLevelcooldown;
        BlizzardManager blizzard;
        WindStorm windStorm;
        InvisibleWall icePlat1;
        InvisibleWall icePlat2;
        InvisibleWall icePlat3;
        Icehog icehog;
        Effect redSkin;
        /// <summary>
        /// Palette passed to the Yetify shader; filled in Initialize.
        /// </summary>
        Vector4[] colors;
        float colorizeFactor = 0;
        /// <summary>
        /// Handle to the looping boss theme, kept so death can end the loop.
        /// </summary>
        Channel bossMusic;
        /// <summary>
        /// Keeps ChangeLevel from running more than once.
        /// </summary>
        bool levelChanged = false;

        public YetiBoss()
            : base(null, null)
        {
            // Reset for each fight; any hit on the hero clears it.
            willEarnAchievement = true;
            animation = new ShadedAnimator(@"Content/Enemies/bossYeti/yeti.scml", "Enemies/bossYeti");

            // Each state pairs a name, which ChangeState also plays as the animation, with an
            // update delegate. Several names share one delegate; the empty ones mark states driven
            // only by their animation and finish callback.
            AddState("idle", UpdateIdle);
            AddState("idle_gelo", UpdateIdle);
            AddState("introdução", () => { });
            AddState("soco_chao_esquerdo", UpdateGroundPunch);
            AddState("soco_chao_direito", UpdateGroundPunch);
            AddState("soco_chao_esquerdo_gelo", UpdateGroundPunch);
            AddState("soco_chao_direito_gelo", UpdateGroundPunch);
            AddState("soco_parede_esquerdo", UpdateWallPunch);
            AddState("soco_parede_direito", UpdateWallPunch);
            AddState("soco_parede_esquerdo_gelo", UpdateWallPunch);
            AddState("soco_parede_direito_gelo", UpdateWallPunch);
            AddState("tempestade", () => { });
            AddState("pulo", UpdateJump);
            AddState("morte", () => { });
            AddState("baby yeti", () => { });


            //Callbacks
            animation.AddFinishCallback("idle", OnFinishIdle);
            animation.AddFinishCallback("idle_gelo", OnFinishIdle);
            animation.AddFinishCallback("introdução", OnFinishIntro);
            animation.AddFinishCallback("soco_chao_esquerdo", OnFinishGroundPunch);
            animation.AddFinishCallback("soco_chao_esquerdo_gelo", OnFinishGroundPunch);
            animation.AddFinishCallback("soco_chao_direito", OnFinishGroundPunch);
            animation.AddFinishCallback("soco_chao_direito_gelo", OnFinishGroundPunch);
            animation.AddFinishCallback("soco_parede_esquerdo", OnFinishWallPunch);
            animation.AddFinishCallback("soco_parede_esquerdo_gelo", OnFinishWallPunch);
            animation.AddFinishCallback("soco_parede_direito", OnFinishWallPunch);
            animation.AddFinishCallback("soco_parede_direito_gelo", OnFinishWallPunch);
            animation.AddFinishCallback("tempestade", OnFinishStorm);
            animation.AddFinishCallback("pulo", OnFinishJump);
            animation.AddFinishCallback("morte", OnFinishDeath);

            // Starts in the intro; OnFinishIntro moves to idle and starts the music.
            ChangeState("introdução");
            triggered = true;
            spriteLayer = 1;

            // The three platforms start empty and are added to the scene once; VerifyPlats moves
            // them onto the animation's box rectangles while iced and disables them otherwise.
            icePlat1 = new InvisibleWall(Rectangle.Empty, true, true, false);
            icePlat2 = new InvisibleWall(Rectangle.Empty, true, true, false);
            icePlat3 = new InvisibleWall(Rectangle.Empty, true, true, false);
            Sandbox.Self.AddObject(icePlat1);
            Sandbox.Self.AddObject(icePlat2);
            Sandbox.Self.AddObject(icePlat3);

            // Shader for the red skin drawn once isPissed is set.
            redSkin = Loader.Load<Effect>("Shaders/Yetify", Loader.ContentGroup.LEVEL);

            // Must match the 800 divisor in GetHealthRatio.
            HP = 800;

            SoundManager.CreateSound("Yetipequeno ataque", "Content/Sound/Level 6/Yetipequeno ataque.ogg", FMOD.MODE.LOOP_OFF | FMOD.MODE._2D);
            SoundManager.CreateSound("bossTheme", "Content/Music/All/boss.ogg", FMOD.MODE.LOOP_NORMAL | FMOD.MODE._2D);
            // Loop region of the boss theme; SetMorte disables looping and seeks to the loop end
            // so the track plays past it.
            SoundManager.soundList["bossTheme"].setLoopPoints(14400, FMOD.TIMEUNIT.MS, 52800, FMOD.TIMEUNIT.MS);
            DisconectedMelodyEventManager.CreateDisconectedMelodyEvent("boss6Start", "Content/Sound/Level 6/boss6start" + LanguageManager.GetCurrentLanguagePrefix(true) + ".ogg");
        }

        public override void Initialize()
        {
            // A WindStorm must already be in the scene, since the first one is indexed directly.
            blizzard = Sandbox.Self.GetObjectByName<BlizzardManager>("Ice");
            windStorm = Sandbox.Self.GetObjects<WindStorm>()[0];
            // The health bar is added later, through an ActionTimer of 1090.
            new ActionTimer(1090, AddHud);

            //Tem que ser aqui pq o boss nasce antes do hero
            colors = new Vector4[6];
            // Each RGBA colour is written in the 0 to 255 range and divided by 255 into the 0 to 1
            // range the shader takes.
            colors[0] = new Vector4(70f, 106f, 175f, 255f) / 255;
            colors[1] = new Vector4(55f, 79f, 145f, 255f) / 255;
            colors[2] = new Vector4(47f, 67f, 123f, 255f) / 255;
            colors[3] = new Vector4(95f, 138f, 191f, 255f) / 255;
            colors[4] = new Vector4(40f, 55f, 102f, 255f) / 255;
            colors[5] = new Vector4(27f, 33f, 66f, 255f) / 255;

            base.Initialize();
        }

        void AddHud()
        {
            Sandbox.Self.hud.hudParts.Add(new BossHealthBar(this) { Offset = new Vector2(-11, 9) });
        }

        /// <summary>
        /// Generic damage is refused; the boss loses HP only through HurtYeti, called from
        /// VerifyHurtBoss.
        /// </summary>
        public override bool Hurt(int damage, int invulTime = 0)
        {
            return false;
        }

        #region Idle
        private void OnFinishIntro()
        {
            ChangeState("idle");
            bossMusic = SoundManager.PlaySound("bossTheme", false, ChannelGroupManager.SceneMusic);
            DisconectedMelodyEventManager.PlayDisconectedEvent("boss6Start", ChannelGroupManager.MusicVoices);
        }

        void UpdateIdle()
        {
            // Every death check in this class also requires hasIce, so HP at or below zero without
            // ice does not end the fight.
            if (hasIce && HP <= 0)
            {
                SetMorte();
                return;
            }

            // Enough damage through the ice starts the jump; jumpBreak is cleared so its impact
            // runs once.
            if (vulnDamageTaken >= 200)
            {
                ChangeState("pulo");
                jumpBreak = false;
            }
        }

        /// <summary>
        /// Ends the fight: clearing the storm and ice lets UpdateStorm and VerifyPlats drop the
        /// wind and platforms on the next update.
        /// </summary>
        private void SetMorte()
        {
            stormRaging = false;
            hasIce = false;

            if (icehog != null)
            {
                icehog.Destroy();
                icehog = null;
            }

            // Turns looping off and seeks to 52800 ms, the loop end set in the constructor, so the
            // theme plays out its ending.
            bossMusic.setMode(FMOD.MODE.LOOP_OFF);
            bossMusic.setPosition(52800, FMOD.TIMEUNIT.MS);
            StageTimeCounter.StopTime();
            ChangeState("morte");
        }

        /// <summary>
        /// Runs at the end of each idle loop; an attack starts after three of them.
        /// </summary>
        private void OnFinishIdle()
        {
            idleCount++;
            if (idleCount >= 3)
            {
                idleCount = 0;
                // With the increment after the switch the order is ground punch, wall punch,
                // storm. The storm's finish resets cycleStep to 0, and while the storm still rages
                // step 2 falls back to a ground punch, so while iced the boss alternates ground
                // and wall punches until a jump clears the storm.
                switch (cycleStep)
                {
                    case 0: SwitchToGroundPunch(); break;
                    case 1: SwitchToWallPunch(); break;
                    case 2: 
                        if (!stormRaging)
                        {
                            ChangeState("tempestade");
                            stormRaging = true;
                        }
                        else
                        {
                            cycleStep = 0;
                            SwitchToGroundPunch();
                        }
                        break;
                    // Out-of-range steps restart the cycle.
                    default: cycleStep = 0; SwitchToGroundPunch(); break;
                }

                cycleStep++;
            }
        }
        #endregion

        #region GroundPunch
        /// <summary>
        /// Slows the animation and, once its time reaches 1000, spawns a pair of shockwaves at the
        /// bottom corners of hurt_1. If that rectangle is absent the check repeats on the next
        /// update.
        /// </summary>
        void UpdateGroundPunch()
        {
            animation.Speed = 0.7f;
            if (!shockwaveSpawned && animation.Time >= 1000)
            {
                if (animation.GetRectangle("hurt_1") != null)
                {
                    Controller.VibrateController(30, 30);
                    var collisionRect = (Rectangle)animation.GetRectangle("hurt_1");
                    var shokWav = new Shockwave(true, true);
                    shokWav.Position = new Vector2(collisionRect.Left, collisionRect.Bottom);
                    shokWav.damage = 2;

                    var shokWav2 = new Shockwave(false, true);
                    shokWav2.Position = new Vector2(collisionRect.Right, collisionRect.Bottom);
                    shokWav2.damage = 2;

                    Sandbox.Self.AddObject(shokWav);
                    Sandbox.Self.AddObject(shokWav2);
                    shockwaveSpawned = true;
                }
            }
        }

        private void OnFinishGroundPunch()
        {
            timesPunched++;

            if (hasIce && HP <= 0)
            {
                SetMorte();
                return;
            }

            // Three punches per attack, five when isPissed, alternating sides and keeping the ice
            // suffix; shockwaveSpawned is cleared so the next punch spawns its own pair.
            if (timesPunched < (isPissed ? 5 : 3))
            {
                shockwaveSpawned = false;
                rightSide = !rightSide;
                string stateToChange = rightSide ? "soco_chao_direito" : "soco_chao_esquerdo";
                stateToChange += hasIce ? "_gelo" : "";
                ChangeState(stateToChange);
                return;
            }

            // Back to idle at normal speed, with the punch counter cleared for the next attack.
            ChangeState("idle" + (hasIce ? "_gelo" : ""));
            timesPunched = 0;
            animation.Speed = 1f;
        }
        #endregion

        #region Wall

        /// <summary>
        /// Spawns one Icepike volley per wall punch once the animation time passes 2200.
        /// </summary>
        void UpdateWallPunch()
        {
            animation.Speed = 0.7f;
            if (!iceSpikesSpawned & animation.Time > 2200)
            {
                SpawnIceSpikes();
                iceSpikesSpawned = true;
            }
        }

        private void OnFinishWallPunch()
        {
            timesPunched++;
            if (hasIce && HP <= 0)
            {
                SetMorte();
                return;
            }

            // Two wall punches per attack, three when isPissed.
            if (timesPunched < (isPissed ? 3 : 2))
            {
                rightSide = !rightSide;
                string stateToChange = rightSide ? "soco_parede_direito" : "soco_parede_esquerdo";
                stateToChange += hasIce ? "_gelo" : "";
                ChangeState(stateToChange);
                iceSpikesSpawned = false;
            }
            else
            {
                if (hasIce)
                {
                    // Starting at -6 means nine idle loops instead of three before the next attack
                    // while iced, the phase in which face hits are multiplied.
                    idleCount = -6;
                }
                else
                {
                    idleCount = 0;
                }
                ChangeState("idle" + (hasIce ? "_gelo" : ""));
                iceSpikesSpawned = false;
            }
            animation.Speed = 1f;
        }



        #endregion

        #region Storm
        /// <summary>
        /// The storm leaves the boss iced: hasIce enables the platforms and the damage multiplier,
        /// and stormRaging stays set, so the wind keeps blowing and the cycle skips the storm until
        /// a jump.
        /// </summary>
        private void OnFinishStorm()
        {
            ChangeState("idle_gelo");
            cycleStep = 0;
            idleCount = 0;
            hasIce = true;
            if (isPissed)
            {
                // The Icehog appears 64 pixels left or right of the boss's center, chosen at
                // random.
                int offset = RNG.NextBool() ? -64 : 64;
                icehog = new Icehog() { Position = collisionBounds.Center.ToVector2() };
                icehog.Position.X += offset;
                Sandbox.Self.AddObject(icehog);
            }
        }
        #endregion

        #region Pulo

        void UpdateJump()
        {
            // The impact fires once, after 2250 of animation time.
            if (animation.Time > 2250 && !jumpBreak)
            {
                // isPissed is set if HP is 400 or less, half of the starting 800, at the moment of
                // impact.
                if (HP <= 400)
                    isPissed = true;

                // Breaking the ice ends the storm and the damage multiplier, and the Icehog is
                // removed below.
                stormRaging = false;
                hasIce = false;
                jumpBreak = true;
                Sandbox.Self.cameraManager.ShakeCamera(36, 5, false, false);
                Controller.VibrateController(20f);
                // Only a hero standing on the ground is stunned, so being airborne at the impact
                // avoids it.
                if (Sandbox.Self.hero.OnGround) Sandbox.Self.hero.ChangeState("stun");

                List<Vector2> points = animation.GetPoints("particle");

                if (icehog != null)
                {
                    icehog.Destroy();
                    icehog = null;
                }

                // Eight ice shards burst from each "particle" point of the animation, offset from
                // Position and scattered up to 4 pixels.
                foreach (var point in points)
                    for (int i = 0; i < 8; i++)
                    {
                        Vector2 particlePosition = Position + point;

                        Particle iceParticle = new Particle(Loader.LoadTexture("Particles/iceshard" + RNG.NextInt(1, 4).ToString(), Loader.ContentGroup.LEVEL), particlePosition + RNG.NextVector2(-4, 4, -4, 4));
                        iceParticle.velocity = RNG.NextVector2(-3.25f, 3.25f, -6, 1);
                        iceParticle.acceleration.Y = 0.2f;
                        iceParticle.alphaDecay = 0.02f;
                        iceParticle.rotation = RNG.NextFloat(-0.2f, 0.2f);
                        Sandbox.Self.particleLayers[3].AddSimpleParticle(iceParticle);
                    }
            }
        }

        /// <summary>
        /// Resetting vulnDamageTaken keeps UpdateIdle from starting another jump at once, and
        /// cycleStep 0 makes the next attack a ground punch.
        /// </summary>
        private void OnFinishJump()
        {
            cycleStep = 0;
            ChangeState("idle");
            jumpBreak = false;
            vulnDamageTaken = 0;
        }
        #endregion

        /// <summary>
        /// Grants the no-damage achievement only if no hit on the hero cleared the flag, then shows
        /// the "baby yeti" state and starts the countdown in Update that leads to ChangeLevel.
        /// </summary>
        private void OnFinishDeath()
        {
            if (willEarnAchievement)
                SteamManager.ToggleAchievement("NO_DAMAGE_BOSS_WORLD6");

            AchievementSystem.Achieve(6);

            isPissed = false;
            ChangeState("baby yeti");
            ChangingLevel = true;
            changeLevelcooldown = 220;
        }

        /// <summary>
        /// Picks a side by comparing RNG.NextFloat with 0.5, adds the ice suffix when iced and
        /// resets the punch counters before starting the animation.
        /// </summary>
        void SwitchToGroundPunch()
        {
            string stateToSwitch = "soco_chao_esquerdo";
            rightSide = false;
            if (RNG.NextFloat() >= 0.5f)
            {
                stateToSwitch = "soco_chao_direito";
                rightSide = true;
            }
            if (hasIce)
            {
                stateToSwitch += "_gelo";
            }

            timesPunched = 0;
            shockwaveSpawned = false;
            ChangeState(stateToSwitch);
        }

        void SwitchToWallPunch()
        {
            string stateToSwitch = "soco_parede_esquerdo";
            rightSide = false;
            if (RNG.NextFloat() >= 0.5f)
            {
                stateToSwitch = "soco_parede_direito";
                rightSide = true;
            }
            if (hasIce)
            {
                stateToSwitch += "_gelo";
            }

            timesPunched = 0;
            ChangeState(stateToSwitch);
        }

        /// <summary>
        /// Six spikes are stacked 18 pixels apart, from y = 488 up to y = 398. Their launch delays
        /// 10, 42, 74, 106, 138 and 170 are shuffled, so the rows fire in random order. A "direito"
        /// state launches them from x = 100 moving right at 7; otherwise they start at x = 700
        /// moving left, flipped horizontally.
        /// </summary>
        void SpawnIceSpikes()
        {
            int pikesToSpawn = 6;
            Sandbox.Self.cameraManager.ShakeCamera(180, 1, false, false);
            List<int> delays = new List<int>();
            for (int i = 0; i < pikesToSpawn; i++)
            {
                delays.Add(10 + (32 * i));
            }

            delays = delays.Shuffle<int>(RNG.rand);

            if (currentState.name.Contains("direito"))
            {
                Controller.VibrateController(0f, 20);
                for (int i = 0; i < pikesToSpawn; i++)
                {

                    Icepike pike = new Icepike(new Vector2(7f, 0f));
                    pike.delay = delays[i];
                    pike.Position = new Vector2(100, 488 - (i * 18));
                    Sandbox.Self.AddObject(pike);
                }
            }
            else
            {
                Controller.VibrateController(20, 0);
                for (int i = 0; i < pikesToSpawn; i++)
                {
                    Icepike pike = new Icepike(new Vector2(-7f, 0f));
                    pike.delay = delays[i];
                    pike.Position = new Vector2(700, 488 - (i * 18));
                    pike.effect = SpriteEffects.FlipHorizontally;
                    Sandbox.Self.AddObject(pike);
                }
            }
        }

        /// <summary>
        /// The state name must be one registered in the constructor. Passing false for
        /// changeAmation swaps the update logic while the current animation keeps playing.
        /// </summary>
        public override void ChangeState(string state, bool changeAmation = true)
        {
            currentState = states[state];
            if (changeAmation)
                animation.Play(state);
            stateChanged = true;
        }

        /// <summary>
        /// The animator is placed at Position first so its rectangles follow this update's
        /// position. Without a collision_bounds rectangle, the previous bounds are kept.
        /// </summary>
        public override void CalculateCollisionBounds()
        {
            animation.CharLocation = Position;
            int count = animation.GetRectangles("collision_bounds", _collisionBoundsRects);
            if (count > 0)
                collisionBounds = _collisionBoundsRects[0];
        }

        /// <summary>
        /// Checks the animation's hurt rectangles against the hero; the first overlap makes one
        /// Hurt call of 2 damage and ends the check, so there is at most one call per update.
        /// </summary>
        void VerifyHurtHero()
        {
            if (!triggered)
                return;

            int count = animation.GetRectangles("hurt", _collisionHurtRects);
            for (int i = 0; i < count; i++)
                if (_collisionHurtRects[i].Intersects(Sandbox.Self.hero.collisionBounds))
                {
                    float ball_velocityFactor = 1f;
                    var hitSuccess = Sandbox.Self.hero.Hurt(2, collisionBounds, true, false, ball_velocityFactor);
                    if (hitSuccess)
                    {
                        willEarnAchievement = false;
                        Trace.WriteLine("Yeti hited hero");
                    }
                    return;
                }
        }

        /// <summary>
        /// Hits count only on the face rectangles and only while invulTime is zero or less;
        /// HurtYeti sets it to 30.
        /// </summary>
        void VerifyHurtBoss()
        {
            if (!triggered)
                return;

            if (invulTime > 0)
                return;

            int count = animation.GetRectangles("face", _faceRects);
            for (int i = 0; i < count; i++)
            {
                // The face area is widened by 10 on each side, raised by 5 and kept with its
                // bottom above y = 332. A 40 by 30 face at (100, 300) becomes 60 by 50 at (90,
                // 285) with bottom 335, so it is moved up to y = 282.
                Rectangle r = _faceRects[i];
                r.Inflate(10, 10);
                r.Y -= 5;
                if (r.Bottom >= 332)
                    r.Y = 332 - r.Height;
                // Every overlapping sword bound calls HurtYeti, and HurtYeti does not check
                // invulTime, so several overlaps in one update all count.
                foreach (var s in Sandbox.Self.hero.swordBounds)
                    if (s.Intersects(r))
                        HurtYeti();
                foreach (var fireball in Sandbox.Self.GetObjects<HeroFireball>())
                    if (fireball.collisionBounds.Intersects(r))
                    {
                        // A hero fireball counts as two hits and is detonated.
                        HurtYeti();
                        HurtYeti();
                        fireball.Detonate();
                    }
            }
        }

        /// <summary>
        /// Damage is the hero's damageDealtFactor cut to an int. While iced and under the 200 total
        /// it is multiplied by 100 and added to vulnDamageTaken: with a factor of 1, two sword hits
        /// or one fireball reach 200 and start the jump.
        /// </summary>
        private void HurtYeti()
        {
            tintTimer = 5;
            invulTime = 30;
            int damageToYeti = (int)Sandbox.Self.hero.damageDealtFactor;
            if (hasIce && vulnDamageTaken < 200)
            {
                damageToYeti *= 100;
                vulnDamageTaken += damageToYeti;
            }
            HP -= damageToYeti;
        }

        /// <summary>
        /// Runs every update so the wind follows stormRaging: preset 1 at intensity 0.75, or 0.9
        /// when isPissed, while raging, and preset 0 otherwise.
        /// </summary>
        void UpdateStorm()
        {
            if (stormRaging)
            {
                windStorm.windIntensity = isPissed ? 0.9f : 0.75f;
                windStorm.preset = 1;
            }
            else
            {
                windStorm.preset = 0;
            }
        }

        /// <summary>
        /// While iced, each platform follows its box rectangle in the current animation frame and
        /// is switched off when that box is absent.
        /// </summary>
        void VerifyPlats()
        {
            if (hasIce)
            {
                if (animation.GetRectangle("box_000") != null)
                {
                    icePlat1.Area = (Rectangle)animation.GetRectangle("box_000");
                    icePlat1.Active = true;
                }
                else icePlat1.Active = false;

                if (animation.GetRectangle("box_001") != null)
                {
                    icePlat2.Area = (Rectangle)animation.GetRectangle("box_001");
                    icePlat2.Active = true;
                }
                else icePlat2.Active = false;

                if (animation.GetRectangle("box_002") != null)
                {
                    icePlat3.Area = (Rectangle)animation.GetRectangle("box_002");
                    icePlat3.Active = true;
                }
                else icePlat3.Active = false;
            }
            else
            {
                icePlat1.Active = false;
                icePlat2.Active = false;
                icePlat3.Active = false;
            }
        }



        public override void Update(GameTime gameTime)
        {
            // Death countdown: with the post-decrement, ChangeLevel runs on the 221st update after
            // OnFinishDeath sets 220, and levelChanged stops it from running again.
            if (ChangingLevel)
            {
                if (changeLevelcooldown-- <= 0 && !levelChanged)
                {
                    levelChanged = true;
                    ChangeLevel();
                }
            }
            animation.CharLocation = Position;
            // Damage to the boss is checked before damage to the hero; then the platforms and wind
            // follow the state.
            VerifyHurtBoss();
            VerifyHurtHero();
            VerifyPlats();
            UpdateStorm();

            // The red tint rises by 0.01 per update toward 0.9.
            if(isPissed)
                colorizeFactor = colorizeFactor.StepTowards(0.9f, 0.01f);

            // While on solid ground, this update's downward velocity is taken back out of Position
            // and cleared before the base update.
            if (onSolidGround && Velocity.Y > 0)
            {
                Position.Y -= Velocity.Y;
                Velocity.Y = 0;
            }
            base.Update(gameTime);
        }

        /// <summary>
        /// Effects are rebuilt every frame: the red skin while isPissed, then the hit tint while
        /// tintTimer is positive.
        /// </summary>
        public override void Draw(SpriteBatch spriteBatch)
        {
            animation.Alpha = triggered ? 1 : 0;
            effectList.Clear();
            if(isPissed)
            {
                redSkin.Parameters["colors"].SetValue(colors);
                redSkin.Parameters["factor"].SetValue(colorizeFactor);
                redSkin.Parameters["tintColor"].SetValue(new Color(255, 58, 58).ToVector4());
                // Brightness grows with the tint, reaching 1.225 at the 0.9 cap.
                redSkin.Parameters["addedBrightness"].SetValue(1f + 0.25f * colorizeFactor);
                effectList.Add(redSkin);
            }
            if (tintTimer > 0)
            {
                // The tint strength is tintTimer / 10, so the 5 set by HurtYeti starts it at half
                // of damageTint.
                ShaderManager.tintEffect.Parameters["tintColor"].SetValue((damageTint * (tintTimer/10f)).ToVector4());
                effectList.Add(ShaderManager.tintEffect);
            }
            animation.Draw(effectList, (float)HeroGame.GameTime.ElapsedGameTime.TotalMilliseconds, spriteBatch);
        }

        public override bool Hurt(int damage, Rectangle source, int invulTime = 0)
        {
            return false;
        }

        public Texture2D LoadHealthBarTexture()
        {
            return Loader.LoadLanguageDependentTexture("Hud/HealthBar/HP_name_yeti", Loader.ContentGroup.LEVEL);
        }

        /// <summary>
        /// HP can fall below zero, so the ratio can be negative.
        /// </summary>
        public float GetHealthRatio()
        {
            return HP / 800f;
        }

        /// <summary>
        /// Reports death only below -200, not at zero.
        /// </summary>
        public bool IsDead()
        {
            return HP < -200;
        }

        /// <summary>
        /// Unlocks the world after the current one if needed, records the current world as beaten
        /// and saves, then sets the scene's stage transition fields.
        /// </summary>
        void ChangeLevel()
        {
            Sandbox.Self.nextWorld = Sandbox.Self.currentWorld;

            // worldsUnlocked is only raised here, never lowered.
            if (Sandbox.Self.nextWorld + 1 > Save.StageSave.saveInfo.worldsUnlocked)
                Save.StageSave.saveInfo.worldsUnlocked = Sandbox.Self.nextWorld + 1;

            Save.StageSave.saveInfo.globalSwitches.SetSwitch("world" + Sandbox.Self.currentWorld.ToString() + "Beaten", true);
            Save.CurrentSave = Save.StageSave;
            Save.SaveGame();

            Sandbox.Self.nextStage = -2;
            Sandbox.Self.nextWorld = -2;
            Sandbox.Self.checkPoint = 0;
            Sandbox.Self.transitionCounter = -6;
            Sandbox.Self.changingStage = true;
        }
    }

    /// <summary>
    /// Ice spike from the wall punch: it waits out its delay while fading in, bursts ice, then
    /// flies without recalculating its collision bounds for five updates.
    /// </summary>
    class Icepike : Projectile
    {
        /// <summary>
        /// Updates to wait before launching; set by SpawnIceSpikes.
        /// </summary>
        public int delay;
        bool playedFx;
        public int collideDelay = 5;
        public Icepike(Vector2 velocity)
            : base(velocity, 2, Loader.LoadTexture("Enemies/bossYeti/icepike", Loader.ContentGroup.LEVEL), new Point(48, 6))
        {
            ignoredTypes.Add(typeof(Enemy));
            ScaleX = 2f;
            spriteLayer = 1;
            // Invisible until the last 20 updates of its delay.
            alpha = 0;

            // Registered for each spike; Detonate plays it.
            SoundManager.CreateSound("Gelo quebrando", "Content/Sound/Level 6/Gelo quebrando.ogg", FMOD.MODE.LOOP_OFF | FMOD.MODE._2D);
        }


        public override void Update(GameTime gameTime)
        {
            if (delay > 0)
            {
                // Fades in by 0.1 per update during the last 20 updates of the delay.
                if (delay <= 20)
                    alpha += 0.1f;
                delay--;

                // The burst marks the moment of launch.
                if (delay == 0)
                    SpawnIceParticles();
            }
            else
            {
                // After launch the spike moves through base.Update; when collideDelay reaches zero
                // it is moved to layer 3 and CalculateCollisionBounds starts updating its bounds.
                if (collideDelay > 0)
                {
                    collideDelay--;
                    if (collideDelay == 0)
                        Sandbox.Self.MoveObjectToLayer(this, 3);
                }

                base.Update(gameTime);
            }
        }

        /// <summary>
        /// A shield block is handled the same as a body hit.
        /// </summary>
        public override void OnCollideShield(Hero hero)
        {
            OnCollideHero(hero);
        }

        void SpawnIceParticles()
        {
            // Region of the spike's size centered on Position plus offset; 16 shards are spread
            // inside it.
            Rectangle region = new Rectangle((int)(offset.X + Position.X - size.X / 2), (int)(offset.Y + Position.Y - size.Y / 2), size.X, size.Y);
            for (int i = 0; i < 16; i++)
            {

                Particle iceParticle = new Particle(Loader.LoadTexture("Particles/iceshard" + RNG.NextInt(1, 4).ToString(), Loader.ContentGroup.LEVEL), RNG.NextVector2(region));
                iceParticle.velocity = RNG.NextVector2(-3, 3, -4, 1);
                iceParticle.acceleration.Y = 0.2f;
                iceParticle.alphaDecay = 0.05f;
                iceParticle.rotation = RNG.NextFloat(-0.2f, 0.2f);
                Sandbox.Self.particleLayers[3].AddSimpleParticle(iceParticle);
            }
        }

        public override void CalculateCollisionBounds()
        {
            if (collideDelay <= 0)
                base.CalculateCollisionBounds();
        }

        public override void Detonate()
        {
            // The breaking sound plays once per spike even if Detonate is called again; particles
            // spawn on every call.
            if (!playedFx)
            {
                SoundManager.PlaySceneSoundFX("Gelo quebrando", false).setVolume(0.65f);
                playedFx = true;
            }

            SpawnIceParticles();
            base.Detonate();
        }

        public override void OnCollideHero(Hero hero)
        {
            // Inactive spikes and those set to ignore the hero do nothing.
            if (!active || ignoredTypes.Contains(typeof(Hero)))
                return;

            var hitSuccess = hero.Hurt(2, collisionBounds, true);
            if (hitSuccess)
            {
                YetiBoss.willEarnAchievement = false;
                Trace.WriteLine("IceSpike hited hero");
            }
            // Detonates whether or not the hit landed.
            Detonate();
        }
    }

    /// <summary>
    /// Ice creature spawned by the storm when isPissed: it fades in, falls until it lands, then
    /// stays put and hurts the hero on contact.
    /// </summary>
    class Icehog : DynamicObject
    {
        public Icehog()
            : base(Loader.LoadTexture("Enemies/bossYeti/icehog", Loader.ContentGroup.LEVEL))
        {
            collidesWithSolid = true;
            ApplyGravity = true;

            spriteLayer = 1;
            alpha = 0;
        }

        public override void Update(GameTime gameTime)
        {
            // Fades in by 0.01 per update, about 100 updates to full alpha; OnCollide ignores
            // contacts until then.
            if (alpha < 1)
                alpha += 0.01f;

            // On landing, vertical speed is cleared and gravity turned off, so it stays where it
            // landed.
            if(OnGround && Velocity.Y > 0)
            {
                Velocity.Y = 0;
                ApplyGravity = false;
            }

            base.Update(gameTime);
        }

        public override void OnCollide(Object2D otherObject)
        {
            if (alpha < 1)
                return;

            if (otherObject is Hero)
            {
                var hitSuccess = (otherObject as Hero).Hurt(2, collisionBounds, true);
                if (hitSuccess)
                {
                    YetiBoss.willEarnAchievement = false;
                    Trace.WriteLine("Icehog hited hero");
                }
            }
            base.OnCollide(otherObject);
        }

        /// <summary>
        /// Marks the hog for removal and bursts 30 ice shards inside its bounds; YetiBoss calls it
        /// on a jump and at death.
        /// </summary>
        public void Destroy()
        {
            kill = true;
            for (int i = 0; i < 30; i++)
            {
                Vector2 particlePosition = RNG.NextVector2(collisionBounds);

                Particle iceParticle = new Particle(Loader.LoadTexture("Particles/iceshard" + RNG.NextInt(1, 4).ToString(), Loader.ContentGroup.LEVEL), particlePosition);
                iceParticle.velocity = RNG.NextVector2(-3.25f, 3.25f, -6, 1);
                iceParticle.acceleration.Y = 0.2f;
                iceParticle.alphaDecay = 0.02f;
                iceParticle.rotation = RNG.NextFloat(-0.2f, 0.2f);
                Sandbox.Self.particleLayers[3].AddSimpleParticle(iceParticle);
            }
        }
    }
}
