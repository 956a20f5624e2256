/*
 * Runs a boss fight as a state machine in which each named state has an update method and a
 * same-named animation whose finish callback picks the next state. The boss starts with a
 * lightning phase, then from Idle picks a random remaining orb attack (fireballs, ice or poison)
 * until the list is empty, and then refills it and runs lightning again. Each attack exposes one
 * crystal that hero fireballs can hit twice to break, and health is derived only from the six
 * damaged and broken flags. Platforms, winter orbs, the ice ground and poison globs are built once
 * in the constructor and reused by each attack, and DestroyLeftovers clears them out. DragonPoison
 * is the fading particle for the poison attack, and IceGround is the floor that the ice attack
 * reveals through a shader.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics.PackedVector;
using OldSpriterImplementation.Monogame;
using FMOD;
using MelneTia;
using MelneTia.HUD;
using MelneTia.Scenes;
using MelneTia.Objects.Projectiles;
using MelneTia.Objects.Platforms;
using MelneTia.Objects.Bosses;
using MelneTia.Objects.GameObjects;
using MelneTia.Objects.Enemies;
using MelneTia.Engine.Core.Objects;
using MelneTia.Engine.Core;
using MelneTia.Engine.Core.Particles;

namespace MelneTia.Objects
{
    /// <summary>
    /// Enemy whose state table and animation callbacks are both keyed by the same state names, so
    /// ChangeState can play the animation that matches the state.
    /// </summary>
    class DragonBoss : Enemy, IHealthBar, ILightSource
    {

        #region "Enums"

        /// <summary>
        /// Each crystal colour selects one attack in OnFinishIdle, and ResetOrbList removes a
        /// colour once its crystal is broken.
        /// </summary>
        enum Orb
        {

            RED,
            BLUE,
            GREEN,
            NONE

        }

        #endregion

        #region "Variables"

        private const int maxHP = 60;

        /// <summary>
        /// Provides frame time, named points, hurt rectangles and the swappable part textures that
        /// most of the attack logic reads.
        /// </summary>
        private readonly ShadedAnimator animation;
        /// <summary>
        /// The orbs still available to be picked in the current round. When it is empty,
        /// OnFinishIdle starts a lightning phase and refills it.
        /// </summary>
        private readonly List<Orb> activeOrbs = new List<Orb>();
        private readonly List<Vector2> boltLocations = new List<Vector2>();
        private readonly List<Effect> effectList = new List<Effect>();
        private List<Rectangle> hurtBounds = new List<Rectangle>();
        private Orb lastOrb = Orb.NONE;
        private bool blueBroken;
        private bool blueDamaged;
        private int counter;
        private int fireballsSpat;
        private bool greenBroken;
        private bool greenDamaged;
        /// <summary>
        /// Set by any crystal hit and cleared only when OnFinishIdle picks the next attack, so each
        /// attack can land at most one crystal hit.
        /// </summary>
        private bool hitImmunity;
        private int idleCycles;
        private int idleIceTimes;
        private int lightningTimes;
        private int poisonTimes;
        private bool redBroken;
        private bool redDamaged;
        private Vector2 targetPosition;
        /// <summary>
        /// Cleared for good the first update the hero is below full health, and read once in
        /// OnFinishDeath.
        /// </summary>
        private bool willEarnAchiev = true;
        private int blobsSpawned;
        private Rectangle storedRekt;
        /// <summary>
        /// Reused buffer that the animator fills with the current frame's hurt rectangles. Its
        /// length of 6 caps how many can be filled.
        /// </summary>
        private Rectangle[] _hurtBoundsRects = new Rectangle[6];

        public Channel bossMusic;

        /// <summary>
        /// Pools created once in the constructor and re-started for each attack instead of being
        /// allocated again.
        /// </summary>
        List<FallingPlatform> _platforms = new List<FallingPlatform>();

        List<WinterOrb> _winterOrbs = new List<WinterOrb>();
        private readonly EffectParameter _tintEffectColor;
        IceGround _iceGround;

        List<PoisonGlob> _poisonGlobs = new List<PoisonGlob>();

        SorcererBoss _sorecererBoss;
        int _blobCreatedCount = 0;

        bool _iceGroundAdded = false;

        private Penumbra.PointLight light = new Penumbra.PointLight();

        #endregion

        #region "Accessors/Mutators"

        /// <summary>
        /// Each of the six flags takes 10 from 60. For example, red damaged and broken plus blue
        /// damaged gives 60 - 30 = 30, a ratio of 0.5, and the boss reaches 0 only when every
        /// crystal is broken.
        /// </summary>
        int HP
        {
            get
            {
                int hp = maxHP;

                if (redDamaged)
                    hp -= 10;
                if (redBroken)
                    hp -= 10;

                if (blueDamaged)
                    hp -= 10;
                if (blueBroken)
                    hp -= 10;

                if (greenDamaged)
                    hp -= 10;
                if (greenBroken)
                    hp -= 10;

                return hp;
            }
        }


        /// <summary>
        /// Facing is stored as the sign of the animator's horizontal scale, where -1 means flipped.
        /// </summary>
        bool isFlipped
        {
            get { return animation.ScaleX == -1; }
            set { animation.ScaleX = value ? -1 : 1; }
        }

        #endregion

        #region "IHealthBar Method"s

        public Texture2D LoadHealthBarTexture()
        {

            return Loader.LoadLanguageDependentTexture("Hud/HealthBar/HP_name_dragon",
                Loader.ContentGroup.LEVEL);
        }

        public float GetHealthRatio()
        {
            return HP / (float)maxHP;
        }

        public bool IsDead()
        {

            return HP <= 0;
        }
        #endregion

        #region "Light Method"s

        /// <summary>
        /// Gives the lighting system its initial light at the boss position. After that,
        /// UpdateLight moves it every update.
        /// </summary>
        public Penumbra.Light GetLight()
        {

            Color lightColor = new Color(255, 64, 0);

            light.Color = lightColor;
            light.Intensity = 1;
            light.SetScale = 256;
            light.Enabled = true;


            light.Position = Position;
            light.ShadowType = Sandbox.Self.shadowtype;
            light.AutoControlEnabled = true;

            return light;
        }

        /// <summary>
        /// The light follows the first crystal point that the current frame exposes, checked in the
        /// order red, blue, green, and takes that crystal's colour. It is turned off when no
        /// crystal point is present.
        /// </summary>
        public void UpdateLight()
        {
            if (!Sandbox.Self.EnableLighting)
                return;

                light.Enabled = true;
                Vector2 lightPosition;
                Color lightColor;

                if (animation.GetPoint("cristal_vermelho_point").HasValue)
                {
                    lightPosition = animation.GetPoint("cristal_vermelho_point").Value;
                    lightColor = new Color(255, 64, 0);
                }
                else if (animation.GetPoint("cristal_azul_point").HasValue)
                {
                    lightPosition = animation.GetPoint("cristal_azul_point").Value;
                    lightColor = new Color(64, 160, 255);
                }
                else if (animation.GetPoint("cristal_verde_point").HasValue)
                {
                    lightPosition = animation.GetPoint("cristal_verde_point").Value;
                    lightColor = new Color(96, 255, 96);
                }
                else
                {
                    lightPosition = Vector2.Zero;
                    lightColor = new Color(96, 255, 96);
                    light.Enabled = false;
                }

                light.Color = lightColor;
                light.Intensity = 1;
                light.SetScale = 256;

                light.Position = lightPosition;
                light.ShadowType = Sandbox.Self.shadowtype;
            
        }

        #endregion

        #region "Methods"

        /// <summary>
        /// Rebuilt from the broken flags alone, so a broken crystal's attack is never chosen again,
        /// and every unbroken colour comes back for the next round.
        /// </summary>
        void ResetOrbList()
        {

            activeOrbs.Clear();

            if (!redBroken)
                activeOrbs.Add(Orb.RED);

            if (!blueBroken)
                activeOrbs.Add(Orb.BLUE);

            if (!greenBroken)
                activeOrbs.Add(Orb.GREEN);
        }

        /// <summary>
        /// The platforms go on the side opposite the boss. When flipped the boss idles at x 288, so
        /// the platforms sit around x 648 to 704, and otherwise it idles at 688 and they sit around
        /// 248 to 304.
        /// </summary>
        void SpawnPlats()
        {
            if (isFlipped)
            {
                _platforms[0].StartDragonBoss(new Vector2(648, 1368));
                _platforms[1].StartDragonBoss(new Vector2(704, 1424));
                _platforms[2].StartDragonBoss(new Vector2(648, 1472));
            }
            else
            {
                _platforms[0].StartDragonBoss(new Vector2(248, 1368));
                _platforms[1].StartDragonBoss(new Vector2(304, 1424));
                _platforms[2].StartDragonBoss(new Vector2(248, 1472));
            }

            int platCount = _platforms.Count;
            for (int i = 0; i < platCount; i++)
            {
                Sandbox.Self.AddObject(_platforms[i]);
            }
        }

        /// <summary>
        /// Places a lightning bolt at one of the stored ground positions, chosen with the shared
        /// random generator.
        /// </summary>
        void SummonBolt()
        {

            SorcererLightning spawnBolt = new SorcererLightning(boltLocations.TakeRandomElement(RNG.rand), false);

            Sandbox.Self.AddObject(spawnBolt);
        }

        /// <summary>
        /// Eleven ground positions at y 1536, spaced 64 apart from x 160 to 160 + 64*10 = 800.
        /// </summary>
        void ResetBoltLocations()
        {
            boltLocations.Clear();
            for (int i = 0; i < 11; i++)
                boltLocations.Add(new Vector2(160 + 64 * i, 1536));
        }

        /// <summary>
        /// Each hurt rectangle in the current frame that overlaps the hero deals 2 damage, checked
        /// separately per rectangle.
        /// </summary>
        void VerifyHurtHero()
        {
            int rects = animation.GetRectangles("hurt", _hurtBoundsRects);
            for (int i = 0; i < rects; i++)
            {
                Rectangle rekt = _hurtBoundsRects[i];
                if (rekt.Intersects(Sandbox.Self.hero.collisionBounds))
                    Sandbox.Self.hero.Hurt(2, rekt, true);
            }
        }

        /// <summary>
        /// Shared cleanup for the end of an attack or a broken crystal. Platforms start falling,
        /// orbs and any ice boxes are killed, the ice ground fades out, and poison globs that are
        /// still alive burst into blobs before being killed.
        /// </summary>
        void DestroyLeftovers()
        {
            int platCount = _platforms.Count;
            for (int i = 0; i < platCount; i++)
            {
                _platforms[i].falling = true;
            }

            _winterOrbs[0].kill = true;
            _winterOrbs[1].kill = true;

            _iceGround.Destroying = true;

            if (_winterOrbs[0].IceBoxInstance != null)
                _winterOrbs[0].IceBoxInstance.kill = true;
            if (_winterOrbs[1].IceBoxInstance != null)
                _winterOrbs[1].IceBoxInstance.kill = true;

            int globCount = _poisonGlobs.Count;
            for (int i = 0; i < globCount; i++)
            {
                PoisonGlob poisGlob = _poisonGlobs[i];
                // Skipping globs that are already killed stops a glob from spawning blobs a second
                // time when cleanup runs again.
                if (!poisGlob.kill)
                {
                    poisGlob.SpawnBlobs();
                    poisGlob.kill = true;
                }
            }
        }

        /// <summary>
        /// One routine serves all three crystals because the flags are passed by ref. The hitbox is
        /// 8 wide and 24 tall, centred on the point: a point at (100, 200) gives x 96 to 104 and y
        /// 188 to 212. The first fireball to overlap damages the crystal, and the second breaks it
        /// and switches to the destroy state.
        /// </summary>
        void VerifyHitCrystal(string pointName, string stateName, ref bool damaged, ref bool broken)
        {
            if (hitImmunity)
                return;

            if (animation.GetPoint(pointName).HasValue)
            {
                Point point = animation.GetPoint(pointName).Value.ToPoint();
                Rectangle rekt = new Rectangle(point.X - 4, point.Y - 12, 8, 24);

                storedRekt = rekt;
                List<HeroFireball> heroFireballs = Sandbox.Self.GetObjects<HeroFireball>();

                if (heroFireballs != null)
                {
                    foreach (HeroFireball heroFire in heroFireballs)
                    {
                        if (heroFire.collisionBounds.Intersects(rekt))
                        {
                            if (!damaged)
                            {
                                damaged = true;
                            }
                            else
                            {
                                broken = true;
                                ChangeState(stateName);
                                DestroyLeftovers();

                                VerifyCrystalTexture();
                            }
                            // Only the first overlapping fireball counts. It is detonated, the
                            // boss flashes for the tint timer, and immunity blocks further hits
                            // until the next attack is chosen.
                            hitImmunity = true;
                            heroFire.Detonate();

                            tintTimer = 15;
                            return;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Swaps entries in the animator's part-texture table so broken crystals are drawn
        /// destroyed. Every broken crystal is reapplied on each call, not only the one that just
        /// broke.
        /// </summary>
        void VerifyCrystalTexture()
        {
            if (redBroken)
            {
                animation.objects[0][1] = Loader.LoadTexture("Enemies/bossDragon/cabeca destruida azul", Loader.ContentGroup.LEVEL);
                animation.objects[0][2] = Loader.LoadTexture("Enemies/bossDragon/cabeca destruida", Loader.ContentGroup.LEVEL);
                animation.objects[0][49] = Loader.LoadTexture("Enemies/bossDragon/cabeca destruida verde", Loader.ContentGroup.LEVEL);
                animation.objects[0][76] = Loader.LoadTexture("Enemies/bossDragon/cabeca destruida pisca", Loader.ContentGroup.LEVEL);
            }

            if (blueBroken)
            {
                animation.objects[0][18] = Loader.LoadTexture("Enemies/bossDragon/peito destruido", Loader.ContentGroup.LEVEL);
                animation.objects[0][39] = Loader.LoadTexture("Enemies/bossDragon/peito destruido", Loader.ContentGroup.LEVEL);
            }

            if (greenBroken)
            {
                animation.objects[0][8] = Loader.LoadTexture("Enemies/bossDragon/rabo ponta destruido", Loader.ContentGroup.LEVEL);
                animation.objects[0][17] = Loader.LoadTexture("Enemies/bossDragon/rabo ponta destruido", Loader.ContentGroup.LEVEL);
            }
        }

        #endregion

        /// <summary>
        /// Registers each state with its update method and finish callback, starts the intro, and
        /// builds the reusable attack objects. The ice ground is fixed at (128, 1536), and the
        /// platforms and globs start at zero because SpawnPlats and UpdatePoisonPrep position them
        /// later.
        /// </summary>
        public DragonBoss(Channel musicChannel, SorcererBoss sorcererBoss) : base(null, null)
        {
            _sorecererBoss = sorcererBoss;
            bossMusic = musicChannel;
            _tintEffectColor = ShaderManager.tintEffect.Parameters["tintColor"];
            animation = new ShadedAnimator(
                "Content/Enemies/bossDragon/dragao.scml",
                "Enemies/bossDragon",
                0);

            AddState("introdução", () => { });
            AddState("Idle", UpdateIdle);
            AddState("bolas de fogo", UpdateFireball);
            AddState("raios", UpdateLightning);
            AddState("raiosSafe", UpdateLightning);
            AddState("cuspir veneno_prep", UpdatePoisonPrep);
            AddState("cuspir veneno_idle", UpdatePoisonIdle);
            AddState("cuspir veneno_return", UpdatePoisonReturn);
            AddState("tempestade de gelo_prep", UpdateIcePrep);
            AddState("tempestade de gelo_idle", UpdateIceIdle);
            AddState("tempestade de gelo_return", UpdateIceReturn);
            AddState("vermelha destruida", () => { });
            AddState("verde destruida", () => { });
            AddState("azul destruida", () => { });
            AddState("morte", UpdateDeath);


            animation.AddFinishCallback("introdução", OnFinishIntro);
            animation.AddFinishCallback("Idle", OnFinishIdle);
            animation.AddFinishCallback("bolas de fogo", OnFinishFireball);
            animation.AddFinishCallback("raios", OnFinishLightning);
            animation.AddFinishCallback("raiosSafe", OnFinishLightning);
            animation.AddFinishCallback("vermelha destruida", OnFinishDestroy);
            animation.AddFinishCallback("verde destruida", OnFinishDestroy);
            animation.AddFinishCallback("azul destruida", OnFinishDestroy);
            animation.AddFinishCallback("cuspir veneno_prep", OnFinishPoisonPrep);
            animation.AddFinishCallback("cuspir veneno_idle", OnFinishPoisonIdle);
            animation.AddFinishCallback("cuspir veneno_return", OnFinishPoisonReturn);
            animation.AddFinishCallback("tempestade de gelo_prep", OnFinishIcePrep);
            animation.AddFinishCallback("tempestade de gelo_idle", OnFinishIceIdle);
            animation.AddFinishCallback("tempestade de gelo_return", OnFinishIceReturn);
            animation.AddFinishCallback("morte", OnFinishDeath);

            ChangeState("introdução");

            // The boss moves only by direct position changes in the idle and lightning updates,
            // not by gravity.
            ApplyGravity = false;

            collidesWithSolid = true;

            IDictionary<int, Texture2D> parts = animation.objects[0];

            activeOrbs.Add(Orb.RED);
            activeOrbs.Add(Orb.GREEN);
            activeOrbs.Add(Orb.BLUE);

            ResetBoltLocations();

            _platforms.Add(new FallingPlatform(Vector2.Zero, false, true, false));
            _platforms.Add(new FallingPlatform(Vector2.Zero, false, true, false));
            _platforms.Add(new FallingPlatform(Vector2.Zero, false, true, false));

            _winterOrbs.Add(new WinterOrb());
            _winterOrbs.Add(new WinterOrb());

            _iceGround = new IceGround();
            _iceGround.Position = new Vector2(128, 1536);

            _poisonGlobs.Add(new PoisonGlob(Vector2.Zero, false));
            _poisonGlobs.Add(new PoisonGlob(Vector2.Zero, false));
            _poisonGlobs.Add(new PoisonGlob(Vector2.Zero, false));
        }
        
        #region "Animation Finish Callbacks"

        /// <summary>
        /// The health bar appears only after the intro finishes, and the fight opens with a
        /// lightning phase.
        /// </summary>
        void OnFinishIntro()
        {
            Sandbox.Self.hud.hudParts.Add(new BossHealthBar(this) { Offset = new Vector2(0, 8) });

            ChangeState("raiosSafe");
        }

        void UpdateIdle()
        {

            // Moves at most 4 units per update toward the target set by OnFinishLightning, which
            // is how the boss comes back down after a lightning phase.
            Position = Position.StepTowards(targetPosition, 4);
        }
        /// <summary>
        /// Waits until the boss is within 2 units of its target and then lets one more idle cycle
        /// play before attacking, because idleCycles goes 0 to 1 first and only the next finish
        /// picks an attack.
        /// </summary>
        void OnFinishIdle()
        {

            if (Vector2.Distance(Position, targetPosition) <= 2)
            {
                if (idleCycles < 1)
                {
                    idleCycles++;

                }
                else
                {
                    idleCycles = 0;
                    if (activeOrbs.Count > 0)
                    {

                        Orb nextOrb = activeOrbs.TakeRandomElement(RNG.rand);
                        // Clearing immunity here gives the coming attack exactly one crystal hit.
                        hitImmunity = false;

                        switch (nextOrb)
                        {
                            case Orb.RED:
                                ChangeState("bolas de fogo");
                                // Platforms are laid out right as the fireball attack starts, and
                                // OnFinishFireball drops them again.
                                SpawnPlats();
                                break;
                            case Orb.BLUE:
                                // Resets the count of completed ice rounds checked in
                                // OnFinishIceIdle.
                                idleIceTimes = 0;
                                ChangeState("tempestade de gelo_prep");
                                break;
                            case Orb.GREEN:
                                ChangeState("cuspir veneno_prep");
                                break;


                        }
                    }

                    else
                    {
                        // All orb attacks have been used, so the bolt count, bolt positions and
                        // orb list are reset before lightning.
                        lightningTimes = 0;
                        ResetBoltLocations();
                        ResetOrbList();
                        ChangeState("raios");
                    }

                }
            }
        }

        /// <summary>
        /// From animation time 1900 the boss rises 12 per update until Y reaches -400. The time is
        /// held at 1900 until 9 bolts have fallen, so the animation cannot finish early. At the
        /// top, one bolt falls every 25 updates, so 9 bolts take about 225 updates.
        /// </summary>
        void UpdateLightning()
        {
            if (animation.Time >= 1900)
            {

                if (Position.Y > -400)
                    Position.Y -= 12;

            }

            if (animation.Time >= 1900)
            {
                if (lightningTimes < 9)
                {
                    animation.Time = 1900;

                    if (Position.Y <= -400)
                    {
                        counter++;
                        if (counter >= 25)
                        {
                            counter = 0;
                            SummonBolt();
                            lightningTimes++;
                        }
                    }
                }
            }

        }
        /// <summary>
        /// Chooses a side at random and jumps straight to that X while Y stays high, so UpdateIdle
        /// then brings the boss down vertically. The left target at x 288 faces flipped.
        /// </summary>
        void OnFinishLightning()
        {
            ChangeState("Idle");
            bool side = RNG.NextBool(0.5f);

            if (side)
            {
                targetPosition = new Vector2(288, 1472);
                isFlipped = true;
            }
            else
            {
                targetPosition = new Vector2(688, 1472);
                isFlipped = false;
            }

            Position.X = targetPosition.X;
        }

        /// <summary>
        /// Shots are released at animation times 1940, 2590, 3240 and so on (1940 + 650 per shot
        /// already fired). If the spawn point is missing on a frame, the method returns without
        /// counting a shot and tries again on the next update.
        /// </summary>
        void UpdateFireball()
        {
            animation.Speed = 1.4f;

            VerifyHitCrystal("cristal_vermelho_point", "vermelha destruida", ref redDamaged, ref redBroken);

            if (animation.Time > 1940 + 650 * fireballsSpat)
            {

                Vector2 point;
                if (animation.GetPoint("bola_fogo_point") == null)
                    return;
                else
                    point = animation.GetPoint("bola_fogo_point").Value;

                int mult = 0;
                Vector2 velocity = new Vector2(0, 8.0f);
                if (mult != 0)
                    velocity.Y = 7.2f;

                if (isFlipped)
                    velocity = ExtensionMethods.Rotate(velocity, -8 * (fireballsSpat + 2) + 4 * mult);
                else
                    velocity = ExtensionMethods.Rotate(velocity, 8 * (fireballsSpat + 2) + 4 * mult);



                DragonFireball front = new DragonFireball(velocity);
                front.Position = point;
                // Fireballs ignore enemies and the falling platforms, so they pass through the
                // boss and the platforms the hero stands on.
                front.ignoredTypes.Add(typeof(Enemy));
                front.ignoredTypes.Add(typeof(FallingPlatform));
                front.ignoresSemiSolid = true;
                front.ignoresEthereal = true;

                // Turns the sprite to match the direction of travel. The unflipped case adds half
                // a turn because that sprite points the other way.
                if (isFlipped)
                    front.animation.rotation = (float)Math.Atan2(velocity.Y, velocity.X);
                else
                    front.animation.rotation = (float)Math.Atan2(velocity.Y, velocity.X) + (float)Math.PI;
                Sandbox.Self.AddObject(front);

                fireballsSpat++;

            }



        }
        /// <summary>
        /// Restores normal playback speed after the faster fireball animation and drops the
        /// platforms. fireballsSpat must return to 0 or the next fireball attack would start
        /// counting from later shot times.
        /// </summary>
        void OnFinishFireball()
        {

            animation.Speed = 1;
            int platCount = _platforms.Count;
            for (int i = 0; i < platCount; i++)
            {
                _platforms[i].falling = true;
            }
            ChangeState("Idle");
            fireballsSpat = 0;

        }

        /// <summary>
        /// Runs after any crystal's destroy animation. Once all three crystals are broken it plays
        /// the death state and stops the stage timer, and otherwise it returns to Idle. Resetting
        /// the orb list stops the broken colour from being picked again.
        /// </summary>
        void OnFinishDestroy()
        {
            DestroyLeftovers();

            if (redBroken && blueBroken && greenBroken)
            {
                ChangeState("morte", true);
                src.Engine.StageTimeCounter.StopTime();
            }
            else
                ChangeState("Idle", true);

            ResetOrbList();

        }
        /// <summary>
        /// Up to three globs are launched at animation times 1900, 2700 and 3500. Each takes the
        /// next pooled glob by index, with a random leftward speed between -6 and -2 that is
        /// mirrored when flipped.
        /// </summary>
        void UpdatePoisonPrep()
        {
            VerifyHitCrystal("cristal_verde_point", "verde destruida", ref greenDamaged, ref greenBroken);

            if (animation.Time > 1900 + blobsSpawned * 800 && blobsSpawned < 3)
            {
                blobsSpawned++;

                Vector2 position = animation.GetPoint("poison_point_1").Value;
                Vector2 lat_speed = new Vector2(RNG.NextFloat(-6, -2), 0);

                

                if (isFlipped)
                    lat_speed.X *= -1;

                PoisonGlob glb = _poisonGlobs[_blobCreatedCount];
                        glb.Start(lat_speed);
                        glb.Position = position;
                        _blobCreatedCount++;

                Sandbox.Self.AddObject(glb);
              
            }
        }

        /// <summary>
        /// Both glob counters must return to 0 here, since the next poison attack indexes the pool
        /// from the start again.
        /// </summary>
        void OnFinishPoisonPrep()
        {
            _blobCreatedCount = 0;
            ChangeState("cuspir veneno_idle");
            poisonTimes = 0;
            blobsSpawned = 0;
        }

        void UpdatePoisonIdle()
        {
            VerifySpawnPoison();
            VerifyHitCrystal("cristal_verde_point", "verde destruida", ref greenDamaged, ref greenBroken);
        }

        /// <summary>
        /// The idle animation finishing does not change state until its sixth completion, when
        /// poisonTimes reaches 6.
        /// </summary>
        void OnFinishPoisonIdle()
        {
            poisonTimes++;
            if (poisonTimes > 5)
                ChangeState("cuspir veneno_return");
        }
        void UpdatePoisonReturn()
        {
            VerifyHitCrystal("cristal_verde_point", "verde destruida", ref greenDamaged, ref greenBroken);
        }

        void OnFinishPoisonReturn()
        {
            DestroyLeftovers();
            ChangeState("Idle");
        }
        /// <summary>
        /// While the breath points exist, each update releases one ice smoke puff along the
        /// start-to-end direction, turned by up to 5 either way, at speed 3.5 to 5.75. The ice
        /// ground is started only on the first such update, guarded by the flag.
        /// </summary>
        void UpdateIcePrep()
        {
            Vector2? startPoint = animation.GetPoint("bafp_gelo_point");
            Vector2? endpoint = animation.GetPoint("bafp_gelo_point_2");

            if (startPoint.HasValue && endpoint.HasValue)
            {
                if (!_iceGroundAdded)
                {
                    _iceGround.Start(isFlipped);

                    Sandbox.Self.AddObject(_iceGround);
                    _iceGroundAdded = true;
                }

                Vector2 velocity = endpoint.Value - startPoint.Value;
                velocity.Normalize();
                velocity = ExtensionMethods.Rotate(velocity, RNG.NextFloat(-5, 5));
                velocity *= RNG.NextFloat(3.5f, 5.75f);


                IceSmoke smoke =
                    new IceSmoke(velocity, startPoint.Value, false);
                Sandbox.Self.AddObject(smoke);
            }
        }

        /// <summary>
        /// The two winter orbs are started with different arguments and added together before the
        /// idle phase that waits on them.
        /// </summary>
        void OnFinishIcePrep()
        {
            _winterOrbs[0].Start(0, 0, false);
            _winterOrbs[1].Start(30, 2, true);

            Sandbox.Self.AddObject(_winterOrbs[0]);
            Sandbox.Self.AddObject(_winterOrbs[1]);

            ChangeState("tempestade de gelo_idle");
        }
        void UpdateIceIdle()
        {
            VerifyHitCrystal("cristal_azul_point", "azul destruida", ref blueDamaged, ref blueBroken);
        }
        /// <summary>
        /// A round counts only when both winter orbs have been killed. The return state begins on
        /// the tenth counted round, when idleIceTimes exceeds 9. Clearing the flag lets the next
        /// ice attack start its ground again.
        /// </summary>
        void OnFinishIceIdle()
        {
            _iceGroundAdded = false;
            int destroyedThisCicle = 0;
            if (_winterOrbs[0].kill)
                destroyedThisCicle++;
            if (_winterOrbs[1].kill)
                destroyedThisCicle++;

            if (destroyedThisCicle >= 2)
            {
                idleIceTimes++;
                if (idleIceTimes > 9)
                    ChangeState("tempestade de gelo_return");
            }
        }
        void UpdateIceReturn()
        {
            VerifyHitCrystal("cristal_azul_point", "azul destruida", ref blueDamaged, ref blueBroken);
        }

        void OnFinishIceReturn()
        {
            DestroyLeftovers();
            ChangeState("Idle");
        }

        /// <summary>
        /// Slows the death animation, which delays OnFinishDeath.
        /// </summary>
        void UpdateDeath()
        {
            animation.Speed = 0.6f;
        }

        /// <summary>
        /// The kill check makes the reward and handoff run only once, even if the death animation
        /// finishes again. The sorcerer boss is released at this boss's position, and the no-damage
        /// achievement is granted only while willEarnAchiev survives.
        /// </summary>
        void OnFinishDeath()
        {
            if (kill)
                return;

            Sandbox.Self.AddObject(new ScreenFlash(maxHP, 0.1f));
            AchievementSystem.Achieve(7);

            if (willEarnAchiev)
            {
                SteamManager.ToggleAchievement("NO_DAMAGE_BOSS_WORLD7");
            }

            kill = true;

            _sorecererBoss.DyingBreath(Position);
            Sandbox.Self.AddObject(_sorecererBoss);

        }

        #endregion

        #region "Inherited Method"s

        /// <summary>
        /// Contact damage is checked before the base update runs the current state. Ambient light
        /// moves 3% of the way toward white each update, then the light follows the crystals.
        /// </summary>
        public override void Update(GameTime gameTime)
        {

            if (Sandbox.Self.hero.currentHP < Sandbox.Self.hero.maxHP)
                willEarnAchiev = false;

            VerifyHurtHero();
            base.Update(gameTime);
            Sandbox.Self.lighting.AmbientColor =
                Color.Lerp(Sandbox.Self.lighting.AmbientColor, Color.White, 0.03f);

            UpdateLight();
        }

        /// <summary>
        /// Replaces the state and, by default, plays the animation of the same name, which is why
        /// every state name needs a matching animation.
        /// </summary>
        public override void ChangeState(string state, bool changeAnimation = true)
        {
            currentState = states[state];

            if (changeAnimation)
                animation.Play(state);

            stateChanged = true;
        }

        /// <summary>
        /// Collision here only keeps the animator at the boss position. Hits are checked against
        /// animation rectangles and points instead of a bounds box.
        /// </summary>
        public override void CalculateCollisionBounds()
        {
            animation.CharLocation = Position;
        }

        /// <summary>
        /// The tint shader is applied only while tintTimer is positive, making the boss flash white
        /// after a crystal hit. The effect list is cleared and refilled each frame.
        /// </summary>
        public override void Draw(SpriteBatch spriteBatch)
        {
            animation.CharLocation = Position;

            effectList.Clear();
            if (tintTimer > 0)
            {
                _tintEffectColor.SetValue(Color.White.ToVector4());
                effectList.Add(ShaderManager.tintEffect);
            }

            animation.Draw(effectList, (float)HeroGame.GameTime.ElapsedGameTime.TotalMilliseconds, spriteBatch);
        }

        /// <summary>
        /// Adds two poison cloud particles per update while the spit point exists, each with random
        /// size, tilt and a slow drift in any direction.
        /// </summary>
        void VerifySpawnPoison()
        {
            for (int j = 0; j < 2; j++)
            {
                if (animation.GetPoint("poison_point") != null)
                {
                    Vector2 position = animation.GetPoint("poison_point").Value;

                    DragonPoison poison = new DragonPoison(position);
                    poison.scale = RNG.NextFloat(0.3f, 0.5f);
                    poison.scaleVariation = RNG.NextFloat(0.001f, 0.002f);
                    poison.rotation = RNG.NextFloat(-0.1f, 0.1f);

                    Vector2 velocity = new Vector2(RNG.NextFloat(1, 2), 0);
                    velocity = ExtensionMethods.Rotate(velocity, RNG.NextFloat(0, 360));
                    poison.velocity = velocity;

                    poison.alphaDecay = 0.01f;
                    // Alpha starts at 3 and loses 0.01 per step, so visible fading begins only
                    // after it drops below 1.
                    poison.alpha = 3f;

                    Sandbox.Self.particleLayers[1].AddSimpleParticle(poison);
                }
            }
        }
        #endregion
    }

    /// <summary>
    /// Poison cloud particle that fades in before it uses the base particle drawing.
    /// </summary>
    class DragonPoison : Particle
    {
        float appearCounter = 0;

        public DragonPoison(Vector2 pos) : base(Loader.LoadTexture("Particles/poisoncloud" + RNG.NextInt(1,4), 
            Loader.ContentGroup.LEVEL), pos)
        {
        }

        public override void Update()
        {
            // appearCounter rises by 0.025 per update, so the fade-in lasts about 40 updates.
            if (appearCounter < 1)
                appearCounter += 0.025f;

            base.Update();
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            // During fade-in the colour is scaled by appearCounter, and afterwards the base draw
            // takes over.
            if(appearCounter < 1f)
                spriteBatch.Draw(texture, position, sourceRectangle, color * appearCounter, angle, origin, scale, spriteEffect, 0f);
            else
                base.Draw(spriteBatch);
        }

    }

    /// <summary>
    /// Ice floor that is revealed across its width by a transition shader, becomes ice once mostly
    /// revealed, and fades out when told to destroy itself.
    /// </summary>
    class IceGround : Object2D
    {
        bool _leftToRight;

        /// <summary>
        /// Starts below 0 so the reveal begins fully hidden. Start resets it to the same value.
        /// </summary>
        float _appearFactor = -0.1f;
        readonly Effect _transitionEffect;
        EffectParameter _effectFactor;
        EffectParameter _effectLeftToRight;

        /// <summary>
        /// Sized to the texture, so each frame's shaded copy is rendered into this target and not
        /// into a new one.
        /// </summary>
        RenderTarget2D _renderTarget;

        public bool Destroying = false;

        public IceGround()
            :base(Loader.LoadTexture("Enemies/bossDragon/iceground", Loader.ContentGroup.LEVEL))
        {
            _transitionEffect = Loader.Load<Effect>("Shaders/FadeObject", Loader.ContentGroup.LEVEL);

            collidesWithSolid = false;
            isSolid = false;

            _transitionEffect.Parameters["transitionSize"].SetValue(0.075f);

            _effectFactor = _transitionEffect.Parameters["factor"];
            _effectLeftToRight = _transitionEffect.Parameters["leftToRight"];

            _renderTarget = new RenderTarget2D(HeroGame.Self.GraphicsDevice, texture.Width, texture.Height);
        }


        /// <summary>
        /// Resets every field that a previous use changed so the same instance can be added again
        /// for each ice attack.
        /// </summary>
        public void Start(bool leftToRight)
        {
            _leftToRight = leftToRight;
            _appearFactor = -0.1f;
            kill = false;
            alpha = 1;
            Destroying = false;
        }

        /// <summary>
        /// When destroying, alpha drops 0.05 per update, so it reaches 0.01 or below after about 20
        /// updates and the object is killed. The reveal climbs 0.0075 per update, so reaching 0.8
        /// from -0.1 takes 0.9 / 0.0075 = 120 updates before the floor counts as ice.
        /// </summary>
        public override void Update(GameTime gameTime)
        {
            if (Destroying)
            {
                alpha = alpha.StepTowards(0, 0.05f);
            }
            if (alpha <= 0.01f)
            {
                kill = true;
            }
            _appearFactor = _appearFactor.StepTowards(1, 0.0075f);
            isIce = _appearFactor >= 0.8f;

            base.Update(gameTime);
        }

        public override void CalculateCollisionBounds()
        {
            collisionBounds = new Rectangle(Position.intX(), Position.intY(), texture.Width, texture.Height);
        }

        /// <summary>
        /// Passes the reveal progress and direction to the shader, renders the texture through it
        /// into the render target, and draws that result faded by alpha.
        /// </summary>
        public override void Draw(SpriteBatch spriteBatch)
        {
            _effectFactor.SetValue(_appearFactor);
            _effectLeftToRight.SetValue(_leftToRight ? 1f : 0f); 

            RenderTarget2D newSprite = HeroGame.Self.ExtraBatch.ApplyShader(texture, texture.Bounds,
                                                                            texture.Bounds, Color.White, _transitionEffect, _renderTarget);

            spriteBatch.Draw(newSprite, Position, Color.White * alpha);
        }
    }
}
