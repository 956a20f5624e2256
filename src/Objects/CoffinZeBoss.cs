/*
 * Runs a coffin-hopping boss fight: the boss stands at one of five coffin spots taken from the
 * scene's CoffinSpot objects, and a Spriter animation drives both its visuals and its state
 * machine. Each state name is also an animation name, so ChangeState swaps the per-frame update
 * method and starts the matching animation. The animation's start and finish callbacks then chain
 * the states together. From idle, a countdown triggers a weighted random choice among teleporting,
 * waiting, summoning small monsters, summoning zombies, a taunt state and bombing the coffin
 * nearest the hero. The weights shift after every pick and every hit taken. Update keeps the boss
 * pinned to its current spot, checks contact damage against the hero and tracks death and the
 * health bar's fade.
 */
namespace MelneTia.Objects
{
    using MelneTia.Engine;
    using MelneTia.Engine.Core;
    using MelneTia.HUD;
    using MelneTia.Objects.Bosses;
    using MelneTia.Objects.Enemies;
    using MelneTia.Scenes;
    using MelneTia.src.Engine;
    using FMOD;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;
    using SpriterDotNet;
    using SpriterDotNet.MonoGame;
    using SpriterDotNet.MonoGame.Sprites;
    using SpriterDotNet.Providers;
    using System.Collections.Generic;
    using System.IO;

    /// <summary>
    /// Boss enemy that also feeds the boss health bar through IHealthBar; HP and MAXHP together
    /// drive both the bar and the low-health behaviour.
    /// </summary>
    internal class CoffinZeBoss : Enemy, IHealthBar
    {
        /// <summary>
        /// Action names as stated; the weighted picker draws from these, and each case maps to its
        /// own starter method.
        /// </summary>
        public enum CoffinZeActions
        {
            TELEPORT,
            JUST_STAY,
            SUMMON_SMALL_MONSTER,
            RISADA,
            INVOCANDO_ZOMBIES,
            INVOCANDO_BOMBA
        }

        /// <summary>
        /// Rotation order for small summons is fixed in CreateSmallMonster: BEE leads to BAT, BAT
        /// to MIMIC, MIMIC back to BEE.
        /// </summary>
        public enum SmallSummons
        {
            BAT,
            MIMIC,
            BEE
        }

        /// <summary>
        /// Every enemy this boss spawns; killed ones are dropped each Update, and the count caps
        /// the RISADA weight.
        /// </summary>
        public List<Enemy> summonedEnemies;
        public CoffinManager coffinManager;

        /// <summary>
        /// Spot the boss is drawn at; VerifyPosition snaps Position back to it every frame.
        /// </summary>
        public CoffinManager.CoffinSpotID currentSpot;

        /// <summary>
        /// Starts as BEE so that the first small summon comes out as BAT.
        /// </summary>
        private SmallSummons lastSummonedSmallSummon = SmallSummons.BEE;

        private int teleportWeight;
        private int justStayWeight;
        private int summonSmallMonsterWeight;
        private int invocandoZombiesWeight;
        private int invocandoBombaWeight;

        private ShadedMonoGameAnimator animation;

        /// <summary>
        /// True at or below half health; with MAXHP 100 that means HP 50 or less. It adds an extra
        /// zombie, an extra teleport bomb and a shorter idle delay after a bomb cast.
        /// </summary>
        private bool isPissed { get { return HP <= MAXHP / 2f; } }

        private readonly List<Effect> effectList = new List<Effect>();

        private Vector2 storedHeroPosition;

        /// <summary>
        /// Idle countdown in update ticks; DecisionMaking post-decrements it and picks an action
        /// once the value tested is zero or below.
        /// </summary>
        private int timeToDecision;

        /// <summary>
        /// Added to each new idle countdown; it is set by the bomb cast and stays in effect until
        /// the next bomb cast changes it.
        /// </summary>
        private int timeToDecisionModifier;

        private CoffinManager.CoffinSpotID teleportDestination;

        /// <summary>
        /// Builds the coffin manager from the scene's CoffinSpot objects, indexed by their id, then
        /// places the boss at the MIDDLE spot. Each spot id must be 0 to 4, because the array holds
        /// five entries.
        /// </summary>
        public override void Initialize()
        {
            Velocity = Vector2.Zero;

            CoffinSpot[] results = new CoffinSpot[5];

            List<CoffinSpot> spots = Sandbox.Self.GetObjects<CoffinSpot>();

            foreach (CoffinSpot obj in spots)
            {
                results[obj.id] = obj;
            }

            this.coffinManager = new CoffinManager(results);

            this.currentSpot = CoffinManager.CoffinSpotID.MIDDLE;

            Position = this.coffinManager.GetAnimationPosition(this.currentSpot);

            base.Initialize();
        }

        private bool summonedSmallMonster;

        /// <summary>
        /// Loads the Spriter project and its textures and sounds, registers one update method per
        /// animation-named state, and wires the start and finish callbacks that move the boss from
        /// state to state. Physics is off because the boss is positioned only by its coffin spot.
        /// The health bar is added to the HUD with alpha 0, so it stays hidden until fightStarted
        /// fades it in.
        /// </summary>
        public CoffinZeBoss() : base(null, null)
        {
            _tintEffectColor = ShaderManager.tintEffect.Parameters["tintColor"];
            StreamReader reader = new StreamReader("Content/Enemies/DLC_MORTOS/CoffinZe/zedocaixao.scml");

            Spriter spriter = SpriterReader.Default.Read(reader.ReadToEnd());

            var providerFactory = new DefaultProviderFactory<ISprite, string>(new Config());

            RegisterTextures(spriter, "Enemies/DLC_MORTOS/CoffinZe", providerFactory);

            // The first entity in the Spriter file is the boss; the animator draws its sprites and
            // sounds through the factory filled by RegisterTextures.
            this.animation = new ShadedMonoGameAnimator(spriter.Entities[0], providerFactory);

            this.animation.Position = this.Position;

            // The state keys must match animation names exactly, because ChangeState plays the
            // animation with the same name as the state.
            AddState("no_caixao", UpdateOnCoffin);
            AddState("entrando_caixao", UpdateOnCoffin);
            AddState("saindo_caixao", UpdateOnCoffin);
            AddState("introducao", UpdateIntroduction);
            AddState("idle", UpdateIdle);
            AddState("teleport_entrando", UpdateTeleportIn);
            AddState("teleport_no_caixao", UpdateTeleportIdle);
            AddState("teleport_saindo", UpdateTeleportOut);
            AddState("atirando_morcego", UpdateSummonSmallMonster);
            AddState("rindo", UpdateRisada);
            AddState("invocando_zombies", UpdateInvocandoZumbies);
            AddState("invocando_bombas", UpdateInvocandoBombas);
            AddState("derrotado", () => { });
            AddState("derrotado_idle", () => { });
            AddState("falando", () => { });
            AddState("falando_idle", () => { });

            this.animation.AddStartCallback("introducao", OnStartIntroduction);
            this.animation.AddStartCallback("idle", OnStartIdle);
            this.animation.AddStartCallback("teleport_entrando", OnStartTeleportIn);
            this.animation.AddStartCallback("teleport_no_caixao", OnStartTeleportIdle);
            this.animation.AddStartCallback("teleport_saindo", OnStartTeleportOut);
            this.animation.AddStartCallback("rindo", OnStartRisada);
            this.animation.AddStartCallback("invocando_zombies", OnStartInvocandoZumbies);
            this.animation.AddStartCallback("invocando_bombas", OnStartInvocandoBombas);

            // Finish callbacks return each one-shot action to idle; the defeat animation ends in
            // its looping variant instead.
            this.animation.AddFinishCallback("introducao", OnFinishIntroduction);
            this.animation.AddFinishCallback("teleport_entrando", OnFinishTeleportIn);
            this.animation.AddFinishCallback("teleport_saindo", OnFinishTeleportOut);
            this.animation.AddFinishCallback("atirando_morcego", OnFinishSummonSmallMonster);
            this.animation.AddFinishCallback("invocando_zombies", OnFinishInvocandoZumbies);
            this.animation.AddFinishCallback("rindo", OnFinishRisada);
            this.animation.AddFinishCallback("invocando_bombas", OnFinishInvocandoBombas);
            this.animation.AddFinishCallback("derrotado", () => { ChangeState("derrotado_idle"); });
            this.animation.AddFinishCallback("entrando_caixao", () => { ChangeState("no_caixao"); });
            this.animation.AddFinishCallback("saindo_caixao", () => { ChangeState("idle"); });

            // The boss begins inside its coffin, and UpdateOnCoffin does nothing, so leaving this
            // state depends on outside code.
            ChangeState("no_caixao");

            this.collidesWithSolid = false;
            this.ignoresSemiSolid = true;
            this.ApplyGravity = false;
            this.Velocity = Vector2.Zero;
            this.isSolid = false;

            this.summonedEnemies = new List<Enemy>();
            this.lastSummonedSmallSummon = SmallSummons.BEE;

            this.SetInitialWeights();

            this.HP = 97;
            this.MAXHP = 100;
            this.bossHealthBar = new BossHealthBar(this);
            Sandbox.Self.hud.hudParts.Add(this.bossHealthBar);

            this.bossHealthBar.alphaControl = 0f;

        }

        /// <summary>
        /// Starting weights favour teleporting heavily; both zombie and bomb weights start at 0.
        /// Weights can go negative after BalanceWeights resets them.
        /// </summary>
        private void SetInitialWeights()
        {
            teleportWeight = 15;
            justStayWeight = -1;
            summonSmallMonsterWeight = 1;
            invocandoZombiesWeight = 0;
            invocandoBombaWeight = 0;
        }

        /// <summary>
        /// Raises every action's weight by one, then resets the weight of the action just picked.
        /// Example from the starting weights (teleport 15, stay -1, small 1, zombies 0, bomb 0):
        /// picking TELEPORT gives teleport -1, stay 0, small 2, zombies 1, bomb 1. RISADA has no
        /// stored weight, because its weight comes from the summon count.
        /// </summary>
        private void BalanceWeights(CoffinZeActions result)
        {
            justStayWeight++;
            teleportWeight++;
            summonSmallMonsterWeight++;
            invocandoZombiesWeight++;
            invocandoBombaWeight++;

            switch (result)
            {
                case CoffinZeActions.RISADA:
                    break;
                case CoffinZeActions.JUST_STAY:
                    justStayWeight = -3;
                    break;
                case CoffinZeActions.TELEPORT:
                    teleportWeight = -1;
                    break;
                case CoffinZeActions.SUMMON_SMALL_MONSTER:
                    summonSmallMonsterWeight = 1;
                    break;
                case CoffinZeActions.INVOCANDO_ZOMBIES:
                    invocandoZombiesWeight = -4;
                    break;
                case CoffinZeActions.INVOCANDO_BOMBA:
                    this.invocandoBombaWeight = 2;
                    break;
            }
        }

        public bool fightStarted = false;

        /// <summary>
        /// Eases the bar's alpha 9% of the way toward 2.1 while the fight runs and the boss lives,
        /// and toward 0 otherwise. Aiming past 1 makes the bar reach full opacity sooner.
        /// </summary>
        private void VerifyHPBarAlpha()
        {
            if (this.fightStarted && this.HP > 0)
            {
                this.bossHealthBar.alphaControl = MathHelper.Lerp(this.bossHealthBar.alphaControl, 2.1f, 0.09f);
            }
            else
            {
                this.bossHealthBar.alphaControl = MathHelper.Lerp(this.bossHealthBar.alphaControl, 0f, 0.09f);
            }
        }

        /// <summary>
        /// Walks every file in the Spriter project. Sound entries are created from a .wav under
        /// Content and registered by file name. Image entries are loaded as level-group textures,
        /// and any texture that comes back null is skipped, so that part simply draws nothing.
        /// </summary>
        private void RegisterTextures(@Spriter spriter, string spriterName,
            DefaultProviderFactory<ISprite, string> providerFactory)
        {
            foreach (SpriterFolder folder in spriter.Folders)
            {
                foreach (SpriterFile file in folder.Files)
                {
                    if (file.Type == SpriterFileType.Sound)
                    {
                        var path = "Content/" + FormatPath(folder, file, spriterName) + ".wav";
                        Sound sound = SoundManager.CreateSound(file.Name, path, MODE.LOOP_OFF | MODE._2D);
                        providerFactory.SetSound(spriter, folder, file, file.Name);

                        continue;
                    }

                    var filePath = FormatPath(folder, file, spriterName);

                    Texture2D texture = null;

                    texture = (Texture2D)Loader.Load<Texture2D>(filePath, Loader.ContentGroup.LEVEL);

                    if (texture != null)
                    {
                        var sprite = new TextureSprite(texture);

                        providerFactory.SetSprite(spriter, folder, file, sprite);
                    }
                }
            }
        }

        /// <summary>
        /// Builds a content path without the file extension. Example: spriterName
        /// "Enemies/DLC_MORTOS/CoffinZe", folder "arm" and file "hand.png" give
        /// "Enemies/DLC_MORTOS/CoffinZe/arm/hand". If the folder name is empty, the middle segment
        /// is dropped.
        /// </summary>
        private string FormatPath(SpriterFolder folder, SpriterFile file, string spriterName)
        {
            string fileName = Path.GetFileNameWithoutExtension(file.Name);

            return string.IsNullOrEmpty(folder.Name) ?
                string.Format("{0}/{1}", spriterName, fileName) :
                string.Format("{0}/{1}/{2}", spriterName, folder.Name, fileName);
        }

        /// <summary>
        /// Replaces the scene music with the boss theme on the same channel group.
        /// </summary>
        public void InitMusic()
        {
            ChannelGroupManager.SceneMusic.stop();
            SoundManager.CreateSound("bossTheme", "Content/Music/All/boss.ogg", MODE.LOOP_NORMAL | MODE._2D);
            // After the first pass, playback loops between 14.4 s and 52.8 s.
            SoundManager.soundList["bossTheme"].setLoopPoints(14400, TIMEUNIT.MS, 52800, TIMEUNIT.MS);
            bossMusic = SoundManager.PlaySound("bossTheme", false, ChannelGroupManager.SceneMusic);
        }

        public Channel bossMusic;

        /// <summary>
        /// Replaces the base version so that a state switch also plays the animation with the same
        /// name, which in turn fires that animation's start callback. Pass changeAnimation false to
        /// switch logic while keeping the current animation. An unknown state name throws from the
        /// dictionary lookup.
        /// </summary>
        public override void ChangeState(string state, bool changeAnimation = true)
        {
            currentState = states[state];

            if (changeAnimation)
            {
                animation.Play(state);
            }

            this.stateChanged = true;
        }

        public bool IsDead()
        {
            return this.kill;
        }

        private void UpdateOnCoffin()
        {
        }

        private void OnStartIntroduction()
        {

        }

        /// <summary>
        /// While the intro animation plays, each frame it reads the "CanSummonCoffins" animation
        /// variable. Any value other than the text "null" is parsed as a spot id, and that coffin
        /// is closed, so the value must be an integer 0 to 4 or int.Parse throws.
        /// </summary>
        private void UpdateIntroduction()
        {
            const string varName = "CanSummonCoffins";

            if (this.animation.FrameData.AnimationVars.ContainsKey(varName))
            {
                string value = this.animation.FrameData.AnimationVars[varName].StringValue;

                if (value != "null")
                {
                    this.coffinManager.CloseOne((CoffinManager.CoffinSpotID)int.Parse(value), true);
                }
            }
        }

        private void OnFinishIntroduction()
        {
            ChangeState("idle");
        }

        /// <summary>
        /// Each entry into idle draws a fresh countdown plus the current modifier; with the -30
        /// bomb modifier the countdown can reach zero or less and decide on the next tick.
        /// </summary>
        private void OnStartIdle()
        {
            this.timeToDecision = RNG.NextInt(30, 60) + timeToDecisionModifier;
        }

        private void UpdateIdle()
        {
            DecisionMaking();
        }

        /// <summary>
        /// Runs only while the boss lives. When the countdown expires, it lists each action with
        /// its current weight. The RISADA weight equals the number of living summons, capped at 3.
        /// The bomb option is offered only when the hero is near a coffin, and that check also
        /// stores which coffin will explode. After the weighted pick, the weights are rebalanced
        /// before the chosen action starts, so the next decision already sees the new weights.
        /// </summary>
        private void DecisionMaking()
        {
            if (this.HP <= 0)
            {
                return;
            }

            if (this.timeToDecision-- <= 0)
            {
                List<int> weights = new List<int>();
                List<CoffinZeActions> options = new List<CoffinZeActions>();

                options.Add(CoffinZeActions.TELEPORT);
                weights.Add(this.teleportWeight);

                options.Add(CoffinZeActions.JUST_STAY);
                weights.Add(this.justStayWeight);

                options.Add(CoffinZeActions.SUMMON_SMALL_MONSTER);
                weights.Add(this.summonSmallMonsterWeight);
                
                options.Add(CoffinZeActions.RISADA);
                weights.Add(MathHelper.Min(this.summonedEnemies.Count, 3));

                options.Add(CoffinZeActions.INVOCANDO_ZOMBIES);
                weights.Add(this.invocandoZombiesWeight);

                if (CanInvocarBombas())
                {
                    options.Add(CoffinZeActions.INVOCANDO_BOMBA);
                    weights.Add(this.invocandoBombaWeight);
                }

                CoffinZeActions result = RNG.WeightedRandom(options, weights);

                BalanceWeights(result);

                switch (result)
                {
                    case CoffinZeActions.RISADA:
                        this.DaUmaRisadinha();
                        break;
                    case CoffinZeActions.JUST_STAY:
                        this.JustStay();
                        break;
                    case CoffinZeActions.TELEPORT:
                        this.Teleport();
                        break;
                    case CoffinZeActions.SUMMON_SMALL_MONSTER:
                        this.SummonSmallMonster();
                        break;
                    case CoffinZeActions.INVOCANDO_ZOMBIES:
                        this.InvocaZombies();
                        break;
                    case CoffinZeActions.INVOCANDO_BOMBA:
                        this.StartInvocandoBombasAnimation();
                        break;
                }
            }
        }

        /// <summary>
        /// Stays in idle and pushes the next decision back by a random extra delay.
        /// </summary>
        private void JustStay()
        {
            timeToDecision += RNG.NextInt(60, 90);
        }

        private void Teleport()
        {
            ChangeState("teleport_entrando");
        }

        private void OnStartTeleportIn()
        {
        }

        private void UpdateTeleportIn()
        {

        }

        private void OnFinishTeleportIn()
        {
            ChangeState("teleport_no_caixao");
        }

        public bool teleportDoorDetermined = false;
        public CoffinManager.CoffinSpotID determinedDestination = CoffinManager.CoffinSpotID.LEFT;

        /// <summary>
        /// Picks the coffin to reappear from among the closed ones. If none are closed, all but the
        /// current spot are closed first, so there is always a candidate. Outside code can force
        /// the destination through teleportDoorDetermined and determinedDestination. The one-off
        /// duration modifier is consumed here and reset to 0.
        /// </summary>
        private void OnStartTeleportIdle()
        {
            var closedDoorsIDs = this.coffinManager.GetClosedDoorsIDs();

            if (closedDoorsIDs.Count == 0)
            {
                this.coffinManager.CloseAllButOne(currentSpot);
                closedDoorsIDs = this.coffinManager.GetClosedDoorsIDs();
            }

            if (!this.teleportDoorDetermined)
            {
                this.teleportDestination = closedDoorsIDs.GetRandomElement(RNG.rand);
            }
            else
            {
                this.teleportDestination = this.determinedDestination;
            }

            this.teleportDuration = 50 + this.teleportDurationModifier;

            this.teleportDurationModifier = 0;
        }

        private int teleportDuration;

        public int teleportDurationModifier;

        /// <summary>
        /// The boss stays hidden for teleportDuration ticks; the default is 50.
        /// </summary>
        private void UpdateTeleportIdle()
        {
            if (this.teleportDuration-- <= 0)
                OnFinishTeleportIdle();
        }

        /// <summary>
        /// Opens the destination and starts the exit animation, closes the old spot, then moves the
        /// boss there. These steps finish before any bombs are placed, so the bomb draw sees the
        /// doors after the move. Below 75 HP one bomb goes into a random closed coffin, and at half
        /// health or less a second one follows. Example: at 60 HP one bomb is placed, at 40 HP two.
        /// </summary>
        private void OnFinishTeleportIdle()
        {
            this.coffinManager.OpenOne(this.teleportDestination);
            ChangeState("teleport_saindo");
            this.coffinManager.CloseOne(this.currentSpot);
            this.currentSpot = this.teleportDestination;
            if (HP > 0)
            {
                if (HP < 75)
                    this.AddBomb();

                if (this.isPissed)
                    this.AddBomb();
            }
        }

        /// <summary>
        /// Does nothing when no coffin is closed; otherwise it bombs one closed coffin chosen at
        /// random.
        /// </summary>
        private void AddBomb()
        {
            var closedDoors = this.coffinManager.GetClosedDoorsIDs();

            if (closedDoors.Count == 0)
                return;

            var destinationID = closedDoors.GetRandomElement(RNG.rand);
            
            this.coffinManager.BombCoffin(destinationID);
        }

        private void OnStartTeleportOut()
        {
        }

        private void UpdateTeleportOut()
        {

        }

        private void OnFinishTeleportOut()
        {
            ChangeState("idle");
        }

        /// <summary>
        /// Clears the flag so that the new summon animation can spawn exactly one monster.
        /// </summary>
        private void SummonSmallMonster()
        {
            ChangeState("atirando_morcego");
            this.summonedSmallMonster = false;
        }

        /// <summary>
        /// Spawns once, on the first frame where the animation exposes "summon_point"; the flag
        /// stops it from spawning again on later frames of the same animation.
        /// </summary>
        private void UpdateSummonSmallMonster()
        {
            if (this.summonedSmallMonster)
            {
                return;
            }

            if (this.animation.HasPoint("summon_point"))
            {
                this.CreateSmallMonster();

                this.summonedSmallMonster = true;
            }
        }

        private void OnFinishSummonSmallMonster()
        {
            ChangeState("idle");
        }

        /// <summary>
        /// Advances the rotation before spawning, so each call yields the next kind in the BAT,
        /// MIMIC, BEE cycle. Each spawn is added to the scene and to summonedEnemies, and NoDrop is
        /// set so it drops no loot.
        /// </summary>
        private void CreateSmallMonster()
        {
            Vector2 point = this.animation.GetPoint("summon_point");

            switch (this.lastSummonedSmallSummon)
            {
                case SmallSummons.BAT:
                    this.lastSummonedSmallSummon = SmallSummons.MIMIC;
                    break;
                case SmallSummons.MIMIC:
                    this.lastSummonedSmallSummon = SmallSummons.BEE;
                    break;
                case SmallSummons.BEE:
                    this.lastSummonedSmallSummon = SmallSummons.BAT;
                    break;
            }

            switch (this.lastSummonedSmallSummon)
            {
                case SmallSummons.BAT:
                    var bat = new Bat(point, false);
                    bat.ChangeState("fly");
                    bat.NoDrop = true;
                    Sandbox.Self.AddObject(bat);
                    this.summonedEnemies.Add(bat);
                    break;
                case SmallSummons.MIMIC:
                    var mimic = new Mimic(point, false);
                    mimic.ChangeState("idle");
                    mimic.HP = 4;
                    mimic.NoDrop = true;
                    Sandbox.Self.AddObject(mimic);
                    this.summonedEnemies.Add(mimic);
                    break;
                case SmallSummons.BEE:
                    var bee = new Bee("2672,752,576,320", point);
                    bee.NoDrop = true;
                    Sandbox.Self.AddObject(bee);
                    this.summonedEnemies.Add(bee);
                    break;
            }
        }

        private void DaUmaRisadinha()
        {
            ChangeState("rindo");
        }

        private int risadaTime;

        /// <summary>
        /// The taunt timer scales with the number of living summons; with no summons it is 0.
        /// </summary>
        private void OnStartRisada()
        {
            risadaTime = RNG.NextInt(30, 60) * this.summonedEnemies.Count;
        }

        private void UpdateRisada()
        {
        }

        private void OnFinishRisada()
        {
            ChangeState("idle");
        }

        private void InvocaZombies()
        {
            ChangeState("invocando_zombies");
        }

        /// <summary>
        /// Spawns 2 or more zombies, plus one at half health or less. Each zombie appears near a
        /// coffin spot chosen at random, lifted 16 pixels and shifted sideways by up to 60 pixels.
        /// Each gets 5 HP, no drop, and a random onScreenCounter, so the zombies do not all act in
        /// step.
        /// </summary>
        private void OnStartInvocandoZumbies()
        {
            int amount = RNG.NextInt(2, 4) + (this.isPissed ? 1 : 0);

            List<Vector2> positions = new List<Vector2>();

            // The five positions correspond to spot ids 0 to 4, the same range the coffin array
            // uses.
            for (int i = 0; i < 5; i++)
            {
                positions.Add(this.coffinManager.GetAnimationPosition((CoffinManager.CoffinSpotID)i));
            }

            for (int i = 0; i < amount; i++)
            {
                Vector2 pos = positions.TakeRandomElement(RNG.rand);

                pos.Y -= 16;

                pos.X = RNG.NextFloat(pos.X - 60, pos.X + 60);

                Zombie zombie = new Zombie();

                zombie.Position = pos;
                zombie.HP = 5;
                zombie.NoDrop = true;
                zombie.onScreenCounter = RNG.NextInt(40, 170);
                Sandbox.Self.AddObject(zombie);
                summonedEnemies.Add(zombie);
            }
        }

        private void UpdateInvocandoZumbies()
        {

        }

        private void OnFinishInvocandoZumbies()
        {
            ChangeState("idle");
        }

        /// <summary>
        /// Has a side effect: it records the coffin closest to the hero, which is the coffin
        /// UpdateInvocandoBombas later explodes. The bomb is allowed only when the hero is within
        /// 80 units of that coffin.
        /// </summary>
        private bool CanInvocarBombas()
        {
            float distance;
            this.coffinToExplode = this.coffinManager.GetClosestCoffinToHero(out distance);

            return distance < 80;
        }

        private void StartInvocandoBombasAnimation()
        {
            ChangeState("invocando_bombas");
        }

        /// <summary>
        /// At half health the next idle countdowns are 30 ticks shorter; otherwise the modifier
        /// goes back to 0. The coffin explodes 30 ticks into the cast.
        /// </summary>
        private void OnStartInvocandoBombas()
        {
            this.timeToDecisionModifier = this.isPissed ? - 30 : 0;
            this.timeToBomb = 30;
        }

        private CoffinSpot coffinToExplode;

        private int timeToBomb;

        private void UpdateInvocandoBombas()
        {
            // The exact equality test fires only once, on the tick the counter passes through
            // zero; later ticks leave it negative.
            if (this.timeToBomb-- == 0)
            {
                this.coffinToExplode.ChangeState("bomba");
            }
        }

        private void OnFinishInvocandoBombas()
        {
            ChangeState("idle");
        }

        /// <summary>
        /// Syncs the animator first so that the "hitbox" rectangle is read at the current position.
        /// Before the first frame exists, the previous bounds are kept.
        /// </summary>
        public override void CalculateCollisionBounds()
        {
            this.animation.Position = this.Position;

            if (this.animation.FrameData == null)
            {
                return;
            }

            this.collisionBounds = this.animation.GetRectangle("hitbox");
        }

        /// <summary>
        /// The animation is advanced before the contact and death checks, so those checks use the
        /// current frame's rectangles. VerifyPosition runs after base.Update, so any movement made
        /// there is undone and the boss stays pinned to its coffin spot.
        /// </summary>
        public override void Update(GameTime gameTime)
        {
            this.animation.Position = this.Position;
            this.animation.Update(gameTime.ElapsedGameTime.Milliseconds);

            this.VerifyHurtHero();

            this.VerifyDeath();

            this.VerifyHPBarAlpha();

            base.Update(gameTime);

            this.VerifyPosition();

            this.VerifySummonedEnemiesList();
        }

        private bool playedCutscene = false;

        /// <summary>
        /// Runs once per fight: it returns the boss to idle (where DecisionMaking no longer acts,
        /// because HP is 0 or less), stops the stage timer and starts the death cutscene.
        /// </summary>
        private void VerifyDeath()
        {
            if (this.HP <= 0 && !this.playedCutscene)
            {
                this.ChangeState("idle");
                StageTimeCounter.StopTime();
                CutSceneManager.TriggerCutscene("CutScene92MorteCoffinZe", Rectangle.Empty);
                this.playedCutscene = true;
            }
        }

        private void VerifySummonedEnemiesList()
        {
            for (int i = 0; i < this.summonedEnemies.Count; i++)
            {
                if (this.summonedEnemies[i].kill)
                {
                    this.summonedEnemies.RemoveAt(i);
                }
            }
        }

        /// <summary>
        /// The boss's position is always derived from its current spot; to move the boss, change
        /// currentSpot.
        /// </summary>
        private void VerifyPosition()
        {
            this.Position = this.coffinManager.GetAnimationPosition(this.currentSpot);
        }

        /// <summary>
        /// Checks each of the hero's sword rectangles against the animation's hitbox. Each
        /// overlapping one that lands a hit spawns a damage particle at the centre of the overlap,
        /// with 10 ticks of invulnerability on the boss.
        /// </summary>
        private void VerifyAditionalHitboxes()
        {
            Rectangle hitbox = this.animation.GetRectangle("hitbox");

            if (hitbox == Rectangle.Empty)
            {
                return;
            }

            foreach (var item in Sandbox.Self.hero.swordBounds)
            {
                if (item.Intersects(hitbox))
                {
                    if (this.Hurt(1, 10))
                    {
                        Rectangle bounds = Rectangle.Intersect(hitbox, item);
                        Sandbox.Self.particleLayers[3].AddSimpleParticle(new Engine.Core.Particles.Particle(Loader.LoadTexture("Particles/dano", Loader.ContentGroup.LEVEL), bounds.Center.ToVector2()) { alphaDecay = 0.1f });
                    }
                }
            }
        }

        /// <summary>
        /// Skips drawing once the boss is killed. While tintTimer is positive, the tint shader
        /// draws the boss in white as hit feedback. Y is rounded down to a whole pixel on the
        /// ground to avoid subpixel jitter.
        /// </summary>
        public override void Draw(SpriteBatch spriteBatch)
        {
            if (this.kill)
            {
                return;
            }

            if (this.OnGround)
            {
                Position.Y = (int)Position.Y;
            }

            this.animation.Position = this.Position;

            effectList.Clear();

            if (tintTimer > 0)
            {
                _tintEffectColor.SetValue(Color.White.ToVector4());
                effectList.Add(ShaderManager.tintEffect);
            }

            this.animation.DrawShaded(this.effectList, spriteBatch, Color.White);

            if (HeroGame.DrawDebug)
            {
                collisionBounds.DrawRectangle(spriteBatch, Color.Red * 0.5f);
                collisionBounds.DrawRectangle(spriteBatch, Color.LightSeaGreen * 0.8f);
                new Rectangle(Position.intX(), Position.intY(), 2, 2).DrawRectangle(spriteBatch, Color.Red * 0.8f);
            }
        }

        /// <summary>
        /// Ignored while invulnerable. Every accepted hit costs exactly 1 HP whatever damage is
        /// passed in, and raises the teleport weight by one, so repeated hits make a teleport more
        /// likely. The tint runs for 5 ticks.
        /// </summary>
        public override bool Hurt(int damage, int invulTime = 0)
        {
            if (this.invulTime > 0)
            {
                return false;
            }

            this.teleportWeight++;

            damage = 1;
            this.HP -= damage;
            this.invulTime = invulTime;
            this.tintTimer = 5;
            return base.Hurt(damage, invulTime);
        }

        /// <summary>
        /// The hero takes 2 damage whenever the animation's "hurt" rectangle for the current frame
        /// overlaps the hero's collision bounds, with one unit of invincibility time.
        /// </summary>
        private void VerifyHurtHero()
        {
            this.hurtBounds = this.animation.GetRectangle("hurt");

            if (this.hurtBounds.Intersects(Sandbox.Self.hero.collisionBounds))
            {
                float invencibleTimeDuration = 1f;
                bool bombJumpCrouch = Sandbox.Self.hero.Hurt(2, this.hurtBounds, true, false, invencibleTimeDuration);
            }
        }

        private Rectangle hurtBounds;

        public override string CalculateDrops()
        {
            return "NoDrop";
        }

        #region IHealthBar
        private BossHealthBar bossHealthBar;

        private float MAXHP;

        public Texture2D LoadHealthBarTexture()
        {
            return Loader.LoadLanguageDependentTexture("Enemies/DLC_MORTOS/CoffinZe/HP_name_josefel", Loader.ContentGroup.LEVEL);
        }

        /// <summary>
        /// MAXHP is a float, so the ratio is fractional; for example, 97 HP out of 100 gives 0.97.
        /// </summary>
        public float GetHealthRatio()
        {
            return this.HP / this.MAXHP;
        }
        #endregion

        private readonly EffectParameter _tintEffectColor;
    }
}
