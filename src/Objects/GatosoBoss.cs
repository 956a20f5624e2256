/*
 * Drives a boss enemy that crawls around a rectangular arena along its floor, walls and ceiling,
 * built on the base Enemy state machine where every state name doubles as a Spriter animation
 * name. Update advances the animation, whose start and finish callbacks chain one state into the
 * next, then runs the base update and finally snaps the cat back onto the surface recorded in
 * gatoPosition. While moonwalking, a countdown triggers a weighted random pick among jumps,
 * staying, a garrada attack, turning round, a sonic loop and, at half health, an angry jump; the
 * picked action's weight is reset while the others grow by one. Tile collisions feed BounceAction
 * during air spins, Hurt can turn a hit into a counter, and HP at zero hands control to a death
 * cutscene.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.IO;
using Microsoft.Xna.Framework.Input;
using MelneTia.Engine.Core;
using MelneTia.Core;
using SpriterDotNet;
using SpriterDotNet.MonoGame;
using SpriterDotNet.Providers;
using SpriterDotNet.MonoGame.Sprites;
using MelneTia.Scenes;
using MelneTia.Objects.Enemies;
using static System.Net.Mime.MediaTypeNames;
using MelneTia.Engine.Core.Particles;
using MelneTia.Objects.Bosses;
using MelneTia.HUD;
using MelneTia.Engine.Tilemap;
using MelneTia.Objects;

namespace MelneTia.Objects
{
    /// <summary>
    /// Implements IHealthBar so BossHealthBar can read its texture and health ratio; the Enemy base
    /// gets null, null and the class builds its own Spriter animator instead.
    /// </summary>
    class GatosoBoss : Enemy, IHealthBar
    {
        /// <summary>
        /// Per-frame speeds: MOONWALK_VELOCITY is the crawl speed along a surface (the ceiling adds
        /// 0.3), and the two air-spin values are the lengths of the normal and angry spin velocity
        /// vectors.
        /// </summary>
        const uint MOONWALK_VELOCITY = 2;
        const float AIR_SPIN_VELOCITY = 15f;
        const float ANGRY_AIR_SPIN_VELOCITY = 17f;
        /// <summary>
        /// Base speed of the sonic loop; aditionalSonicVelocity adds up to 5 more, so the loop tops
        /// out at 22.
        /// </summary>
        const float SONIC_VELOCITY = 17f;

        /// <summary>
        /// World-space arena bounds. Movement hands the cat to the next surface within 3 px of
        /// these lines, validateGatoPositionAndRotation snaps onto them, and SIZE_OF_ROOM (642) and
        /// VERTIAL_SIZE_OF_ROOM (263) are derived from them.
        /// </summary>
        private uint RIGHT_WALL_X = 9233;
        private uint LEFT_WALL_X = 8591;
        private uint GROUND_Y = 352; //origin at 436
        private uint CEALING_Y = 89;

        //weights
        private int catJump1Weight = 3;
        /// <summary>
        /// These weights are handed to RNG.WeightedRandom by DecisionMaking; each decision raises
        /// every weight by one and then resets the chosen one, so an action left unpicked for a
        /// while grows steadily more competitive. SetInitialWeights holds the same starting values.
        /// </summary>
        private int catJump2Weight = 0;
        private int justStayWeight = -5;
        private int moonwalkMoreWeight = 1;
        private int garradaWeight = 2;
        private int changeDirectionWeight = -3;
        private int sonicWeight = 2;
        private int angryJumpWeight = 0;

        //common
        private Vector2 storedHeroPosition;
        /// <summary>
        /// Unit direction of the current air spin; OnStartAirSpin and OnStartAirSpinAngry set it
        /// and scale it into Velocity. storedHeroPosition above is the hero position captured by
        /// CatJump and OnStartCounter.
        /// </summary>
        private Vector2 airSpinDirection;

        /// <summary>
        /// Sense of travel round the arena. How each value turns into a velocity depends on
        /// gatoPosition and is mapped differently by the moonwalk and the sonic movement.
        /// </summary>
        public GatoDirection gatoDirection = GatoDirection.ANTICLOCKWISE;
        /// <summary>
        /// Surface the cat is attached to, or MID_AIR during spins and after BangAgainstWall; it
        /// drives movement, rotation, gravity, eye visibility and which garrada animation plays.
        /// </summary>
        public GatoPosition gatoPosition = GatoPosition.ON_GROUND;
        /// <summary>
        /// Plays every state's animation; its callbacks advance the state machine, and its named
        /// points, rectangles and variables supply projectile spawns, hit areas and counter phases.
        /// </summary>
        SpriterDotNet.MonoGame.ShadedMonoGameAnimator animation;

        /// <summary>
        /// Gates the health bar fade-in and the camera control; nothing in the class sets it.
        /// </summary>
        public bool fightStarted = false;
        /// <summary>
        /// Frames left before DecisionMaking picks the next action; it counts down only while
        /// moonwalking and each surface change adds 10.
        /// </summary>
        int timeToDecision;
        /// <summary>
        /// Extra frames added once to the next moonwalk's timer, then cleared by OnStartMoonwalk.
        /// </summary>
        int timeToDecisionModifier = 0;

        /// <summary>
        /// Bounces left before an air spin ends; BounceAction tests it with a post-decrement, so a
        /// value of N allows N rebounds before the collision that ends the spin.
        /// </summary>
        int airSpinBounceAmount;
        /// <summary>
        /// True once the spin has become a falling arc, in which the update methods apply gravity
        /// and horizontal drag and floor contact ends the spin.
        /// </summary>
        bool airSpinFalling;


        /// <summary>
        /// Cached shader parameter, written in Draw while the hit tint is active.
        /// </summary>
        readonly EffectParameter _tintEffectColor;

        /// <summary>
        /// Reused between Draw calls; cleared and refilled every frame.
        /// </summary>
        readonly List<Effect> effectList = new List<Effect>();

        /// <summary>
        /// Frames left in idle; idleCooldownModifier is added once at the next idle start and then
        /// cleared, and may be negative.
        /// </summary>
        int idleCooldown = 0;
        int idleCooldownModifier = 0;
        /// <summary>
        /// Frames before another counter may trigger; Update lowers it by one while it is not
        /// negative, so it rests at -1.
        /// </summary>
        int counterCooldown = 0;

        /// <summary>
        /// Target X for the counter's adjustingPos phase, 90 px to the cat's side of the hero.
        /// </summary>
        int counterAdjustPos = 0;
        /// <summary>
        /// Horizontal speed applied during the counter's dodging phase: -4, 0 or 4.
        /// </summary>
        int counterDodgeVelocity = 0;
        /// <summary>
        /// Set by VerifyHurtHero whenever the hurt box touches the hero and cleared at each counter
        /// start; decides whether the counter ends in a dodge and moonwalk or in a breath rest.
        /// </summary>
        bool willDodgeAfterCounter = false;

        /// <summary>
        /// Chosen at counter start, half the time and only when IsPissed, to make the cat dash past
        /// the hero to its far side.
        /// </summary>
        bool willInvertPosCounter = false;
        /// <summary>
        /// Target X for the counter's invertingPos phase.
        /// </summary>
        int invertedPosCounter = 0;

        /// <summary>
        /// Makes calculatingInvert run once per counter even though the animation variable can hold
        /// that value over several frames.
        /// </summary>
        bool alreadyCalculedInvertCounter = false;

        /// <summary>
        /// Frames the sonic loop keeps going before a floor-to-wall corner ends it; it keeps
        /// counting below zero until the cat reaches such a corner.
        /// </summary>
        int sonicDuration = 0;
        /// <summary>
        /// True while looping; BangAgainstWall clears it and UpdateSonic then runs the falling
        /// branch.
        /// </summary>
        bool spinningLikeSonic = false;

        /// <summary>
        /// Frames after a sonic ends during which VerifyCounter refuses to counter.
        /// </summary>
        int cantCounterTime = 0;

        bool bouncedThatFrame = false; //evita de ficar stackando quantias muito grandes de velocidade em paredes

        /// <summary>
        /// Makes UpdateGarrada fire exactly one volley per attack; StartGarrada clears it.
        /// </summary>
        bool createdProjectiles = false;

        /// <summary>
        /// Frames to wait after HP reaches zero before the death cutscene; with 0 it triggers on
        /// the first such frame.
        /// </summary>
        int deathDelay = 0;
        /// <summary>
        /// Keeps VerifyDeath from triggering the cutscene a second time.
        /// </summary>
        bool triggeredDeathCutscene = false;

        float aditionalSonicVelocity = 0; //aumenta um pouquinho da velocidade do sonic a cada terminada de ciclo

        /// <summary>
        /// Throttles smoke to every second call; see CreateSonicSmokeParticle.
        /// </summary>
        int sonicParticleCooldown = 0;

        /// <summary>
        /// Frames spent in breath_idle before breath_recover.
        /// </summary>
        int breathDuration = 0;

        /// <summary>
        /// Frames of the dodge slide before moonwalk resumes.
        /// </summary>
        int dodgeDuration = 0;

        //sons
        public FMOD.Channel bossMusic;
        /// <summary>
        /// Channels kept so the longer sounds can be stopped when their state ends.
        /// </summary>
        public FMOD.Channel prepSonicChannel;
        public FMOD.Channel puloChannel;
        public FMOD.Channel tazChannel;
        public FMOD.Channel sonicSoundChannel;

        /// <summary>
        /// Loads the Spriter project, registers its art and sounds, wires every state and animation
        /// callback, sets collision flags and HP, registers the boss sounds and music, and adds a
        /// hidden health bar to the HUD.
        /// </summary>
        public GatosoBoss() : base(null, null)
        {
            // Parses the Spriter project text; RegisterTextures fills the provider factory the
            // animator below is created from.
            StreamReader stream = new StreamReader("Content/Enemies/DLC_MORTOS/bossGatoJackson/Felinus.scml");
            Spriter spriter = SpriterReader.Default.Read(stream.ReadToEnd());
            DefaultProviderFactory<ISprite, string> providerFactory = new DefaultProviderFactory<ISprite, string>(new Config());
            RegisterTextures(spriter, "Enemies/DLC_MORTOS/bossGatoJackson", providerFactory);
            animation = new ShadedMonoGameAnimator(spriter.Entities[0], providerFactory);
            animation.Position = Position;
            // Looked up once from the shared tint shader so Draw only has to set its value.
            _tintEffectColor = ShaderManager.tintEffect.Parameters["tintColor"];

            //adicionando estados
            AddState("idle", UpdateIdle);
            // Every state name must match an animation in the Spriter entity because ChangeState
            // plays the animation of the same name; the three garrada states share one update
            // method.
            AddState("idle_falando", UpdateIdleFalando);
            AddState("moonwalk", UpdateMoonwalk);
            AddState("intro", UpdateIntro);
            AddState("pulo", UpdateBeginJump);
            AddState("girando_ar", UpdateAirSpin);
            AddState("breath_idle", UpdateBreathIdle);
            AddState("breath_recover", UpdateBreathRecover);
            AddState("pulo_raiva", UpdateBeginJumpAngry);
            AddState("girando_ar_raiva", UpdateAirSpinAngry);
            AddState("caindo", UpdateLanding);
            AddState("garrada_chao", UpdateGarrada);
            AddState("garrada_parede", UpdateGarrada);
            AddState("garrada_teto", UpdateGarrada);
            AddState("contra_ataque", UpdateCounter);
            AddState("change_direction", UpdateChangeDirection);
            AddState("prepara_sonic", UpdateSonicPreparation);
            AddState("sonic_acelera", UpdateSonicAceleration);
            AddState("sonic", UpdateSonic);
            AddState("idle_cutscene", UpdateIdleCutscene);
            AddState("derrotado", UpdateDeath);
            AddState("gato_idle", UpdateGatoIdle);
            AddState("dodge", UpdateDodge);

            // These poses only pin the cat in place; the finish callbacks below chain
            // arrepiado_prep into arrepiado and arrepiado_brilho_aparecendo into arrepiado_brilho.
            AddState("arrepiado_prep", UpdateIdleCutscene);
            AddState("arrepiado", UpdateIdleCutscene);
            AddState("arrepiado_brilho_aparecendo", UpdateIdleCutscene);
            AddState("arrepiado_brilho", UpdateIdleCutscene);

            // Turns gravity off each frame it runs and, unlike UpdateIdleCutscene, leaves Velocity
            // untouched.
            AddState("gato_correndo", ()=> //mesmo estado do derrotado, mas sem velocidade
            {
                ApplyGravity = false;
            });

            //callbacks
            animation.AddStartCallback("moonwalk", OnStartMoonwalk);
            // Start callbacks set up per-state values when the named animation begins; finish
            // callbacks choose the next state when it ends, so most transitions happen here rather
            // than in the update methods.
            animation.AddStartCallback("idle", OnStartIdle);
            animation.AddStartCallback("girando_ar", OnStartAirSpin);
            animation.AddStartCallback("girando_ar_raiva", OnStartAirSpinAngry);
            animation.AddStartCallback("caindo", OnStartLanding);
            animation.AddStartCallback("garrada_chao", OnStartGarradaGround);
            animation.AddStartCallback("garrada_parede", OnStartGarradaWall);
            animation.AddStartCallback("garrada_teto", OnStartGarradaCealing);
            animation.AddStartCallback("contra_ataque", OnStartCounter);
            animation.AddStartCallback("sonic_acelera", OnStartSonicAceleration);
            animation.AddStartCallback("sonic", OnStartSonic);
            animation.AddStartCallback("breath_idle", OnStartBreathIdle);
            animation.AddStartCallback("dodge", OnStartDodge);

            animation.AddFinishCallback("idle", OnFinishIdle);
            animation.AddFinishCallback("idle_falando", OnFinishIdleFalando);
            animation.AddFinishCallback("moonwalk", OnFinishMoonwalk);
            animation.AddFinishCallback("intro", OnFinishIntro);
            animation.AddFinishCallback("pulo", OnFinishBeginJump);
            animation.AddFinishCallback("girando_ar", OnFinishAirSpin);
            animation.AddFinishCallback("pulo_raiva", OnFinishBeginJumpAngry);
            animation.AddFinishCallback("caindo", OnFinishLanding);
            animation.AddFinishCallback("garrada_chao", OnFinishGarrada);
            animation.AddFinishCallback("garrada_parede", OnFinishGarrada);
            animation.AddFinishCallback("garrada_teto", OnFinishGarrada);
            animation.AddFinishCallback("contra_ataque", OnFinishCounter);
            animation.AddFinishCallback("change_direction", OnFinishChangeDirection);
            animation.AddFinishCallback("prepara_sonic", OnSonicFinishPreparation);
            animation.AddFinishCallback("derrotado", OnFinishDeath);
            animation.AddFinishCallback("gato_idle", OnFinishGatoIdle);
            animation.AddFinishCallback("breath_recover", OnFinishBreathRecover);

            animation.AddFinishCallback("arrepiado_prep", OnFinishArrepiadoPrep);
            animation.AddFinishCallback("arrepiado_brilho_aparecendo", OnFinishArrepiadoBrilhoAparecendo);

            // Collides with solid tiles so OnCollide reaches BounceAction, passes through
            // semi-solid platforms and does not block other objects.
            collidesWithSolid = true; 

            ignoresSemiSolid = true;
            isSolid = false;

            // gato_idle's update and finish callback do nothing, so the boss stays put until
            // ChangeState is called on it.
            ChangeState("gato_idle");

            gatoDirection = GatoDirection.ANTICLOCKWISE;
            gatoPosition = GatoPosition.ON_GROUND;

            deathDelay = 0;

            

            // HP starts at 97 against a MAXHP of 100, so GetHealthRatio reports 0.97 and IsPissed
            // turns true at HP 50.
            SetInitialWeights();
            HP = 97;
            MAXHP = 100;

            // Registers the one-shot effects that are later played by name.
            SoundManager.CreateSound("Breath", "Content/Enemies/DLC_MORTOS/bossGatoJackson/Sfx/Breath.wav", FMOD.MODE.LOOP_OFF | FMOD.MODE._2D);
            SoundManager.CreateSound("Razor blade", "Content/Enemies/DLC_MORTOS/bossGatoJackson/Sfx/Razor blade.wav", FMOD.MODE.LOOP_OFF | FMOD.MODE._2D);
            SoundManager.CreateSound("sonic_sound", "Content/Enemies/DLC_MORTOS/bossGatoJackson/Sfx/Razor blade.wav", FMOD.MODE.LOOP_OFF | FMOD.MODE._2D);
            SoundManager.CreateSound("Taz", "Content/Enemies/DLC_MORTOS/bossGatoJackson/Sfx/Taz.wav", FMOD.MODE.LOOP_OFF | FMOD.MODE._2D);
            SoundManager.CreateSound("Gatoso Parede", "Content/Enemies/DLC_MORTOS/bossGatoJackson/Sfx/Gatoso Parede.wav", FMOD.MODE.LOOP_OFF | FMOD.MODE._2D);
            SoundManager.CreateSound("Miau", "Content/Enemies/DLC_MORTOS/bossGatoJackson/Sfx/Miau.wav", FMOD.MODE.LOOP_OFF | FMOD.MODE._2D);
            SoundManager.CreateSound("Gatoso circulo", "Content/Enemies/DLC_MORTOS/bossGatoJackson/Sfx/Gatoso circulo.ogg", FMOD.MODE.LOOP_OFF | FMOD.MODE._2D);
            
            // The bar is added to the HUD now but starts with alpha 0; VerifyHPBarAlpha fades it
            // in once fightStarted is set.
            bossHealthBar = new BossHealthBar(this);
            Sandbox.Self.hud.hudParts.Add(bossHealthBar);

            // Registers the looping boss theme; setLoopPoints makes FMOD loop between 4248 ms and
            // 123186 ms, so the part before 4248 ms plays once. InitMusic starts it.
            SoundManager.CreateSound("bossTheme", "Content/Music/9/Act3/bossMix.ogg", FMOD.MODE.LOOP_NORMAL | FMOD.MODE._2D);
            SoundManager.soundList["bossTheme"].setLoopPoints(4248, FMOD.TIMEUNIT.MS, 123186, FMOD.TIMEUNIT.MS);

            bossHealthBar.alphaControl = 0;
        }

        /// <summary>
        /// Restores the starting weights that DecisionMaking draws from.
        /// </summary>
        private void SetInitialWeights()
        {
            catJump1Weight = 3;
            catJump2Weight = 0;
            justStayWeight = -5;
            moonwalkMoreWeight = 1;
            garradaWeight = 2;
            changeDirectionWeight = -3;
            sonicWeight = 2;
            angryJumpWeight = 0;
        }

        /// <summary>
        /// Ages every weight by one, then resets the chosen action. Example from the starting
        /// values, picking SONIC: catJump1 3→4, catJump2 0→1, justStay -5→-4, moonwalkMore 1→2,
        /// garrada 2→3, changeDirection -3→-2, angryJump 0→1, and sonic 2→3→0. Weights of actions
        /// left out of the draw, such as ANGRY_JUMP above half health, still grow.
        /// </summary>
        private void BalanceWeights(PostMoonwalkActions result)
        {
            catJump1Weight++;
            catJump2Weight++;
            justStayWeight++;
            moonwalkMoreWeight++;
            garradaWeight++;
            changeDirectionWeight++;
            sonicWeight++;
            angryJumpWeight++;

            switch (result)
            {
                case PostMoonwalkActions.CAT_JUMP_1:
                    catJump1Weight = 0;
                    break;

                case PostMoonwalkActions.CAT_JUMP_2:
                    catJump2Weight = -3;
                    break;

                case PostMoonwalkActions.JUST_STAY:
                    justStayWeight = -3;
                    break;

                // MOONWALK_MORE and GARRADA are reset to their starting values 1 and 2, while the
                // jumps, stay, turn, sonic and angry jump drop to 0 or -3.
                case PostMoonwalkActions.MOONWALK_MORE:
                    moonwalkMoreWeight = 1;
                    break;

                case PostMoonwalkActions.GARRADA:
                    garradaWeight = 2;
                    break;

                case PostMoonwalkActions.CHANGE_DIRECTION:
                    changeDirectionWeight = -3;
                    break;

                case PostMoonwalkActions.SONIC:
                    sonicWeight = 0;
                    break;

                case PostMoonwalkActions.ANGRY_JUMP:
                    angryJumpWeight = 0;
                    break;
            }
        }

        /// <summary>
        /// Plays the Miau effect registered in the constructor.
        /// </summary>
        public void PlayMiau()
        {
            SoundManager.PlaySceneSoundFX("Miau");
        }

        /// <summary>
        /// Walks every file of every Spriter folder: sound files become FMOD sounds registered
        /// under the file's name and mapped in the factory, and every other file is loaded as a
        /// level texture and mapped as a sprite. A texture the Loader returns as null is left
        /// unmapped.
        /// </summary>
        private void RegisterTextures(Spriter spriter, String spriterName, DefaultProviderFactory<ISprite, string> providerFactory)
        {
            foreach (var folder in spriter.Folders)
            {
                foreach (var file in folder.Files)
                {
                    if (file.Type == SpriterFileType.Sound)
                    {
                        // Sounds are read from disk under Content/ with a .wav extension, while
                        // textures go through the Loader with the extensionless content path.
                        var path = "Content/" + FormatPath(folder, file, spriterName) + ".wav";
                        var soundObject = SoundManager.CreateSound(file.Name, path, FMOD.MODE.LOOP_OFF | FMOD.MODE._2D);
                        providerFactory.SetSound(spriter, folder, file, file.Name);
                        continue;
                    }

                    var imagePath = FormatPath(folder, file, spriterName);
                    Texture2D texture = null;
                    texture = Loader.Load<Texture2D>(imagePath, Loader.ContentGroup.LEVEL);
                    if (texture != null)
                    {
                        var sprite = new TextureSprite(texture);
                        providerFactory.SetSprite(spriter, folder, file, sprite);
                    }
                }
            }
        }


        /// <summary>
        /// Builds the extensionless content path. With spriterName A, folder body and file head.png
        /// it yields A/body/head; with an empty folder name it yields A/head.
        /// </summary>
        private string FormatPath(SpriterFolder folder, SpriterFile file, String spriterName)
        {
            var fileName = Path.GetFileNameWithoutExtension(file.Name);
            return string.IsNullOrEmpty(folder.Name)
                    ? string.Format("{0}/{1}", spriterName, fileName)
                    : string.Format("{0}/{1}/{2}", spriterName, folder.Name, fileName);
        }

        /// <summary>
        /// Starts the boss theme on the scene music group and keeps its channel in bossMusic.
        /// </summary>
        public void InitMusic()
        {
            bossMusic = SoundManager.PlaySound("bossTheme", false, ChannelGroupManager.SceneMusic);
        }

        /// <summary>
        /// Swaps the update method and, unless changeAnimation is false, plays the animation of the
        /// same name, which is what the start callbacks registered for that name hang on.
        /// stateChanged lets BounceAction see that a transition already happened.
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

        /// <summary>
        /// Reports the base kill flag, not HP; HP reaching zero only starts the death cutscene.
        /// </summary>
        public bool IsDead()
        {
            return kill;
        }

        /// <summary>
        /// Idle lasts 40–70 frames plus any queued modifier. Example: after a
        /// straight-off-the-surface spin the modifier is -30, so a roll of 40 leaves 10 and
        /// UpdateIdle moves on at its 11th update.
        /// </summary>
        private void OnStartIdle()
        {
            idleCooldown = RNG.NextInt(40, 70) + idleCooldownModifier;
            idleCooldownModifier = 0;
            Velocity = Vector2.Zero;
        }
        /// <summary>
        /// Post-decrement test, so a cooldown of N gives N+1 idle updates, and a negative cooldown
        /// exits on the first one.
        /// </summary>
        private void UpdateIdle()
        {
            if (idleCooldown-- <= 0)
            {
                ChangeState("moonwalk");
            }
        }

        /// <summary>
        /// Queues 60–140 extra idle frames, so together with OnStartIdle's roll the stay lasts
        /// roughly 100–210 frames.
        /// </summary>
        private void JustStay()
        {
            idleCooldownModifier = RNG.NextInt(60, 140);
            ChangeState("idle");
        }

        private void OnFinishIdle()
        {

        }

        private void OnFinishArrepiadoBrilhoAparecendo()
        {
            ChangeState("arrepiado_brilho");
        }
        private void OnFinishArrepiadoPrep()
        {
            ChangeState("arrepiado");
        }
        private void UpdateIdleFalando()
        {

        }
        private void OnFinishIdleFalando()
        {

        }

        /// <summary>
        /// Each moonwalk waits 120–180 frames plus any modifier queued by an air spin; moonwalks
        /// entered after a counter, dodge or turn also get a fresh timer here.
        /// </summary>
        private void OnStartMoonwalk()
        {
            timeToDecision = RNG.NextInt(120, 180) + timeToDecisionModifier;
            timeToDecisionModifier = 0;
        }

        /// <summary>
        /// Movement runs first so the decision and eye check see this frame's surface; if
        /// DecisionMaking changes state, the eye check still runs once afterwards.
        /// </summary>
        private void UpdateMoonwalk()
        {
            CalculateMoonwalkMovement();
            VerifyMoonwalkFacingDirection();

            DecisionMaking();
            VerifyEyePosition();
        }

        /// <summary>
        /// On floor and ceiling the eye shows only when the hero lies ahead in the direction of
        /// travel; on the walls it shows only while moving down (left wall ANTICLOCKWISE, right
        /// wall CLOCKWISE). In MID_AIR the previous alpha is kept. Example: on the floor
        /// ANTICLOCKWISE moves right, so the eye shows while the hero's X is greater.
        /// </summary>
        private void VerifyEyePosition()
        {
            if (gatoPosition == GatoPosition.ON_GROUND)
            {
                //se tiver na esquerda e andar no sentido anti-horario, seu olho deve aparecer
                if (gatoDirection == GatoDirection.ANTICLOCKWISE)
                {
                    if (Sandbox.Self.hero.Position.X > Position.X)
                    {
                        animation.eyeAlpha = 1;
                    }
                    else
                    {
                        animation.eyeAlpha = 0;
                    }
                }
                else //se tiver na esquerda e andar no sentido horario, seu olho deve sumir
                {
                    if (Sandbox.Self.hero.Position.X > Position.X)
                    {
                        animation.eyeAlpha = 0;
                    }
                    else
                    {
                        animation.eyeAlpha = 1;
                    }
                }
            }
            else if (gatoPosition == GatoPosition.ON_CEALING)
            {
                //se tiver na direita e andar no sentido anti-horario, seu olho deve aparecer
                if (gatoDirection == GatoDirection.ANTICLOCKWISE)
                {
                    if (Sandbox.Self.hero.Position.X > Position.X)
                    {
                        animation.eyeAlpha = 0;
                    }
                    else
                    {
                        animation.eyeAlpha = 1;
                    }
                }
                else //se tiver na direita e andar no sentido horario, seu olho deve sumir
                {
                    if (Sandbox.Self.hero.Position.X > Position.X)
                    {
                        animation.eyeAlpha = 1;
                    }
                    else
                    {
                        animation.eyeAlpha = 0;
                    }
                }

            }
            else if (gatoPosition == GatoPosition.LEFT_WALL)
            {
                //se tiver na esquerda e andar no sentido anti-horario, seu olho deve aparecer
                if (gatoDirection == GatoDirection.ANTICLOCKWISE)
                {
                    animation.eyeAlpha = 1;
                }
                else //se tiver na esquerda e andar no sentido horario, seu olho deve sumir
                {
                    animation.eyeAlpha = 0;
                }
            }
            else if (gatoPosition == GatoPosition.RIGHT_WALL)
            {
                //se tiver na direita e andar no sentido anti-horario, seu olho deve aparecer
                if (gatoDirection == GatoDirection.ANTICLOCKWISE)
                {
                    animation.eyeAlpha = 0;
                }
                else //se tiver na direita e andar no sentido horario, seu olho deve sumir
                {
                    animation.eyeAlpha = 1;
                }
            }
        }

        /// <summary>
        /// Switches to another animation without restarting it by copying Progress across; a name
        /// equal to the current state is ignored.
        /// </summary>
        private void ChangeMoonwalkState(string name)
        {
            if(currentState.name != name)
            {
                var oldAnimationProgress = animation.Progress;
                ChangeState(name);
                animation.Progress = oldAnimationProgress;
            }
        }

        /// <summary>
        /// Runs every moonwalk frame; when the timer passes zero it builds parallel lists of
        /// actions and weights, leaving out options that do not fit the current spot, draws one
        /// with RNG.WeightedRandom, ages the weights and dispatches. Once HP is gone no decision is
        /// made.
        /// </summary>
        private void DecisionMaking()
        {
            if (HP <= 0)
            {
                return;
            }

            if (timeToDecision-- <= 0) //decisão avaliada com valores aleatorios, e pesos que variam com o tempo
            {
                List<int> weights = new List<int>();
                List<PostMoonwalkActions> titles = new List<PostMoonwalkActions>();

                if (CanJump())
                {
                    // Both jump entries call CatJump, so the jump takes part in the draw with two
                    // separate weights.
                    titles.Add(PostMoonwalkActions.CAT_JUMP_1);
                    weights.Add(catJump1Weight);

                    titles.Add(PostMoonwalkActions.CAT_JUMP_2);
                    weights.Add(catJump2Weight);
                }

                titles.Add(PostMoonwalkActions.MOONWALK_MORE);
                weights.Add(moonwalkMoreWeight);

                // JUST_STAY is left out on the ceiling, so a decision never starts idle up there.
                if (gatoPosition != GatoPosition.ON_CEALING)
                {
                    titles.Add(PostMoonwalkActions.JUST_STAY);
                    weights.Add(justStayWeight);
                }

                titles.Add(PostMoonwalkActions.GARRADA);
                weights.Add(garradaWeight);

                // Turning round is offered only near the wall on one side; see CanChangeDirection.
                if (CanChangeDirection())
                {
                    titles.Add(PostMoonwalkActions.CHANGE_DIRECTION);
                    weights.Add(changeDirectionWeight);
                }

                titles.Add(PostMoonwalkActions.SONIC);
                weights.Add(sonicWeight);

                // ANGRY_JUMP joins the draw only at half health or below.
                if (IsPissed)
                {
                    titles.Add(PostMoonwalkActions.ANGRY_JUMP);
                    weights.Add(angryJumpWeight);
                }

                var result = RNG.WeightedRandom<PostMoonwalkActions>(titles, weights);

                // Weights are aged before the action runs; the action then changes state and its
                // start callback sets the following timers.
                BalanceWeights(result);
                switch (result)
                {
                    case PostMoonwalkActions.CAT_JUMP_1:
                        CatJump();

                        break;
                    case PostMoonwalkActions.CAT_JUMP_2:
                        CatJump();

                        break;
                    case PostMoonwalkActions.JUST_STAY:
                        JustStay();

                        break;
                    case PostMoonwalkActions.MOONWALK_MORE:
                        MoonwalkMore();

                        break;
                    case PostMoonwalkActions.GARRADA:
                        StartGarrada();

                        break;

                    case PostMoonwalkActions.CHANGE_DIRECTION:
                        ChangeDirection();

                        break;

                    case PostMoonwalkActions.SONIC:
                        DoTheSonic();

                        break;

                    case PostMoonwalkActions.ANGRY_JUMP:
                        PuloComRaiva();


                        break;
                }
            }
        }

        /// <summary>
        /// Extends the current moonwalk by 80–180 frames without changing state, so no modifier is
        /// applied.
        /// </summary>
        private void MoonwalkMore()
        {
            timeToDecision = RNG.NextInt(80, 180);
        }

        /// <summary>
        /// Sets a constant velocity along the current surface and hands the cat to the next surface
        /// when its box comes within 3 px of a corner, moving the other coordinate onto the new
        /// surface and adding 10 frames to the decision timer. CLOCKWISE walks floor→left
        /// wall→ceiling→right wall→floor; ANTICLOCKWISE runs the reverse.
        /// </summary>
        private void CalculateMoonwalkMovement()
        {
            if (gatoPosition == GatoPosition.ON_GROUND)//regra no chão
            {
                // Pins Y to the floor line every frame while walking on it.
                Position.Y = GROUND_Y;
                switch (gatoDirection) //regras chao
                {
                    case GatoDirection.CLOCKWISE: //sentido horario mexe pra esquerda
                        Velocity.X = -MOONWALK_VELOCITY;
                        Velocity.Y = 0;

                        //verifica se chegou na parede da esquerda
                        if (collisionBounds.Left <= (LEFT_WALL_X + 3))
                        {
                            // Example with a 60 px wide box: Y becomes 352 - 30 = 322, just above
                            // the floor corner.
                            Position.Y = (GROUND_Y - (collisionBounds.Width / 2));//3 px de buffer
                            gatoPosition = GatoPosition.LEFT_WALL;

                            timeToDecision += 10;
                        }


                        break;

                    case GatoDirection.ANTICLOCKWISE: ///sentido anti-horario mexe pra direita
                        Velocity.X = MOONWALK_VELOCITY;
                        Velocity.Y = 0; 

                        //verifica se chegou na parede da direita
                        if (collisionBounds.Right >= (RIGHT_WALL_X - 3))
                        {
                            Position.Y =  (GROUND_Y - (collisionBounds.Width / 2));
                            gatoPosition = GatoPosition.RIGHT_WALL;

                            timeToDecision += 10;
                        }

                        break;
                }
            }else if(gatoPosition == GatoPosition.RIGHT_WALL)//regra direita
            {
                switch (gatoDirection) //regras parede
                {
                    case GatoDirection.CLOCKWISE: //sentido horario mexe pra baixo
                        Velocity.X = 0;
                        Velocity.Y = MOONWALK_VELOCITY;

                        //verifica se chegou no chao
                        if (collisionBounds.Bottom >= (GROUND_Y - 3))
                        {
                            Position.X = (RIGHT_WALL_X - (collisionBounds.Width / 2));//3 px de buffer
                            gatoPosition = GatoPosition.ON_GROUND;

                            timeToDecision += 10;
                        }

                        break;

                    case GatoDirection.ANTICLOCKWISE: ///sentido anti-horario mexe pra cima
                        Velocity.X = 0;
                        Velocity.Y = -MOONWALK_VELOCITY;

                        //verifica se chegou no teto
                        if (collisionBounds.Top <= (CEALING_Y + 3))
                        {
                            gatoPosition = GatoPosition.ON_CEALING;

                            Position.X = RIGHT_WALL_X;

                            timeToDecision += 10;
                        }

                        break;
                }
            } else if (gatoPosition == GatoPosition.ON_CEALING)
            {
                switch (gatoDirection) //regras teto
                {
                    case GatoDirection.CLOCKWISE: //sentido horario mexe pra direita
                        Velocity.X = MOONWALK_VELOCITY + 0.3f; //a parte embaixo da capinha é mais cumprida
                        Velocity.Y = 0;

                        //verifica se chegou na direita
                        if (collisionBounds.Right >= RIGHT_WALL_X - 3)
                        {
                            Position.Y = (CEALING_Y + (collisionBounds.Width / 2));
                            gatoPosition = GatoPosition.RIGHT_WALL;

                            timeToDecision += 10;
                        }

                        break;

                    case GatoDirection.ANTICLOCKWISE: ///sentido anti-horario mexe pra esquerda
                        Velocity.X = -MOONWALK_VELOCITY - 0.3f;
                        Velocity.Y = 0;

                        //verifica se chegou na esquerda
                        if (collisionBounds.Left <= (LEFT_WALL_X + 3))
                        {
                            Position.Y = (CEALING_Y + (collisionBounds.Width / 2));
                            gatoPosition = GatoPosition.LEFT_WALL;
                            timeToDecision += 10;
                        }

                        break;
                }
            }else if(gatoPosition == GatoPosition.LEFT_WALL) //regra esquerda
            {
                switch (gatoDirection) //regras parede
                {
                    case GatoDirection.CLOCKWISE: //sentido horario mexe pra cima
                        Velocity.X = 0;
                        Velocity.Y = -MOONWALK_VELOCITY;

                        //verifica se chegou no teto
                        if (collisionBounds.Top <= (CEALING_Y + 3))
                        {
                            gatoPosition = GatoPosition.ON_CEALING;

                            Position.X = LEFT_WALL_X + collisionBounds.Width/2;

                            timeToDecision += 10;
                        }

                        break;

                    case GatoDirection.ANTICLOCKWISE: ///sentido anti-horario mexe pra baixo
                        Velocity.X = 0;
                        Velocity.Y = MOONWALK_VELOCITY;

                        //verifica se chegou no chao
                        if (collisionBounds.Bottom >= (GROUND_Y - 3))
                        {
                            gatoPosition = GatoPosition.ON_GROUND;

                            Position.X = LEFT_WALL_X;
                            timeToDecision += 10;
                        }

                        break;
                }
            }
        }

        /// <summary>
        /// Called from Hurt before damage. Returns true, after starting contra_ataque, only when
        /// the cat is in moonwalk or idle on the floor, both counter timers have run out and its
        /// position is within 150 px of the hero's; Hurt then refuses the hit.
        /// </summary>
        private bool VerifyCounter() //false quando não fez o counter
        {
            if (currentState.name != "moonwalk" && currentState.name != "idle")
            {
                return false;
            }

            if (cantCounterTime > 0)
            {
                return false;
            }

            if (counterCooldown <= 0 && gatoPosition == GatoPosition.ON_GROUND &&  Vector2.Distance(Position, Sandbox.Self.hero.Position) < 150)
            {
                ChangeState("contra_ataque");
                return true;
            }
            return false;
        }

        /// <summary>
        /// CLOCKWISE mirrors the sprite; the per-surface rotation is applied separately in
        /// validateGatoPositionAndRotation.
        /// </summary>
        private void VerifyMoonwalkFacingDirection() //calcula se tá virado pra onde ele tem que andar
        {
            flipHorizontal = gatoDirection == GatoDirection.CLOCKWISE;
        }

        private void OnFinishMoonwalk()
        {

        }

        private void UpdateIntro() 
        {

        }

        /// <summary>
        /// intro leads into idle_falando, whose update and finish callback do nothing, so it stays
        /// there until ChangeState is called again.
        /// </summary>
        private void OnFinishIntro()
        {
            ChangeState("idle_falando");
        }

        private bool CanJump()
        {
            return true;
        }

        /// <summary>
        /// Stops the cat, starts the wind-up animation and records where the hero stands at the
        /// moment of decision.
        /// </summary>
        private void CatJump()
        {
            Velocity = Vector2.Zero; 
            ChangeState("pulo");

            storedHeroPosition = Sandbox.Self.hero.Position;
        }

        private void UpdateBeginJump()
        {
            
        }

        /// <summary>
        /// The wind-up leads into girando_ar, whose start callback picks the spin.
        /// </summary>
        private void OnFinishBeginJump()
        {
            ChangeState("girando_ar");
        }

        /// <summary>
        /// Picks one of three spins. From the floor, or when RNG.NextInt(0, 10) exceeds 2, it
        /// either leaps toward the far wall at mid height with no bounces (when NextBool(0.18f)
        /// succeeds) or aims at the hero with 1–5 bounces, cut to 1 beyond 120 px. Otherwise it
        /// jumps straight off its surface with no bounces and queues a longer next moonwalk and
        /// shorter idle. Every case launches at AIR_SPIN_VELOCITY, steps 45 px off the surface and
        /// becomes MID_AIR.
        /// </summary>
        private void OnStartAirSpin()
        {
            if (RNG.NextInt(0, 10) > 2 || gatoPosition == GatoPosition.ON_GROUND)
            {
                if(RNG.NextBool(0.18f))
                {
                    //pulo para o centro, com direita e esquerda tendo menos chance, é punitivo pois nao da dano no heroi
                    var RIGHT_JUMP_POSITION = new Vector2(RIGHT_WALL_X, (VERTIAL_SIZE_OF_ROOM / 2) + 80);
                    // Target Y is 263 / 2 + 80 = 211, and the far wall is picked by comparing X
                    // with the room centre 8591 + 321 = 8912.
                    var LEFT_JUMP_POSITION = new Vector2(LEFT_WALL_X, (VERTIAL_SIZE_OF_ROOM / 2) + 80);

                    Vector2 selectedJumpPosition;
                    if (Position.X > LEFT_WALL_X + (SIZE_OF_ROOM / 2))
                    {
                        selectedJumpPosition = LEFT_JUMP_POSITION;
                    }
                    else
                    {
                        selectedJumpPosition = RIGHT_JUMP_POSITION;
                    }

                    //dependendo do pulo vai ou não dar dano, se tiver na esquerda ou direita das paredes e bater na parede do outro lado da sala, vai apenas pular como se fosse o angry jump
                    airSpinDirection = selectedJumpPosition - Position;
                    airSpinDirection.Normalize();

                    airSpinBounceAmount = 0;
                }
                else
                {
                    // From the floor, and from the left wall below Y 240, the aim is the hero's
                    // mirror image above the ceiling line; elsewhere it aims straight at the hero.
                    airSpinBounceAmount = RNG.NextInt(1, 5);

                    if (gatoPosition == GatoPosition.ON_GROUND)
                    {
                        airSpinDirection = getSpinDirectionToBounceOnHero();
                    }
                    else if (gatoPosition == GatoPosition.LEFT_WALL && Position.Y > (200 + 40))
                    {
                        airSpinDirection = getSpinDirectionToBounceOnHero();
                    }
                    else if (gatoPosition == GatoPosition.LEFT_WALL && Position.Y > (200 + 40))
                    {
                        airSpinDirection = getSpinDirectionToBounceOnHero();
                    }
                    else
                    {
                        airSpinDirection = Sandbox.Self.hero.Position - Position;
                    }
                    airSpinDirection.Normalize();
                    // Adds 15 frames to the idle that follows the landing.
                    idleCooldownModifier = 15;

                    if(Vector2.Distance(Position, Sandbox.Self.hero.Position) > 120)
                    {
                        airSpinBounceAmount = 1;
                    }
                }
            }
            else
            {
                // Queues 30–50 extra frames for the next moonwalk and shortens the next idle by
                // 30.
                timeToDecisionModifier = RNG.NextInt(30, 50);
                idleCooldownModifier = -30;

                airSpinBounceAmount = 0; //cai adiantado
                switch (gatoPosition)
                {
                    case GatoPosition.ON_GROUND:
                        airSpinDirection = new Vector2(0, -1);
                        break;
                    case GatoPosition.LEFT_WALL:
                        airSpinDirection = new Vector2(1, 0);
                        break;
                    case GatoPosition.RIGHT_WALL:
                        airSpinDirection = new Vector2(-1, 0);
                        break;
                    case GatoPosition.ON_CEALING:
                        airSpinDirection = new Vector2(0, 1);
                        break;
                }
            }

            // The 45 px step away from the surface comes after the velocity is set, so the spin
            // starts clear of the tile it left.
            Velocity = airSpinDirection * AIR_SPIN_VELOCITY;

            switch (gatoPosition)
            {
                case GatoPosition.ON_GROUND:
                    Position.Y -= 45;
                    break;
                case GatoPosition.LEFT_WALL:
                    Position.X += 45;
                    break;
                case GatoPosition.RIGHT_WALL:
                    Position.X -= 45;
                    break;
                case GatoPosition.ON_CEALING:
                    Position.Y += 45;
                    break;
            }

            airSpinFalling = false;
            // MID_AIR makes validateGatoPositionAndRotation stop snapping and turn gravity off, so
            // the spin moves only by Velocity until BounceAction or the falling branch changes it.
            gatoPosition = GatoPosition.MID_AIR;

            puloChannel = SoundManager.PlaySound("Gatoso circulo", false, ChannelGroupManager.SceneFX);
        }

        /// <summary>
        /// Only in the falling phase does it slow X by 0.07 per frame and add gravity by hand,
        /// since ApplyGravity is off in MID_AIR. Every frame it leaves an afterimage made from the
        /// texture of the animation's first drawable.
        /// </summary>
        private void UpdateAirSpin()
        {
            if (airSpinFalling) //se estiver caindo, desacelera e adiciona gravidade
            {
                Velocity.X = Velocity.X.StepTowards(0, 0.07f);
                Velocity.Y += Physics.gravity.Y;
            }
            Particle p = new Particle((animation.DrawInfos[0].Drawable as TextureSprite).texture, Position);
            p.alphaDecay = 0.09f;
            Sandbox.Self.particleLayers[2].AddSimpleParticle(p);
        }

        private void OnFinishAirSpin()
        {
            
        }

        /// <summary>
        /// Reacts to a tile collision during either air spin, at most once per frame. While
        /// falling, floor contact ends the spin. Otherwise each collision spends one bounce: with
        /// bounces left it reflects the velocity off whatever surfaces the probes find; once they
        /// are spent, the normal spin lands (sometimes after a last wall rebound) while the angry
        /// spin keeps rebounding off ceiling and walls and ends only on the floor.
        /// </summary>
        private void BounceAction() //nem todo bounce vai voltar pro localido certo, alguns vão fazer o gato se matar igual um drone
        {
            if (!currentState.name.Contains("girando_ar"))
                return;

            if (bouncedThatFrame)
                return;

            bouncedThatFrame = true;
            

            // PointCast probes one pixel outside the box on each side to find which surfaces are
            // touching.
            bool terrainBelow = Sandbox.Self.PointCast(new Point(collisionBounds.Center.X, collisionBounds.Bottom + 1));

            if (airSpinFalling) //se estiver caindo, pode parar se encontrar terreno (mesmo no angry air spin)
            {
                if (terrainBelow)
                {
                    CreateBounceAnimationParticle(GatoPosition.ON_GROUND);
                    // The normal spin lands through caindo; the angry one goes straight to
                    // breath_idle.
                    if (!currentState.name.Contains("raiva"))
                    {
                        ChangeState("caindo");
                    }
                    else
                    {
                        ChangeState("breath_idle");
                    }
                    airSpinFalling = false;
                }
                return;
            }

            bool terrainAbove = Sandbox.Self.PointCast(new Point(collisionBounds.Center.X, collisionBounds.Top - 1));
            bool terrainLeft = Sandbox.Self.PointCast(new Point(collisionBounds.Left - 1, collisionBounds.Center.Y));
            bool terrainRight = Sandbox.Self.PointCast(new Point(collisionBounds.Right + 1, collisionBounds.Center.Y));

            // Example with 2 bounces: the first two collisions rebound and the third one reaches
            // this branch.
            if (airSpinBounceAmount-- <= 0) //se for pra acabar o pulo, ou tem terreno embaixo e termina, ou não termina o pulo dependendo do pulo
            {
                if (!currentState.name.Contains("raiva"))
                {                    
                    if (terrainAbove)
                    {
                        ChangeState("caindo");
                        CreateBounceAnimationParticle(GatoPosition.ON_CEALING);
                    }else if (terrainBelow)
                    {
                        ChangeState("caindo");
                        CreateBounceAnimationParticle(GatoPosition.ON_GROUND);
                    }
                    else if (Math.Abs(Velocity.X) > 7 && RNG.NextInt(0,10) >= 6)
                    {
                        // A fast horizontal impact (speed above 7) with RNG.NextInt(0, 10) at 6 or
                        // more rebounds off the wall at 70% speed with a -6 upward kick and
                        // continues as a falling arc instead of landing.
                        if (terrainLeft)
                        {
                            // Places the cat half its width plus 10 px inside the wall line.
                            Position.X = LEFT_WALL_X + collisionBounds.Width / 2 + 10;
                            CreateBounceAnimationParticle(GatoPosition.LEFT_WALL);
                        }
                        if (terrainRight)
                        {
                            Position.X = RIGHT_WALL_X - collisionBounds.Width / 2 - 10;
                            CreateBounceAnimationParticle(GatoPosition.RIGHT_WALL);
                        }
                        Velocity.Y = -6;
                        Velocity.X *= -0.7f;

                        airSpinFalling = true;
                        SoundManager.PlaySceneSoundFX("Gatoso Parede");
                    }else
                    {
                        if (terrainLeft)
                        {
                            CreateBounceAnimationParticle(GatoPosition.LEFT_WALL);
                        }else if (terrainRight)
                        {
                            CreateBounceAnimationParticle(GatoPosition.RIGHT_WALL);
                        }
                        ChangeState("caindo");
                    }
                }
                else //se for o angry spin 
                {
                    // The angry spin never lands on ceiling or walls: the ceiling flips its
                    // vertical speed and a wall starts a falling rebound; floor contact, or no
                    // surface found at all, ends it with breath_idle.
                    if (terrainAbove)
                    {
                        Velocity.Y = -Velocity.Y;
                        Position.Y = CEALING_Y + collisionBounds.Height / 2 + 10;

                        SoundManager.PlaySceneSoundFX("Gatoso Parede");

                        CreateBounceAnimationParticle(GatoPosition.ON_CEALING);
                    }
                    else if (terrainLeft || terrainRight)
                    {
                        if (terrainLeft)
                        {
                            Position.X = LEFT_WALL_X + collisionBounds.Width / 2 + 10;
                            CreateBounceAnimationParticle(GatoPosition.LEFT_WALL);
                        }
                        if (terrainRight)
                        {
                            Position.X = RIGHT_WALL_X - collisionBounds.Width / 2 - 10;
                            CreateBounceAnimationParticle(GatoPosition.RIGHT_WALL);
                        }
                        Velocity.Y = -6;
                        Velocity.X *= -0.7f;

                        SoundManager.PlaySceneSoundFX("Gatoso Parede");
                        airSpinFalling = true;
                    }
                    else
                    {
                        CreateBounceAnimationParticle(GatoPosition.ON_GROUND);
                        ChangeState("breath_idle");
                    }
                }
            }
            else //apenas quica
            {
                //se encostar no teto ou chão, gravidade do bounce vai mudar pra cima
                if (terrainAbove || terrainBelow)
                {
                    // Floor and ceiling flip the vertical speed and walls flip the horizontal
                    // speed, so a corner hit flips both; each surface pushes the cat 10 px back
                    // inside the arena.
                    if (terrainAbove)
                    {
                        Position.Y = CEALING_Y + collisionBounds.Height / 2 + 10;
                        CreateBounceAnimationParticle(GatoPosition.ON_CEALING);
                    }
                    if (terrainBelow)
                    {
                        Position.Y = GROUND_Y - collisionBounds.Height / 2 - 10;
                        CreateBounceAnimationParticle(GatoPosition.ON_GROUND);
                    }

                    Velocity.Y = -Velocity.Y;

                    SoundManager.PlaySceneSoundFX("Gatoso Parede");
                }

                if (terrainLeft || terrainRight)
                {                  
                    if (terrainLeft)
                    {
                        Position.X = LEFT_WALL_X + collisionBounds.Width / 2 + 10;
                        CreateBounceAnimationParticle(GatoPosition.LEFT_WALL);
                    }
                    if (terrainRight)
                    {
                        Position.X = RIGHT_WALL_X - collisionBounds.Width / 2 - 10;
                        CreateBounceAnimationParticle(GatoPosition.RIGHT_WALL);
                    }

                    Velocity.X = -Velocity.X;
                    SoundManager.PlaySceneSoundFX("Gatoso Parede");
                }
            }

            // Shakes only while stateChanged is unset; a ChangeState in this call sets it, so
            // plain bounces shake the camera and landings or breaths do not.
            if (!stateChanged)
            {
                Sandbox.Self.cameraManager.ShakeCamera(3, 2);
            }
        }

        /// <summary>
        /// Spawns a one-shot impact effect on the given surface, rotated 0, 90, -90 or 180 degrees
        /// for floor, left wall, right wall and ceiling and nudged by one frame of velocity; the
        /// object kills itself when its animation ends. Left wall X is 8591 + 103 = 8694 and
        /// ceiling Y is 89 + 66 = 155.
        /// </summary>
        private void CreateBounceAnimationParticle(GatoPosition wall)
        {
            var pos = Position;

            float angle = 0;
            switch (wall)
            {
               case GatoPosition.ON_GROUND:
                    pos.Y = GROUND_Y - 22;
                    pos.X += Velocity.X;

                    break;
                case GatoPosition.LEFT_WALL:
                    angle = MathHelper.ToRadians(90);
                    pos.X = LEFT_WALL_X + 44 + 44 + 8 + 4 + 3;
                    pos.Y = collisionBounds.Center.Y - 30;
                    pos.Y += Velocity.Y;


                    break;
                case GatoPosition.RIGHT_WALL:
                    pos.X = RIGHT_WALL_X + 16;
                    pos.Y = collisionBounds.Center.Y + 59;
                    angle = MathHelper.ToRadians(-90);

                    pos.Y += Velocity.Y;
                    break;
                case GatoPosition.ON_CEALING:
                    pos.Y = CEALING_Y + 22 + 44;
                    pos.X += 118;
                    pos.X += Velocity.X;
                    angle = MathHelper.ToRadians(180);
                    break;
            }

            AnimationObject anim = new AnimationObject(pos, "Enemies/DLC_MORTOS/bossGatoJackson/fx_gatoso_spritesheet", spriteLayer);
            anim.anim.AddAnimationC("a", 118, 44, 7, 3, MelneTia.Core.Animation.LoopType.LoopOnce, 0, 0, 0, 0, ()=>
            {
                anim.kill = true;
            });

            anim.anim.SetAnimation("a");

            anim.anim.rotation = angle;

            Sandbox.Self.AddObject(anim);
        }

        /// <summary>
        /// Reflects the hero across the ceiling line, Y becoming 2 × 89 − heroY. A hero at Y 352
        /// maps to -174, so the line toward that point meets the ceiling and, after BounceAction
        /// flips the vertical speed, comes down toward the hero. Returns a unit vector.
        /// </summary>
        private Vector2 getSpinDirectionToBounceOnHero()
        {
            var pos = Sandbox.Self.hero.Position;

            var d = pos.Y - CEALING_Y;

            pos.Y = pos.Y - 2 * d;

            Vector2 direction = pos - Position;
            direction.Normalize();

            return direction;
        }

        /// <summary>
        /// Stops the cat and starts the angry wind-up; its finish callback launches
        /// girando_ar_raiva.
        /// </summary>
        private void PuloComRaiva()
        {
            Velocity = Vector2.Zero;
            ChangeState("pulo_raiva");

        }

        private void UpdateBeginJumpAngry()
        {
        }

        private void OnFinishBeginJumpAngry()
        {
            ChangeState("girando_ar_raiva");
        }

        /// <summary>
        /// Launches a diagonal spin with 8–12 bounces toward the far side: X goes left when right
        /// of centre 8912 and Y goes up when below 89 + 131 = 220. Normalised, each component is
        /// about ±0.707, so at speed 17 the cat moves about 12 units per frame on each axis. Also
        /// queues a longer next moonwalk.
        /// </summary>
        private void OnStartAirSpinAngry()
        {
            airSpinBounceAmount = RNG.NextInt(8, 12);

            timeToDecisionModifier = RNG.NextInt(30, 50);
   
            airSpinDirection = new Vector2(1, 1);
            if (Position.X > LEFT_WALL_X + (SIZE_OF_ROOM / 2))
            {
                airSpinDirection.X = -1;
            }
            if (Position.Y > CEALING_Y + (VERTIAL_SIZE_OF_ROOM / 2))
            {
                airSpinDirection.Y = -1;
            }

            airSpinDirection.Normalize();

            Velocity = airSpinDirection * ANGRY_AIR_SPIN_VELOCITY;

            switch (gatoPosition)
            {
                case GatoPosition.ON_GROUND:
                    Position.Y -= 45;
                    break;
                case GatoPosition.LEFT_WALL:
                    Position.X += 45;
                    break;
                case GatoPosition.RIGHT_WALL:
                    Position.X -= 45;
                    break;
                case GatoPosition.ON_CEALING:
                    Position.Y += 45;
                    break;
            }

            airSpinFalling = false;
            gatoPosition = GatoPosition.MID_AIR;

            puloChannel = SoundManager.PlaySound("Gatoso circulo", false, ChannelGroupManager.SceneFX);
        }

        /// <summary>
        /// Same drag, gravity and afterimage handling as UpdateAirSpin.
        /// </summary>
        private void UpdateAirSpinAngry()
        {
            if (airSpinFalling) //se estiver caindo, desacelera e adiciona gravidade
            {
                Velocity.X = Velocity.X.StepTowards(0, 0.07f);
                Velocity.Y += Physics.gravity.Y;
            }
            Particle p = new Particle((animation.DrawInfos[0].Drawable as TextureSprite).texture, Position);
            p.alphaDecay = 0.09f;
            Sandbox.Self.particleLayers[2].AddSimpleParticle(p);
        }

        /// <summary>
        /// Stops the spin sound, halts the cat and finds its new surface by probing floor, ceiling,
        /// left and right in that order, the first hit winning; then picks a random direction and
        /// faces it. If no probe hits, gatoPosition stays MID_AIR.
        /// </summary>
        private void OnStartLanding()
        {
            if (!SoundManager.ChannellStopped(puloChannel))
            {
                puloChannel.stop();
            }
            Velocity = Vector2.Zero;

            //incializa a gravidade onde o gato landou
            
            if (Sandbox.Self.PointCast(new Point(collisionBounds.Center.X, collisionBounds.Bottom + 1)))
            {
                gatoPosition = GatoPosition.ON_GROUND;
            }
            else if (Sandbox.Self.PointCast(new Point(collisionBounds.Center.X, collisionBounds.Top - 1)))
            {
                gatoPosition = GatoPosition.ON_CEALING;
            }
            else if (Sandbox.Self.PointCast(new Point(collisionBounds.Left - 1, collisionBounds.Center.Y)))
            {
                gatoPosition = GatoPosition.LEFT_WALL;
            }
            else if (Sandbox.Self.PointCast(new Point(collisionBounds.Right + 1, collisionBounds.Center.Y)))
            {
                gatoPosition = GatoPosition.RIGHT_WALL;
            }
            if (RNG.NextInt(0, 2) == 0)
            {
                gatoDirection = GatoDirection.ANTICLOCKWISE;
            }
            else
            {
                gatoDirection = GatoDirection.CLOCKWISE;
            }
            flipHorizontal = gatoDirection == GatoDirection.CLOCKWISE;
        }

        private void UpdateLanding()
        {

        }

        /// <summary>
        /// Landing always ends in idle, which consumes the idle modifier set when the spin started.
        /// </summary>
        private void OnFinishLanding()
        {
            ChangeState("idle");
        }

        /// <summary>
        /// Picks the garrada animation for the current surface, both walls sharing garrada_parede;
        /// createdProjectiles is cleared so UpdateGarrada fires once for this attack.
        /// </summary>
        private void StartGarrada()
        {
            Velocity = Vector2.Zero;

            switch (gatoPosition)
            {
                case GatoPosition.ON_GROUND:
                    ChangeState("garrada_chao");
                    break;
                case GatoPosition.LEFT_WALL:
                    ChangeState("garrada_parede");
                    break;
                case GatoPosition.RIGHT_WALL:
                    ChangeState("garrada_parede");
                    break;
                case GatoPosition.ON_CEALING:
                    ChangeState("garrada_teto");
                    break;
            }

            createdProjectiles = false;
        }

        /// <summary>
        /// A flipped sprite means the hero is to the right.
        /// </summary>
        private void OnStartGarradaGround()
        {
            flipHorizontal = Position.X < Sandbox.Self.hero.Position.X; //olha pro lado que o heroi ta
        }

        /// <summary>
        /// Faces the sprite by wall and height, splitting at Y 280: low on the left wall and high
        /// on the right wall stay unflipped.
        /// </summary>
        private void OnStartGarradaWall()
        {
            if (gatoPosition == GatoPosition.LEFT_WALL && Position.Y > 240 + 40)
            {
                flipHorizontal = false;
            }
            else if (gatoPosition == GatoPosition.LEFT_WALL && Position.Y <= 240 + 40)
            {
                flipHorizontal = true;
            }
            else if (gatoPosition == GatoPosition.RIGHT_WALL && Position.Y > 240 + 40)
            {
                flipHorizontal = true;
            }
            else if (gatoPosition == GatoPosition.RIGHT_WALL && Position.Y <= 240 + 40)
            {
                flipHorizontal = false;
            }
        }

        private void OnStartGarradaCealing()
        {

        }

        /// <summary>
        /// Waits until the animation exposes the spawn point, then fires one volley: on the floor a
        /// type-5 projectile along the facing; on a wall a type-2 projectile aimed at the hero, or
        /// at the hero's mirror image above the ceiling when the cat is below Y 240; on the ceiling
        /// three type-4 projectiles fanning downward.
        /// </summary>
        private void UpdateGarrada() // cada direcao tem um tiro diferente 
        {
            if (createdProjectiles == false)
            {
                if(currentState.name == "garrada_chao")
                {
                    if (animation.HasPoint("projectle_point")) //rato
                    {
                        createdProjectiles = true;
                        var dir = new Vector2(flipHorizontal ? 1 : -1, 0);
                        CreateProjectile(animation.GetPoint("projectle_point"), 5, dir);
                    }
                } else if (currentState.name == "garrada_parede")
                {
                    if (animation.HasPoint("projectle_point")) //castanha
                    {
                        createdProjectiles = true;
                        // High on the wall the shot aims at the hero, with the target X kept at
                        // least 180 px from the cat's own wall.
                        if (Position.Y <= 200 + 40)
                        {
                            Vector2 direction = Sandbox.Self.hero.Position;

                            //se a posição é mexida, a castanha acabava indo pra fora do mapa as vezes

                            if (gatoPosition == GatoPosition.LEFT_WALL)
                            {
                                direction.X = MathHelper.Clamp(direction.X, LEFT_WALL_X + 180, RIGHT_WALL_X);
                            }
                            else
                            {
                                direction.X = MathHelper.Clamp(direction.X, LEFT_WALL_X, RIGHT_WALL_X - 180);
                            }
                            direction = direction - animation.GetPoint("projectle_point");                            
                            direction.Normalize();

                            CreateProjectile(animation.GetPoint("projectle_point"), 2, direction);

                        }
                        else
                        {
                            // Low on the wall the target is the hero reflected across the ceiling
                            // line, as in getSpinDirectionToBounceOnHero, with X kept 200 px from
                            // the cat's own wall.
                            var heroPos = Sandbox.Self.hero.Position;
                            var d = heroPos.Y - CEALING_Y;

                            heroPos.Y = heroPos.Y - 2 * d;

                            if (gatoPosition == GatoPosition.LEFT_WALL)
                            {
                                heroPos.X = MathHelper.Clamp(heroPos.X, LEFT_WALL_X + 200, RIGHT_WALL_X);
                            }
                            else
                            {
                                heroPos.X = MathHelper.Clamp(heroPos.X, LEFT_WALL_X, RIGHT_WALL_X - 200);
                            }

                            Vector2 direction = heroPos - animation.GetPoint("projectle_point");
                            direction.Normalize();

                            CreateProjectile(animation.GetPoint("projectle_point"), 2, direction);
                        }
                    }
                }
                else if (currentState.name == "garrada_teto")
                {
                    if (animation.HasPoint("projectile_point_1")) //cacto
                    {
                        createdProjectiles = true;

                        // The outer directions are normalised from (±1.1, 1), about 47.7 degrees
                        // off vertical; (0, 1) is already unit length.
                        Vector2 direction1 = new Vector2(-1.1f, 1);
                        Vector2 direction2 = new Vector2(0, 1);
                        Vector2 direction3 = new Vector2(1.1f, 1);

                        direction1.Normalize();
                        direction3.Normalize();
                        
                        //varia os pontos dependendo do lado que o gato ta mirado
                        CreateProjectile(animation.GetPoint("projectile_point_1"), 4, gatoDirection == GatoDirection.ANTICLOCKWISE ? direction1 : direction3);
                        CreateProjectile(animation.GetPoint("projectile_point_2"), 4, direction2);
                        CreateProjectile(animation.GetPoint("projectile_point_3"), 4, gatoDirection == GatoDirection.ANTICLOCKWISE ? direction3 : direction1);
                    }
                }
            }
        }

        /// <summary>
        /// Builds a GatoProjectile of the given type with the arena's ceiling and floor lines,
        /// ignoring enemies, semi-solid and ethereal tiles. Types 2 and 4 rotate the sprite to the
        /// direction's angle minus 90 degrees; type 2 also mirrors by the half of the room the cat
        /// is in and does not explode on contact. Any other type creates nothing.
        /// </summary>
        private void CreateProjectile(Vector2 pos, int type, Vector2 direction)
        {
            if (type == 5) //ratinho
            {
                GatoProjectile p = new GatoProjectile(pos, type, direction, CEALING_Y, GROUND_Y);
                p.ignoredTypes.Add(typeof(Enemy));
                p.ignoresSemiSolid = true;
                p.ignoresEthereal = true;

                // Mirrors to match the cat's own facing.
                p.effect = flipHorizontal ? SpriteEffects.None : SpriteEffects.FlipHorizontally;

                Sandbox.Self.AddObject(p);
            }else if (type == 2) //castanha
            {
                GatoProjectile p = new GatoProjectile(pos, type, direction, CEALING_Y, GROUND_Y);
                p.ignoredTypes.Add(typeof(Enemy));
                p.ignoresSemiSolid = true;
                p.ignoresEthereal = true;

                p.effect = Position.X < LEFT_WALL_X + SIZE_OF_ROOM / 2 ? SpriteEffects.None : SpriteEffects.FlipHorizontally;

                //angulo
                p.Rotation = MathHelper.ToDegrees((float)direction.GetAngle()) + -90;

                p.explodeOnCollide = false;

                Sandbox.Self.AddObject(p);
            }else if (type == 4) //cacto
            {
                GatoProjectile p = new GatoProjectile(pos, type, direction, CEALING_Y, GROUND_Y);
                p.ignoredTypes.Add(typeof(Enemy));
                p.ignoresSemiSolid = true;
                p.ignoresEthereal = true;

               
                //angulo
                p.Rotation = MathHelper.ToDegrees((float)direction.GetAngle()) + -90;

                Sandbox.Self.AddObject(p);
            }
        }

        /// <summary>
        /// Every garrada returns to idle, which then leads back to moonwalk.
        /// </summary>
        private void OnFinishGarrada()
        {
            ChangeState("idle");
        }

        /// <summary>
        /// Arms the counter: clears the dodge flag, remembers the hero, sets a 300-frame cooldown
        /// (420 above half health), faces the hero and picks an approach point 90 px on the cat's
        /// side of the hero. Example: cat at 9000 and hero at 8800 gives counterAdjustPos 8890.
        /// </summary>
        private void OnStartCounter()
        {
            willDodgeAfterCounter = false;
            storedHeroPosition = Sandbox.Self.hero.Position;

            counterCooldown = 300;
            if (!IsPissed)
            {
                counterCooldown += 120;
            }
            alreadyCalculedInvertCounter = false;

            flipHorizontal = Position.X < Sandbox.Self.hero.Position.X;

            Velocity = Vector2.Zero;

            if(Position.X > storedHeroPosition.X) {
                counterAdjustPos = (int)storedHeroPosition.X + 90;
            }
            else
            {
                counterAdjustPos = (int)storedHeroPosition.X - 90;
            }

            willInvertPosCounter = IsPissed && RNG.NextBool(0.5f);

            counterDodgeVelocity = 0;

            CreateCounterParticle();
        }

        /// <summary>
        /// Phases come from the dodgeState variable keyed in the animation frames, so their timing
        /// lives in the Spriter file: adjustingPos steps 3 px per frame to counterAdjustPos,
        /// calculatingInvert fixes the second target once, invertingPos steps to it (13 px for a
        /// dash, 3 otherwise), calculateDodge picks the dodge speed, dodging applies it. Frames
        /// without the variable do nothing.
        /// </summary>
        private void UpdateCounter()
        {
            var stateVariableName = "dodgeState";

            if (animation.FrameData.AnimationVars.ContainsKey(stateVariableName))
            {
                string varValue = animation.FrameData.AnimationVars[stateVariableName].StringValue;

                if (varValue == "adjustingPos")
                {
                    Position.X = Position.X.StepTowards(counterAdjustPos, 3);
                    flipHorizontal = Position.X < Sandbox.Self.hero.Position.X;
                }else if(!alreadyCalculedInvertCounter && varValue == "calculatingInvert")
                {
                    alreadyCalculedInvertCounter = true;
                    //Calcula o pulo para uma posição ao contrario do jogador. para gato esquerda, para jogador direita. "Se o gato esta na esquerda do jogador, avance para direita do jogador.
                    if (counterAdjustPos < storedHeroPosition.X)
                    {
                        // Example: cat settled at 8710, left of a hero at 8800. A dash targets
                        // 8890, or 8900 if the hurt box has already touched the hero; without a
                        // dash the target is 8710, taken from the hero's current X.
                        if (willInvertPosCounter) 
                        {
                            invertedPosCounter = (int)Sandbox.Self.hero.Position.X + 90 + (willDodgeAfterCounter ? 10 : 0);
                        }
                        else
                        {
                            invertedPosCounter = (int)Sandbox.Self.hero.Position.X - 90;
                        }                        
                    }
                    else if (counterAdjustPos > storedHeroPosition.X)
                    {
                        if (willInvertPosCounter)
                        {
                            invertedPosCounter = (int)Sandbox.Self.hero.Position.X - 90 - (willDodgeAfterCounter ? 10 : 0);
                        }
                        else
                        {
                            invertedPosCounter = (int)Sandbox.Self.hero.Position.X + 90;
                        }
                        
                    }
                }else if (varValue == "invertingPos")
                {
                    if (willInvertPosCounter)
                    {
                        Position.X = Position.X.StepTowards(invertedPosCounter, 13);
                    }
                    else
                    {
                        Position.X = Position.X.StepTowards(invertedPosCounter, 3);
                    }
                    flipHorizontal = Position.X < Sandbox.Self.hero.Position.X;
                }else if(varValue == "calculateDodge")
                {
                    // Within a quarter room (160 px) of a wall the dodge goes away from it: right
                    // of 9073 goes left, left of 8751 goes right, otherwise a coin flip.
                    if (willDodgeAfterCounter)
                    {
                        //se ta pra direita, pula pra esquerda
                        if (Position.X > RIGHT_WALL_X - SIZE_OF_ROOM / 4)
                        {
                            counterDodgeVelocity = -4;
                        }//se ta pra esquerda, go to right
                        else if(Position.X < LEFT_WALL_X + SIZE_OF_ROOM / 4)
                        {
                            counterDodgeVelocity = 4;
                        } else if (RNG.NextBool(0.5f))//random decision
                        {
                            counterDodgeVelocity = -4;
                        }
                        else
                        {
                            counterDodgeVelocity = 4;
                        }
                    }
                    else
                    {
                        counterDodgeVelocity = 0;
                    }
                }
                else if(varValue == "dodging")
                {
                    Velocity.X = counterDodgeVelocity;
                }
            }
        }
        /// <summary>
        /// A counter that never touched the hero above half health leaves the cat resting in
        /// breath_idle with a random direction; otherwise it moonwalks on, ANTICLOCKWISE after a
        /// rightward dodge and CLOCKWISE after a leftward or zero one, matching the floor walking
        /// rule.
        /// </summary>
        private void OnFinishCounter()
        {
            if (!willDodgeAfterCounter && !IsPissed)
            {
                ChangeState("breath_idle");
                if(RNG.NextBool(0.5f))
                {
                    gatoDirection = GatoDirection.ANTICLOCKWISE;
                }
                else
                {
                    gatoDirection = GatoDirection.CLOCKWISE;
                }
            }
            else
            {
                ChangeState("moonwalk");
                if(counterDodgeVelocity > 0) //se velocity positivo, dodge pra direita, entao vai andar anti-horario
                {
                    gatoDirection = GatoDirection.ANTICLOCKWISE;
                }
                else
                {
                    gatoDirection = GatoDirection.CLOCKWISE;
                }
            }
        }

        /// <summary>
        /// Spawns a one-shot flash halfway between the box centre and the hero, tinted 80% from
        /// white toward red, on sprite layer 4; it kills itself when done.
        /// </summary>
        private void CreateCounterParticle()
        {
            var pos = Vector2.Lerp(collisionBounds.Center.ToVector2(), Sandbox.Self.hero.Position, 0.5f);

            AnimationObject anim = new AnimationObject(pos, "Enemies/DLC_MORTOS/bossGatoJackson/fx_counter", 4);
            anim.anim.AddAnimationC("a", 91, 91, 6, 3, MelneTia.Core.Animation.LoopType.LoopOnce, 0, 0, 0, 0, () =>
            {
                anim.kill = true;
            });

            anim.anim.SetAnimation("a");
            anim.anim.drawColor = Color.Lerp(Color.White, Color.Red, 0.8f);

            Sandbox.Self.AddObject(anim);
        }

        /// <summary>
        /// Checks X only, whatever the surface: ANTICLOCKWISE needs X above 9233 − 160 = 9073,
        /// CLOCKWISE needs X below 8591 + 160 = 8751.
        /// </summary>
        private bool CanChangeDirection()
        {
            if (gatoDirection == GatoDirection.ANTICLOCKWISE && Position.X > (RIGHT_WALL_X - SIZE_OF_ROOM / 4))
            {
                return true;
            }else if(gatoDirection == GatoDirection.CLOCKWISE && Position.X < (LEFT_WALL_X + SIZE_OF_ROOM / 4))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Stops the cat and plays the turn with the Taz sound; the finish callback stops the sound
        /// and reverses gatoDirection.
        /// </summary>
        private void ChangeDirection()
        {
            ChangeState("change_direction");
            Velocity = Vector2.Zero;
            tazChannel = SoundManager.PlaySound("Taz", false, ChannelGroupManager.SceneFX);
        }
        private void UpdateChangeDirection()
        {

        }
        /// <summary>
        /// Moonwalk restarts with a fresh decision timer, then the direction is reversed before its
        /// next movement update.
        /// </summary>
        private void OnFinishChangeDirection()
        {
            ChangeState("moonwalk");
            tazChannel.stop();

            if (gatoDirection == GatoDirection.ANTICLOCKWISE)
            {
                gatoDirection = GatoDirection.CLOCKWISE;
            }else if (gatoDirection == GatoDirection.CLOCKWISE)
            {
                gatoDirection = GatoDirection.ANTICLOCKWISE;
            }
        }

        /// <summary>
        /// Stops the cat and starts the prepara_sonic → sonic_acelera → sonic chain, each step
        /// driven by a callback.
        /// </summary>
        private void DoTheSonic()
        {
            ChangeState("prepara_sonic");
            Velocity = Vector2.Zero;
        }

        private void UpdateSonicPreparation()
        {

        }

        private void OnSonicFinishPreparation()
        {
            ChangeState("sonic_acelera");
        }

        /// <summary>
        /// Starts the acceleration animation at 0.3 speed with the Razor blade sound;
        /// UpdateSonicAceleration ramps it up.
        /// </summary>
        private void OnStartSonicAceleration()
        {
            animation.Speed = 0.3f;
            prepSonicChannel = SoundManager.PlaySound("Razor blade", false, ChannelGroupManager.SceneFX);
        }

        /// <summary>
        /// Ramps animation speed from 0.3 to 1.4 at a per-surface rate, so the wind-up lasts about
        /// 55 frames on the floor (0.02 per frame), 44 on a wall (0.025) and 37 on the ceiling
        /// (0.03), then switches to sonic and stops the sound.
        /// </summary>
        private void UpdateSonicAceleration()
        {
            switch (gatoPosition)
            {
                case GatoPosition.ON_GROUND:
                    animation.Speed = animation.Speed.StepTowards(1.4f, 0.02f);
                    break;
                case GatoPosition.LEFT_WALL:
                    animation.Speed = animation.Speed.StepTowards(1.4f, 0.025f);
                    break;
                case GatoPosition.RIGHT_WALL:
                    animation.Speed = animation.Speed.StepTowards(1.4f, 0.025f);
                    break;
                case GatoPosition.ON_CEALING:
                    animation.Speed = animation.Speed.StepTowards(1.4f, 0.03f);
                    break;
            }

            if (animation.Speed >= 1.4f)
            {
                ChangeState("sonic");
                prepSonicChannel.stop();
            }

            CreateSonicSmokeParticle();
        }

        /// <summary>
        /// Emits a smoke puff at particle_point every second call: with the cooldown at 0 it
        /// passes, drops to -1 and is set to 1; the next call reads 1 and only drops it back to 0.
        /// The drift points away from the surface and against the direction the sonic loop travels,
        /// scaled by 0.6.
        /// </summary>
        private void CreateSonicSmokeParticle()
        {
            if (sonicParticleCooldown-- > 0)
                return;

            sonicParticleCooldown = 1;

            var dirVector = new Vector2(0, 0);
            switch (gatoPosition)
            {
                case GatoPosition.ON_GROUND:
                    if (gatoDirection == GatoDirection.ANTICLOCKWISE)
                    {
                        dirVector.X = RNG.NextFloat(1, 3);
                        dirVector.Y = RNG.NextFloat(-1, 0);
                    }
                    else
                    {
                        dirVector.X = RNG.NextFloat(-3, -1);
                        dirVector.Y = RNG.NextFloat(-1, 0);
                    }
                    break;
                case GatoPosition.LEFT_WALL:
                    if (gatoDirection == GatoDirection.ANTICLOCKWISE)
                    {
                        dirVector.Y = RNG.NextFloat(1, 3);
                        dirVector.X = RNG.NextFloat(0, 1);
                    }
                    else
                    {
                        dirVector.Y = RNG.NextFloat(-3, -1);
                        dirVector.X = RNG.NextFloat(0, 1);
                    }
                    break;
                case GatoPosition.RIGHT_WALL:
                    if (gatoDirection == GatoDirection.CLOCKWISE)
                    {
                        dirVector.Y = RNG.NextFloat(1, 3);
                        dirVector.X = RNG.NextFloat(-1, 0);
                    }
                    else
                    {
                        dirVector.Y = RNG.NextFloat(-3, -1);
                        dirVector.X = RNG.NextFloat(-1, 0);
                    }
                    break;
                case GatoPosition.ON_CEALING:
                    if (gatoDirection == GatoDirection.CLOCKWISE)
                    {
                        dirVector.X = RNG.NextFloat(1, 3);
                        dirVector.Y = RNG.NextFloat(0, 1);
                    }
                    else
                    {
                        dirVector.X = RNG.NextFloat(-3, -1);
                        dirVector.Y = RNG.NextFloat(0, 1);
                    }
                    break;
            }

            dirVector *= 0.6f;

            string path = "Enemies/DLC_MORTOS/bossGatoJackson/smok" + RNG.NextInt(1, 3).ToString();
            Particle p = new Particle(Loader.LoadTexture(path, Loader.ContentGroup.LEVEL), animation.GetPoint("particle_point"));

            p.velocity = dirVector;
            p.alphaDecay = 0.03f;
            p.angle = RNG.NextFloat(0, MathHelper.Pi);
            p.rotation = RNG.NextFloat(-0.005f, 0.005f);
            p.scale = 0.3f;
            p.scaleVariation = 0.01f;

            Sandbox.Self.particleLayers[RNG.NextInt(2, 4)].AddSimpleParticle(p);
        }

        /// <summary>
        /// Locks animation speed at 1.4, rolls a 90–360 frame duration, resets the extra speed and
        /// starts the spin sound.
        /// </summary>
        private void OnStartSonic()
        {
            spinningLikeSonic = true;
            animation.Speed = 1.4f;

            sonicDuration = RNG.NextInt(90, 360);

            aditionalSonicVelocity = 0;

            sonicSoundChannel = SoundManager.PlaySound("Gatoso circulo", false, ChannelGroupManager.SceneFX);
        }

        /// <summary>
        /// Extra speed grows by 0.02 per frame to a cap of 5, reached after 250 frames. While
        /// looping, CalculateSonicMovement moves the cat; after BangAgainstWall it slows by 0.07
        /// per frame horizontally, falls at 1.3 times gravity, and EndSonic waits for the floor.
        /// </summary>
        private void UpdateSonic()
        {
            sonicDuration--;
            aditionalSonicVelocity = aditionalSonicVelocity.StepTowards(5f, 0.02f);
            CreateSonicShadowParticle();

            if (spinningLikeSonic)
            {
                CalculateSonicMovement();
            }
            else
            {
                Velocity.X = Velocity.X.StepTowards(0, 0.07f);
                Velocity.Y += Physics.gravity.Y * 1.3f;

                EndSonic();
            }            
        }

        /// <summary>
        /// Drops an afterimage 35 px from Position toward the room's interior. The 0 and 180 degree
        /// rotations are swapped so the (sin, cos) offset points up on the floor and down on the
        /// ceiling: the floor gives pseudoRotation π and an offset of (0, -35), a wall at 90
        /// degrees gives (35, 0) and one at 270 degrees (-35, 0).
        /// </summary>
        private void CreateSonicShadowParticle()
        {
            float pseudoRotation = animation.Rotation;

            //para pular corretamente no chao, é necessario modificar o rotation dele dependendo do seu angulo atual
            if (MathHelper.ToDegrees(animation.Rotation) == 180)
            {
                pseudoRotation = 0;
            }
            else if(animation.Rotation == 0)
            {
                pseudoRotation = MathHelper.Pi;
            }

            Vector2 pos = Position;

            pos.X += (float)Math.Sin((double)pseudoRotation) * 35;
            pos.Y += (float)Math.Cos((double)pseudoRotation) * 35;

            
            Particle p = new Particle((animation.DrawInfos[0].Drawable as TextureSprite).texture, pos);
            p.alphaDecay = 0.09f;
            Sandbox.Self.particleLayers[2].AddSimpleParticle(p);
        }

        /// <summary>
        /// Loops the arena like CalculateMoonwalkMovement but at SONIC_VELOCITY plus the extra
        /// speed, without touching the decision timer, and with the opposite direction mapping:
        /// CLOCKWISE runs floor→right wall→ceiling→left wall→floor. Only the floor-to-wall corners
        /// check sonicDuration; once it has run out, reaching one ends the loop with
        /// BangAgainstWall.
        /// </summary>
        private void CalculateSonicMovement()
        {
            if (gatoPosition == GatoPosition.ON_GROUND)//regra no chão
            {
                Position.Y = GROUND_Y;
                switch (gatoDirection) //regras chao
                {
                    case GatoDirection.CLOCKWISE: //sentido horario mexe pra direita
                        Velocity.X = SONIC_VELOCITY + aditionalSonicVelocity;
                        Velocity.Y = 0;

                        //verifica se chegou na parede da direita
                        if (collisionBounds.Right >= (RIGHT_WALL_X - 3))
                        {
                            if (sonicDuration <= 0)
                            {
                                BangAgainstWall();
                            }
                            else
                            {
                                Position.Y = (GROUND_Y - (collisionBounds.Width / 2));
                                gatoPosition = GatoPosition.RIGHT_WALL;
                            }
                            
                        }


                        break;

                    case GatoDirection.ANTICLOCKWISE: ///sentido anti-horario mexe pra esquerda
                        Velocity.X = -(SONIC_VELOCITY + aditionalSonicVelocity);
                        Velocity.Y = 0;

                        //verifica se chegou na parede da esquerda
                        if (collisionBounds.Left <= (LEFT_WALL_X + 3))
                        {
                            if (sonicDuration <= 0)
                            {
                                BangAgainstWall();
                            }
                            else
                            {
                                Position.Y = (GROUND_Y - (collisionBounds.Width / 2));
                                gatoPosition = GatoPosition.LEFT_WALL; 
                            }
                            
                        }

                        break;
                }
            }
            else if (gatoPosition == GatoPosition.RIGHT_WALL)//regra direita
            {
                switch (gatoDirection) //regras parede
                {
                    case GatoDirection.CLOCKWISE: //sentido horario mexe pra cima
                        Velocity.X = 0;
                        Velocity.Y = -(SONIC_VELOCITY + aditionalSonicVelocity);

                        //verifica se chegou no teto
                        if (collisionBounds.Top <= (CEALING_Y + 3))
                        {
                            gatoPosition = GatoPosition.ON_CEALING;

                            Position.X = RIGHT_WALL_X - collisionBounds.Width / 2;
                        }

                        break;

                    case GatoDirection.ANTICLOCKWISE: ///sentido anti-horario mexe pra baixo
                        Velocity.X = 0;
                        Velocity.Y = (SONIC_VELOCITY + aditionalSonicVelocity);

                        //verifica se chegou no chao
                        if (collisionBounds.Bottom >= (GROUND_Y - 3))
                        {
                            Position.X = RIGHT_WALL_X - collisionBounds.Width / 2;

                            gatoPosition = GatoPosition.ON_GROUND;

                        }

                        break;
                }
            }
            else if (gatoPosition == GatoPosition.ON_CEALING)
            {
                switch (gatoDirection) //regras teto
                {
                    case GatoDirection.CLOCKWISE: //sentido horario mexe pra esquerda
                        Velocity.X = -(SONIC_VELOCITY + aditionalSonicVelocity);
                        Velocity.Y = 0;

                        //verifica se chegou na esquerda
                        if (collisionBounds.Left <= LEFT_WALL_X + 3)
                        {
                            Position.Y = CEALING_Y + collisionBounds.Width / 2;
                            gatoPosition = GatoPosition.LEFT_WALL;
                        }

                        break;

                    case GatoDirection.ANTICLOCKWISE: ///sentido anti-horario mexe pra direita
                        Velocity.X = (SONIC_VELOCITY + aditionalSonicVelocity);
                        Velocity.Y = 0;

                        //verifica se chegou na direita
                        if (collisionBounds.Right >= (RIGHT_WALL_X - 3))
                        {
                            Position.Y = CEALING_Y + collisionBounds.Width / 2;
                            gatoPosition = GatoPosition.RIGHT_WALL;
                        }

                        break;
                }
            }
            else if (gatoPosition == GatoPosition.LEFT_WALL) //regra esquerda
            {
                switch (gatoDirection) //regras parede
                {
                    case GatoDirection.CLOCKWISE: //sentido horario mexe pra baixo
                        Velocity.X = 0;
                        Velocity.Y = (SONIC_VELOCITY + aditionalSonicVelocity);

                        //verifica se chegou no chao
                        if (collisionBounds.Bottom >= (GROUND_Y - 3))
                        {
                            gatoPosition = GatoPosition.ON_GROUND;

                            Position.X = LEFT_WALL_X + collisionBounds.Width / 2;
                        }

                        break;

                    case GatoDirection.ANTICLOCKWISE: ///sentido anti-horario mexe pra cima
                        Velocity.X = 0;
                        Velocity.Y = -(SONIC_VELOCITY + aditionalSonicVelocity);

                        //verifica se chegou no teto
                        if (collisionBounds.Top <= (CEALING_Y + 3))
                        {
                            gatoPosition = GatoPosition.ON_CEALING;

                            Position.X = LEFT_WALL_X + collisionBounds.Width / 2;

                        }

                        break;
                }
            }
        }

        /// <summary>
        /// Knocks the cat back off the wall: -9 vertical speed and the horizontal speed reversed at
        /// 45%, so at the maximum 22 it leaves at -9.9. It becomes MID_AIR, animation speed returns
        /// to 1, the camera shakes harder, and an impact effect appears on the wall it was heading
        /// for.
        /// </summary>
        private void BangAgainstWall()
        {
            spinningLikeSonic = false;
            SoundManager.PlaySceneSoundFX("Gatoso Parede");
            Velocity.Y = -9;
            Velocity.X *= -0.45f;

            gatoPosition = GatoPosition.MID_AIR;
            animation.Speed = 1;

            Sandbox.Self.cameraManager.ShakeCamera(12, 4, true); //shake de 12fps para 4px horizontalmente

            if (gatoDirection == GatoDirection.CLOCKWISE)
            {
                CreateBounceAnimationParticle(GatoPosition.RIGHT_WALL);
            }else if(gatoDirection == GatoDirection.ANTICLOCKWISE)
            {
                CreateBounceAnimationParticle(GatoPosition.LEFT_WALL);
            }
        }

        /// <summary>
        /// Runs every frame of the fall and waits for a tile 1 px below the box; then it stops the
        /// sound and the cat, sets it on the floor in breath_idle and blocks counters for 120
        /// frames at half health or below, 80 otherwise.
        /// </summary>
        private void EndSonic()
        {
            bool terrainBelow = Sandbox.Self.PointCast(new Point(collisionBounds.Center.X, collisionBounds.Bottom + 1));
            if (terrainBelow)
            {
                if (!SoundManager.ChannellStopped(sonicSoundChannel))
                {
                    sonicSoundChannel.stop();
                }

                Velocity = Vector2.Zero;
                ChangeState("breath_idle");
                gatoPosition = GatoPosition.ON_GROUND;
                cantCounterTime = IsPissed ? 120 : 80;
            }            
        }

        /// <summary>
        /// Zeroes velocity every frame so the posed states do not drift.
        /// </summary>
        private void UpdateIdleCutscene()
        {
            Velocity = Vector2.Zero;
        }

        /// <summary>
        /// Checked each Update: once HP is zero or less and deathDelay has run down, it stops the
        /// stage timer, hands this instance to the death cutscene and triggers it once. With
        /// deathDelay 0 that happens on the first frame HP is gone.
        /// </summary>
        private void VerifyDeath()
        {
            if (triggeredDeathCutscene)
            {
                return;
            }
            if (HP <= 0)
            {
                if (deathDelay-- <= 0)
                {
                    src.Engine.StageTimeCounter.StopTime(); //usado para remover o contador do som de morte do Cooldown durante a cutscene
                    CutScene93MorteGatoso.gatoso = this;
                    CutSceneManager.TriggerCutscene("CutScene93MorteGatoso", Rectangle.Empty);
                    triggeredDeathCutscene = true;
                }
            }
        }

        private void UpdateDeath()
        {
            
        }
        /// <summary>
        /// After derrotado the cat rests in gato_idle, which does nothing further.
        /// </summary>
        private void OnFinishDeath()
        {
            ChangeState("gato_idle");
        }

        private void UpdateGatoIdle()
        {
            
        }

        private void OnFinishGatoIdle()
        {
            
        }

        /// <summary>
        /// Begins a 70–120 frame rest: stops the cat and any spin sound, plays Breath, and
        /// re-detects the surface with the same probe order as OnStartLanding.
        /// </summary>
        private void OnStartBreathIdle()
        {
            Velocity = Vector2.Zero;

            breathDuration = RNG.NextInt(70, 120);

            if (!SoundManager.ChannellStopped(puloChannel))
            {
                puloChannel.stop();
            }
            SoundManager.PlaySound("Breath", false, ChannelGroupManager.SceneFX);

            if (Sandbox.Self.PointCast(new Point(collisionBounds.Center.X, collisionBounds.Bottom + 1)))
            {
                gatoPosition = GatoPosition.ON_GROUND;
            }
            else if (Sandbox.Self.PointCast(new Point(collisionBounds.Center.X, collisionBounds.Top - 1)))
            {
                gatoPosition = GatoPosition.ON_CEALING;
            }
            else if (Sandbox.Self.PointCast(new Point(collisionBounds.Left - 1, collisionBounds.Center.Y)))
            {
                gatoPosition = GatoPosition.LEFT_WALL;
            }
            else if (Sandbox.Self.PointCast(new Point(collisionBounds.Right + 1, collisionBounds.Center.Y)))
            {
                gatoPosition = GatoPosition.RIGHT_WALL;
            }
        }

        /// <summary>
        /// Post-decrement test, so a duration of N gives N+1 frames of rest.
        /// </summary>
        private void UpdateBreathIdle()
        {
            if (breathDuration-- <= 0)
            {
                ChangeState("breath_recover");
            }
        }

        private void UpdateBreathRecover()
        {
            
        }

        /// <summary>
        /// Recovery always leads into a dodge, which in turn returns to moonwalk.
        /// </summary>
        private void OnFinishBreathRecover()
        {
            ChangeState("dodge");
        }

        /// <summary>
        /// Slides 4 units per frame for 20–30 frames. On floor or ceiling it moves horizontally,
        /// away from a wall within 160 px or at random, and sets gatoDirection to the moonwalk
        /// direction matching that motion (floor +X is ANTICLOCKWISE, ceiling +X is CLOCKWISE), so
        /// the following moonwalk carries on the same way. On a wall it slides down, picking the
        /// direction that walks down that wall.
        /// </summary>
        private void OnStartDodge()
        {
            dodgeDuration = RNG.NextInt(20, 30);
            tazChannel = SoundManager.PlaySound("Taz", false, ChannelGroupManager.SceneFX);

            if (gatoPosition == GatoPosition.ON_GROUND || gatoPosition == GatoPosition.ON_CEALING)
            {
                //dodge pro lado oposto, ou se tiver em uma das paredes, so pro lado contrario
                if (Position.X > RIGHT_WALL_X - (SIZE_OF_ROOM / 4))
                {
                    Velocity.X = -4;
                }else if(Position.X < LEFT_WALL_X + (SIZE_OF_ROOM / 4))
                {
                    Velocity.X = 4;
                }
                else if (RNG.NextBool(0.5f))
                {
                    Velocity.X = -4;
                }
                else
                {
                    Velocity.X = 4;
                }

                if (gatoPosition == GatoPosition.ON_CEALING)
                {
                    gatoDirection = Velocity.X > 0 ? GatoDirection.CLOCKWISE : GatoDirection.ANTICLOCKWISE;
                }
                else
                {
                    gatoDirection = Velocity.X > 0 ? GatoDirection.ANTICLOCKWISE : GatoDirection.CLOCKWISE;
                }
            }
            else
            {
                Velocity.Y = 4;

                if (gatoPosition == GatoPosition.LEFT_WALL)
                {
                    gatoDirection = GatoDirection.ANTICLOCKWISE;
                }
                else
                {
                    gatoDirection = GatoDirection.CLOCKWISE;
                }
            }
        }

        /// <summary>
        /// Post-decrement test; when the slide ends moonwalk resumes and the Taz sound is stopped.
        /// </summary>
        private void UpdateDodge()
        {
            if (dodgeDuration-- <= 0)
            {
                ChangeState("moonwalk");
                tazChannel.stop();
            }
        }

        /// <summary>
        /// Every tile collision reaches BounceAction after the base handling; BounceAction ignores
        /// it outside the air-spin states.
        /// </summary>
        public override void OnCollide(Tile tile)
        {
            base.OnCollide(tile);

            BounceAction();
        }

        /// <summary>
        /// Eases alpha 9% of the way toward 2.1 each frame while the fight is on and HP remains,
        /// otherwise toward 0. From 0 the first frame gives 0.189 and the second about 0.361.
        /// </summary>
        private void VerifyHPBarAlpha()
        {
            if (fightStarted && HP > 0)
            {
                bossHealthBar.alphaControl = MathHelper.Lerp(bossHealthBar.alphaControl, 2.1f, 0.09f);
            }
            else
            {
                bossHealthBar.alphaControl = MathHelper.Lerp(bossHealthBar.alphaControl, 0f, 0.09f);
            }
        }

        /// <summary>
        /// Runs last in Update, after base physics, and re-pins the cat onto its surface: rotation
        /// 0, 90, 270 or 180 degrees for floor, left wall, right wall and ceiling, gravity on only
        /// on the floor, and the touching coordinate snapped to its line. MID_AIR only turns
        /// gravity off.
        /// </summary>
        private void validateGatoPositionAndRotation() //se ele tiver parado, mantem a posição dele (tremelicin de gato ne chao)
        {
            switch (gatoPosition)
            {
                case GatoPosition.ON_GROUND:
                    animation.Rotation = 0;
                    ApplyGravity = true;
                    Position.Y = GROUND_Y;

                    break;
                case GatoPosition.LEFT_WALL:
                    animation.Rotation = MathHelper.ToRadians(90);
                    ApplyGravity = false;
                    Position.X = LEFT_WALL_X + 1;
                    break;
                case GatoPosition.RIGHT_WALL:
                    animation.Rotation = MathHelper.ToRadians(270);
                    ApplyGravity = false;
                    Position.X = RIGHT_WALL_X - 1;
                    break;
                case GatoPosition.ON_CEALING:
                    animation.Rotation = MathHelper.ToRadians(180);
                    ApplyGravity = false;
                    Position.Y = CEALING_Y;
                    break;
                case GatoPosition.MID_AIR:
                    ApplyGravity = false;
                    break;
            }
        }

        /// <summary>
        /// Syncs the animator to Position and takes the collision_bound rectangle from it; before
        /// the animator has frame data the previous bounds are kept.
        /// </summary>
        public override void CalculateCollisionBounds()
        {
            animation.Position = Position;

            if(animation.FrameData == null)
            {
                return;
            }

            collisionBounds = animation.GetRectangle("collision_bound");
        }
        /// <summary>
        /// Order matters: sync the animator, reset the bounce guard, fade the bar, advance the
        /// animation (which may fire callbacks and change state), check death, tick the counter
        /// timers down to -1, test the hurt box, run the base update, then steer the camera, test
        /// extra hitboxes and finally snap onto the surface.
        /// </summary>
        public override void Update(GameTime gameTime)
        {
            animation.Position = Position;

            // Reset every frame so BounceAction can react once in this frame.
            bouncedThatFrame = false;

            VerifyHPBarAlpha();

            animation.Update(gameTime.ElapsedGameTime.Milliseconds);

            VerifyDeath();

            if (counterCooldown >= 0)
            {
                counterCooldown--;
            }
            if (cantCounterTime >= 0)
            {
                cantCounterTime--;
            }
            

            VerifyHurtHero();

            base.Update(gameTime);

            ControlCamera();

            VerifyAditionalHitboxes();

            validateGatoPositionAndRotation();
        }

        /// <summary>
        /// Tests the animation's extra hitbox rectangle against each of the hero's sword boxes and
        /// calls Hurt with an invulTime of 10; when Hurt accepts, a damage particle appears at the
        /// centre of the overlap. An empty rectangle means this frame has no extra hitbox.
        /// </summary>
        private void VerifyAditionalHitboxes()
        {
            var hitbox = animation.GetRectangle("hitbox");
            if (hitbox == Rectangle.Empty)
            {
                return;
            }
            foreach (var swordBox in Sandbox.Self.hero.swordBounds)
            {
                if (swordBox.Intersects(hitbox))
                {
                    if (Hurt(1, 10))
                    {
                        var dmg = Rectangle.Intersect(hitbox, swordBox);
                        Sandbox.Self.particleLayers[3].AddSimpleParticle(new Particle(Loader.LoadTexture("Particles/dano", Loader.ContentGroup.LEVEL), dmg.Center.ToVector2()) { alphaDecay = 0.1f });
                    }
                }
            }
        }

        private void DebugAnimationVar(string varName)
        {
            bool boolValue = animation.FrameData.AnimationVars.ContainsKey(varName);
        }


        /// <summary>
        /// While the fight is on, centres the camera and eases it 14% per frame toward a point 40%
        /// of the way from the hero to the cat horizontally, at the hero's height. Example: hero X
        /// 8700 and cat X 9000 give a target X of 8820.
        /// </summary>
        private void ControlCamera()
        {
            if (!fightStarted)
            {
                return;
            }
            Sandbox.Self.cameraManager.overrideHorizontalState = CameraManager.HorizontalState.CENTERED;

            Sandbox.Self.camera.OverridePosition(Vector2.Lerp(Sandbox.Self.camera.position, Vector2.Lerp(Sandbox.Self.hero.Position, new Vector2(Position.X, Sandbox.Self.hero.Position.Y), 0.4f), 0.14f));           
        }

        /// <summary>
        /// Skips killed objects, truncates Y to a whole pixel while on the ground, and draws
        /// through the tint shader while tintTimer is positive; each accepted hit sets it to 5.
        /// </summary>
        public override void Draw(SpriteBatch spriteBatch)
        {
            if (kill)
                return;

            if (OnGround)
            {
                Position.Y = (int)Position.Y;
            }

            animation.Position = Position;

            effectList.Clear();

            if (tintTimer > 0)
            {
                _tintEffectColor.SetValue(Color.White.ToVector4());
                effectList.Add(ShaderManager.tintEffect);
            }

            animation.DrawShaded(effectList, spriteBatch, Color.White);

            if (HeroGame.DrawDebug)
            {
                collisionBounds.DrawRectangle(spriteBatch, Color.Red * 0.5f);
                collisionBounds.DrawRectangle(spriteBatch, Color.LightSeaGreen * 0.8f);
                new Rectangle(Position.intX(), Position.intY(), 2, 2).DrawRectangle(spriteBatch, Color.Red * 0.8f);           
            }
                
        }

        /// <summary>
        /// Refuses damage while invulnerable, when the hit starts a counter, or when the animation
        /// marks the frame with inInvul set to 1; the last two refusals still set invulTime. An
        /// accepted hit always costs exactly 1 HP whatever damage was passed, starts the tint and
        /// then goes through the base Hurt.
        /// </summary>
        public override bool Hurt(int damage, int invulTime = 0)
        {
            if (this.invulTime > 0)
            {
                return false;
            }
            if(VerifyCounter())
            {
                this.invulTime = invulTime;
                return false;
            }

            if (animation.FrameData.AnimationVars.ContainsKey("inInvul") && animation.FrameData.AnimationVars["inInvul"].StringValue == "1")
            {
                this.invulTime = invulTime;
                return false;
            }

            damage = 1;

            HP -= damage;

            this.invulTime = invulTime;
            tintTimer = 5;

            return base.Hurt(damage, invulTime);
        }

        /// <summary>
        /// Rectangle named hurt in the current animation frame, re-read every Update.
        /// </summary>
        private Rectangle hurtBounds = new Rectangle();

        /// <summary>
        /// Hurts the hero for 4 whenever the hurt rectangle overlaps the hero's bounds, in any
        /// state, and marks the next counter to end in a dodge.
        /// </summary>
        private void VerifyHurtHero()
        {
            hurtBounds = animation.GetRectangle("hurt"); 

            if (hurtBounds.Intersects(Sandbox.Self.hero.collisionBounds))
            {
                float critChance = 1;

                willDodgeAfterCounter = true; //dps do hit k o hero pula pro bem longe

                bool dmg = Sandbox.Self.hero.Hurt(4, hurtBounds, true, false, critChance, "");
            }
        }

        /// <summary>
        /// Defeat leaves no drop.
        /// </summary>
        public override string CalculateDrops()
        {
            return "NoDrop";
        }

        #region Boss Methods And Variables
        /// <summary>
        /// Sense of travel round the arena; the per-surface mapping to velocity is in
        /// CalculateMoonwalkMovement and CalculateSonicMovement.
        /// </summary>
        public enum GatoDirection
        {
            CLOCKWISE,
            ANTICLOCKWISE
        }

        /// <summary>
        /// The first four are the arena's sides; MID_AIR covers spins and the fall after a sonic.
        /// </summary>
        public enum GatoPosition
        {
            ON_GROUND,
            LEFT_WALL,
            RIGHT_WALL,
            ON_CEALING,
            MID_AIR
        }

        /// <summary>
        /// Actions drawn by DecisionMaking; CAT_JUMP_1 and CAT_JUMP_2 carry separate weights for
        /// the same jump.
        /// </summary>
        public enum PostMoonwalkActions
        {
            CAT_JUMP_1,
            CAT_JUMP_2,
            JUST_STAY,
            MOONWALK_MORE,
            GARRADA,
            CHANGE_DIRECTION,
            SONIC,
            ANGRY_JUMP
        }

        /// <summary>
        /// With MAXHP 100 this holds at HP 50 or below; it adds ANGRY_JUMP to the draw, shortens
        /// the counter cooldown and allows counter dashes.
        /// </summary>
        public bool IsPissed
        {
            get { return HP <= MAXHP / 2; }
        }        

        /// <summary>
        /// Stored as the sign of the animator's X scale; setting it keeps the Y scale as it was.
        /// </summary>
        public bool flipHorizontal
        {
            get => animation.Scale.X == -1;
            set => animation.Scale = new Vector2(value ? -1 : 1, animation.Scale.Y);
        }
        public bool flipVertical
        {
            get => animation.Scale.Y == -1;
            set => animation.Scale = new Vector2(animation.Scale.X, value ? -1 : 1);
        }

        /// <summary>
        /// Health bar art supplied through IHealthBar.
        /// </summary>
        public Texture2D LoadHealthBarTexture()
        {
            return Loader.LoadTexture("Enemies/DLC_MORTOS/bossGatoJackson/HP_name_felinus", Loader.ContentGroup.LEVEL);
        }

        /// <summary>
        /// Float division, so 97 / 100 gives 0.97.
        /// </summary>
        public float GetHealthRatio()
        {
            return (float)HP / MAXHP;
        }

        /// <summary>
        /// 642 with the bounds above; the quarter and half values 160 and 321 come from unsigned
        /// integer division.
        /// </summary>
        private uint SIZE_OF_ROOM
        {
            get
            {
                return RIGHT_WALL_X - LEFT_WALL_X;
            }
        }

        /// <summary>
        /// 263 with the bounds above; half of it is 131.
        /// </summary>
        private uint VERTIAL_SIZE_OF_ROOM
        {
            get
            {
                return GROUND_Y - CEALING_Y;
            }
        }

        /// <summary>
        /// Created in the constructor and also held by the HUD's part list.
        /// </summary>
        private BossHealthBar bossHealthBar;
        /// <summary>
        /// Float, so IsPissed and GetHealthRatio compare and divide in floating point.
        /// </summary>
        private float MAXHP;


        #endregion
    }
}
