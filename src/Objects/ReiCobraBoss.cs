/*
 * Runs a two-mode snake boss as a named state machine in which every state name is also an
 * animation name, so animation start and finish callbacks move it between states: idle_pos, dive,
 * teleporting, then peek or spit_wall, with peek leading to rise or retreat and rise leading
 * through idle_pre and spit back to idle_pos. Teleporting moves the boss halfway through to a
 * CobraSpot picked relative to the hero, and may queue barrels at other spots depending on the
 * health ratio. When the next world is 11 it runs the carnival mode, with left and right spot
 * lists and damage forwarded to a CarnivalSnakesBoss. Otherwise it runs standalone, with its own
 * health bar, looping music, achievements and a level change after death. Initialize must run
 * before Update or Draw, because it fills the hero, the spot lists and the current spot that the
 * state handlers read.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MelneTia.Core;
using static MelneTia.Core.Animation;
using MelneTia.Core.Utils;
using MelneTia.Engine;
using MelneTia.Engine.Core.Particles;
using MelneTia.Engine.Core;
using MelneTia.HUD;
using MelneTia.Objects.Bosses;
using MelneTia.Objects.Enemies;
using MelneTia.Objects.GameObjects;
using MelneTia.Scenes;
using FMOD;
using SpriterDotNet;
using SpriterDotNet.MonoGame;
using SpriterDotNet.MonoGame.Sprites;
using static MelneTia.Save;
using SpriterDotNet.Providers;
using Steamworks;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace MelneTia.Objects {
    class ReiCobraBoss : Enemy, IHealthBar {
        /// <summary>
        /// Set to true by the constructor and only read in OnFinishDead, where it gates the
        /// no-damage achievement; nothing in this class clears it.
        /// </summary>
        public static bool CanRecieveAchievement;

        /// <summary>
        /// The facing is stored as the sign of the animator's X scale, so -1 means flipped and the
        /// setter keeps the Y scale. The getter compares with exactly -1, so any other scale reads
        /// as unflipped.
        /// </summary>
        public bool flipHorizontal {
            get { return animation.Scale.X == -1; }
            set { animation.Scale = new Vector2(value ? -1 : 1, animation.Scale.Y); }
        }

        public bool flipVertical {
            get { return animation.Scale.Y == -1; }
            set { animation.Scale = new Vector2(animation.Scale.X, value ? -1 : 1); }
        }

        private ShadedMonoGameAnimator animation;
        private Rectangle _hurtBounds;
        private EffectParameter _tintEffectColor;

        private CobraSpot _currentSpot;
        private List<CobraSpot> _cobraSpots;
        private List<CobraSpot> _cobraSpotsLeft;
        private List<CobraSpot> _cobraSpotsRight;
        private BossHealthBar _bossHealthBar;

        private bool _spawnLeft = true;

        private Hero _hero;

        private bool _alreadySpitBarrel;
        private int _idlePosCounter;
        private int _idlePreCounter;
        private int _teleportingCounter;
        private int _totalTeleportingDuration;

        private Effect _redSkin;
        private readonly List<Effect> _effectList = new List<Effect>();
        private readonly EffectParameter _effectFactor;
        private readonly EffectParameter _effectAddedBrightness;
        private float _colorizeFactor;

        private bool _isCarnival;
        private bool _freeMovement;

        public FMOD.Channel bossMusic;

        public float MAXHP;

        private CarnivalSnakesBoss _carnivalSnakesBoss;

        /// <summary>
        /// The mode comes from Sandbox.Self.nextWorld, not from the isCarnival argument. It must be
        /// decided first, because GetPath and the texture folder below both depend on _isCarnival.
        /// </summary>
        public ReiCobraBoss(bool isCarnival = false) : base(null, null) {
            if (Sandbox.Self.nextWorld == 11)
                _isCarnival = true;
            else
                _isCarnival = false;

            var reader = new StreamReader(GetPath() + "/reicobra.scml");
            var data = SpriterReader.Default.Read(reader.ReadToEnd());

            var providerFactory = new DefaultProviderFactory<ISprite, string>(new Config());

            if (_isCarnival)
                RegisterTextures(data, "Enemies/DLC_BEACH/reicobra", providerFactory);
            else
                RegisterTextures(data, "Enemies/DLC_MINIBOSS/reicobra", providerFactory);

            // Only the first entity of the Spriter file is animated; the provider factory must
            // already hold every sprite and sound registered above.
            animation = new ShadedMonoGameAnimator(data.Entities[0], providerFactory);
            animation.Position = Position;
            animation.DrawOffset.Y = 1;
            ApplyGravity = false;

            // The tint and palette are set once here, while factor and addedBrightness are kept as
            // parameters so that Draw can update them every frame while the boss is enraged.
            _redSkin = Loader.Load<Effect>("Shaders/Gorillize", Loader.ContentGroup.LEVEL);
            _redSkin.Parameters["tintColor"].SetValue(new Color(255, 58, 58).ToVector4());
            _redSkin.Parameters["colors"].SetValue(InitializeColors());
            _effectFactor = _redSkin.Parameters["factor"];
            _effectAddedBrightness = _redSkin.Parameters["addedBrightness"];

            _tintEffectColor = MelneTia.Engine.Core.ShaderManager.tintEffect.Parameters["tintColor"];

            // ChangeState plays the animation with the same name as the state, so each key here
            // must match an animation in reicobra.scml.
            AddState("peek", UpdatePeek);
            AddState("idle_pre", UpdatePreIdle);
            AddState("spit", UpdateSpit);
            AddState("idle_pos", UpdatePosIdle);
            AddState("dive", UpdateDive);
            AddState("teleporting", UpdateTeleporting);
            AddState("rise", UpdateRise);
            AddState("retreat", UpdateRetreat);
            AddState("spit_wall", UpdateSpitWall);
            AddState("morte", UpdateDead);
            AddState("start", () => { });

            // Start callbacks reset per-state counters and flags, and finish callbacks chain to
            // the next state; together they form the attack cycle.
            animation.AddStartCallback("idle_pre", OnStartPreIdle);
            animation.AddStartCallback("spit", OnStartSpit);
            animation.AddStartCallback("idle_pos", OnStartPosIdle);
            animation.AddStartCallback("teleporting", OnStartTeleporting);
            animation.AddStartCallback("rise", OnStartRise);
            animation.AddStartCallback("spit_wall", OnStartSpitWall);
            animation.AddStartCallback("morte", OnStartDead);

            animation.AddFinishCallback("peek", OnFinishPeek);
            animation.AddFinishCallback("spit", OnFinishSpit);
            animation.AddFinishCallback("dive", OnFinishDive);
            animation.AddFinishCallback("rise", OnFinishRise);
            animation.AddFinishCallback("retreat", OnFinishRetreat);
            animation.AddFinishCallback("spit_wall", OnFinishSpitWall);
            animation.AddFinishCallback("morte", OnFinishDead);

            collidesWithSolid = true;
            ignoresSemiSolid = true;
            isSolid = false;

            // In carnival mode the boss waits in the empty "start" state until ShowCarnivalCobra
            // moves it to rise.
            if (_isCarnival)
                ChangeState("start");
            else
                ChangeState("idle_pos");

            // HP starts three below MAXHP; GetHealthRatio and IsPissed both measure HP against
            // MAXHP, so the ratio starts at 0.97.
            HP = 97;
            MAXHP = 100;

            CanRecieveAchievement = true;

            // Only the standalone fight adds a health bar and creates the looping theme, which
            // InitMusic later plays.
            if (!_isCarnival) {
                _bossHealthBar = new BossHealthBar(this);
                Sandbox.Self.hud.hudParts.Add(_bossHealthBar);

                SoundManager.CreateSound("bossTheme", "Content/Music/All/miniboss.ogg", FMOD.MODE.LOOP_NORMAL | FMOD.MODE._2D);
            }
        }

        /// <summary>
        /// Requires at least one CobraSpot with IsInitialPosition, because First throws otherwise;
        /// in carnival mode it also requires a CarnivalSnakesBoss at index 0. The spots are split
        /// by isLeftSpot so that SeekNewCobraSpot can stay on one side.
        /// </summary>
        public override void Initialize() {
            _hero = Sandbox.Self.hero;
            _cobraSpots = Sandbox.Self.GetObjects<CobraSpot>();
            _currentSpot = _cobraSpots.Where(cp => cp.IsInitialPosition).First();

            if (_isCarnival) {
                _carnivalSnakesBoss = Sandbox.Self.GetObjects<CarnivalSnakesBoss>()[0];
                _cobraSpotsLeft = new List<CobraSpot>();
                _cobraSpotsRight = new List<CobraSpot>();
                for (int i = 0; i < _cobraSpots.Count; i++) {
                    if (_cobraSpots[i].isLeftSpot)
                        _cobraSpotsLeft.Add(_cobraSpots[i]);
                    else
                        _cobraSpotsRight.Add(_cobraSpots[i]);
                }
            }

            SetCobraSpot(_currentSpot);

            if (!_isCarnival)
                InitMusic();

            base.Initialize();
        }

        public string GetPath() {
            if (_isCarnival)
                return "Content/Enemies/DLC_BEACH/reicobra";

            return "Content/Enemies/DLC_MINIBOSS/reicobra";
        }

        public void ShowCarnivalCobra() {
            ChangeState("rise");
        }

        public void SetHP(int value) {
            MAXHP = value;
            HP = (int)MAXHP - 1;
        }

        /// <summary>
        /// The six palette entries are 0–255 channel values scaled to 0–1, so 190 becomes about
        /// 0.745; the last two entries are equal.
        /// </summary>
        private static Vector4[] InitializeColors() {
            Vector4[] colors = new Vector4[6];
            colors[0] = new Vector4(0, 190, 152, 255) / 255;
            colors[1] = new Vector4(26, 142, 142, 255) / 255;
            colors[2] = new Vector4(0, 104, 128, 255) / 255;
            colors[3] = new Vector4(0, 68, 106, 255) / 255;
            colors[4] = new Vector4(9, 35, 83, 255) / 255;
            colors[5] = new Vector4(9, 35, 83, 255) / 255;
            return colors;
        }

        public void InitMusic() {
            // The theme loops between 12800 ms and 51200 ms. OnStartDead later jumps to 51200 ms
            // and turns looping off, so the part after the loop plays once.
            SoundManager.soundList["bossTheme"].setLoopPoints(12800, FMOD.TIMEUNIT.MS, 51200, FMOD.TIMEUNIT.MS);
            bossMusic = SoundManager.PlaySound("bossTheme", false, ChannelGroupManager.SceneMusic);
            bossMusic.setVolume(0.6f);
        }

        /// <summary>
        /// Sound files become FMOD sounds keyed by file name and loaded from a .wav under Content/.
        /// Every other file is loaded as a texture, and a texture that loads as null gets no sprite
        /// in the provider.
        /// </summary>
        private void RegisterTextures(Spriter spriter, string spriterName, DefaultProviderFactory<ISprite, string> providerFactory) {
            foreach (var folder in spriter.Folders) {
                foreach (var file in folder.Files) {
                    if (file.Type == SpriterFileType.Sound) {
                        var filePath = "Content/" + FormatPath(folder, file, spriterName) + ".wav";

                        var sound = SoundManager.CreateSound(file.Name, filePath, FMOD.MODE.LOOP_OFF | FMOD.MODE._2D);
                        providerFactory.SetSound(spriter, folder, file, file.Name);

                        continue;
                    }

                    var path = FormatPath(folder, file, spriterName);

                    Texture2D texture = null;

                    texture = Loader.Load<Texture2D>(path, Loader.ContentGroup.LEVEL);

                    if (texture != null) {
                        var sprite = new TextureSprite(texture);
                        providerFactory.SetSprite(spriter, folder, file, sprite);
                    }
                }
            }
        }

        /// <summary>
        /// With spriterName "Enemies/DLC_MINIBOSS/reicobra", folder "head" and file "eye.png", the
        /// result is "Enemies/DLC_MINIBOSS/reicobra/head/eye". With an empty folder name the folder
        /// part is left out.
        /// </summary>
        private string FormatPath(SpriterFolder folder, SpriterFile file, string spriterName) {
            var filename = System.IO.Path.GetFileNameWithoutExtension(file.Name);

            if (string.IsNullOrEmpty(folder.Name))
                return string.Format("{0}/{1}", spriterName, filename);

            return string.Format("{0}/{1}/{2}", spriterName, folder.Name, filename);
        }

        /// <summary>
        /// Flips which side list SeekNewCobraSpot draws from in carnival mode; it has no effect
        /// after UnlockFreeMovement or outside carnival mode.
        /// </summary>
        public void ChangeSpawnSide() {
            _spawnLeft = !_spawnLeft;
        }

        public void UnlockFreeMovement() {
            _freeMovement = true;
        }

        private bool _peakedOnce;

        /// <summary>
        /// The facing is updated every frame while peeking. In the standalone fight it is set to
        /// true when the hero is to the right; in carnival mode it follows the side of the current
        /// spot.
        /// </summary>
        private void UpdatePeek() {
            if (_isCarnival)
                flipHorizontal = _currentSpot.isLeftSpot;
            else
                flipHorizontal = Position.X < _hero.Position.X;
        }

        /// <summary>
        /// A hero within 110 units gets one retreat-and-teleport before the boss rises. For
        /// example, on the first peek with the hero 80 units away and _peakedOnce false, the boss
        /// retreats and sets the flag; on the next peek the flag forces rise and clears it.
        /// </summary>
        private void OnFinishPeek() {
            // Let's give the player two chances to hit the cobra face
            if (Vector2.Distance(Position, _hero.Position) > 110 || _peakedOnce || HP <= 0) {
                ChangeState("rise");
                _peakedOnce = false;
            } else {
                ChangeState("retreat");
                _peakedOnce = true;
            }
        }

        private void UpdateRetreat() {
        }

        private void OnFinishRetreat() {
            ChangeState("teleporting");
        }

        /// <summary>
        /// The countdown runs in update frames: 60 calls to UpdatePreIdle pass before spit starts.
        /// </summary>
        private void OnStartPreIdle() {
            _idlePreCounter = 60;
        }

        private void UpdatePreIdle() {
            if (--_idlePreCounter <= 0)
                ChangeState("spit");
        }

        private void OnStartSpit() {
            _alreadySpitBarrel = false;
        }

        /// <summary>
        /// The barrel point exists only on some animation frames. The flag, reset in OnStartSpit,
        /// makes sure the first frame that has the point launches exactly one barrel per spit.
        /// </summary>
        private void UpdateSpit() {
            if (_alreadySpitBarrel || !animation.HasPoint("barrel_point"))
                return;

            _alreadySpitBarrel = true;

            var barrel = BarrelManager.GetNextBarrel(GetHealthRatio());
            barrel.Position = animation.GetPoint("barrel_point");
            // A flipped boss faces right, so the barrel moves +2 in X; otherwise it moves -2. In
            // both cases it moves up at -2.
            barrel.Velocity.X = flipHorizontal ? 2 : -2;
            barrel.Velocity.Y = -2;



            Sandbox.Self.AddObject(barrel);
        }

        private void OnFinishSpit() {
            ChangeState("idle_pos");
        }

        /// <summary>
        /// The boss turns toward the hero once at the start and shifts the drawing by one pixel in
        /// that direction; OnFinishSpitWall resets the offset to 0.
        /// </summary>
        private void OnStartSpitWall() {
            flipHorizontal = Position.X < _hero.Position.X;
            animation.DrawOffset.X = flipHorizontal ? -1 : 1;
            _alreadySpitBarrel = false;
        }

        private void UpdateSpitWall() {
            if (_alreadySpitBarrel || !animation.HasPoint("barrel_point"))
                return;

            _alreadySpitBarrel = true;

            var barrel = BarrelManager.GetNextBarrel(GetHealthRatio());
            barrel.Position = animation.GetPoint("barrel_point");
            barrel.Velocity.X = flipHorizontal ? 2 : -2;
            barrel.Velocity.Y = -2;

            Sandbox.Self.AddObject(barrel);
        }

        /// <summary>
        /// The draw offset must be cleared here, or the one-pixel shift would stay in later
        /// animations.
        /// </summary>
        private void OnFinishSpitWall() {
            animation.DrawOffset.X = 0;
            ChangeState("teleporting");
        }

        /// <summary>
        /// Same 60-frame countdown as idle_pre, but it leads to dive.
        /// </summary>
        private void OnStartPosIdle() {
            _idlePosCounter = 60;
        }

        private void UpdatePosIdle() {
            if (--_idlePosCounter <= 0)
                ChangeState("dive");
        }

        private void UpdateDive() {

        }

        private void OnFinishDive() {
            ChangeState("teleporting");
        }

        /// <summary>
        /// The teleport lasts 120 frames once enraged and 160 otherwise. The total is kept so that
        /// UpdateTeleporting can find the midpoint.
        /// </summary>
        private void OnStartTeleporting() {
            _teleportingCounter = IsPissed ? 120 : 160;
            _totalTeleportingDuration = _teleportingCounter;
        }

        /// <summary>
        /// The move happens when the counter equals half the total, which means 80 of 160 or 60 of
        /// 120. The counter drops by exactly one per frame, so this is reached once. The spot is
        /// changed before the particles and barrels so that both use the new _currentSpot; the
        /// particles get half of the remaining frames, which is 40 of 80.
        /// </summary>
        private void UpdateTeleporting() {
            if (_teleportingCounter == _totalTeleportingDuration / 2) {
                SetCobraSpot(SeekNewCobraSpot());
                _currentSpot.CreateSpawningParticles(_teleportingCounter / 2);
                CreateSpawningBarrels();
            }

            if (--_teleportingCounter <= 0) {
                // Horizontal spots lead to the peek attack; every other spot kind lead to the wall
                // spit.
                if (_currentSpot is HorizontalCobraSpot)
                    ChangeState("peek");
                else
                    ChangeState("spit_wall");
            }
        }

        /// <summary>
        /// The health ratio sets the barrel count: below 0.30 two barrels, below 0.55 one, below
        /// 0.78 one half of the time, and none at 0.78 or more. For example, HP 40 of 100 gives 0.4
        /// and one barrel. Each SeekNewCobraSpot call picks on its own, so both barrels can come
        /// from the same spot.
        /// </summary>
        private void CreateSpawningBarrels() {
            float ratio = GetHealthRatio();

            if (ratio < 0.30f) {
                SeekNewCobraSpot().SpawnBarrel(_teleportingCounter / 2, ratio);
                SeekNewCobraSpot().SpawnBarrel(_teleportingCounter / 2, ratio);
                return;
            }

            if (ratio < 0.55f) {
                SeekNewCobraSpot().SpawnBarrel(_teleportingCounter / 2, ratio);
                return;
            }

            if (ratio < 0.78f) {
                if (RNG.NextFloat() < 0.5f)
                    SeekNewCobraSpot().SpawnBarrel(_teleportingCounter / 2, ratio);
                return;
            }
        }

        /// <summary>
        /// The handler is swapped and the same-named animation restarted unless changeAnimation is
        /// false; stateChanged is set in both cases.
        /// </summary>
        public override void ChangeState(string state, bool changeAnimation = true) {
            currentState = states[state];
            if (changeAnimation)
                animation.Play(state);

            stateChanged = true;
        }

        /// <summary>
        /// The facing is set once as the boss emerges, using the same rule as UpdatePeek, and 16
        /// burst particles come from the current spot.
        /// </summary>
        private void OnStartRise() {
            if (_isCarnival)
                flipHorizontal = _currentSpot.isLeftSpot;
            else
                flipHorizontal = Position.X < _hero.Position.X;
 
            _currentSpot.CreateBurstParticles(16);
        }

        private void UpdateRise() {
        }

        /// <summary>
        /// In carnival mode the partner boss plays its attack phrase before this boss moves on to
        /// idle_pre.
        /// </summary>
        private void OnFinishRise() {
            if (_isCarnival)
                _carnivalSnakesBoss.PlayPullerPhrase("SnakeKingAttack", 2);

            ChangeState("idle_pre");
        }

        private void UpdateDead() {
        }

        /// <summary>
        /// Carnival mode hands the death over to the partner boss. The standalone fight stops the
        /// music loop at its end point and stops the stage timer.
        /// </summary>
        private void OnStartDead() {
            if (_isCarnival) {
                _carnivalSnakesBoss.KillKingCobra();
            } else {
                bossMusic.setMode(FMOD.MODE.LOOP_OFF);
                bossMusic.setPosition(51200, FMOD.TIMEUNIT.MS);
                src.Engine.StageTimeCounter.StopTime();
            }
        }

        /// <summary>
        /// Standalone: grants the achievements, schedules ChangeLevel after 480 ticks and sets kill
        /// so that Draw stops. It then scatters 300 falling sparkles over the widened camera area.
        /// </summary>
        private void OnFinishDead() {
            if (!_isCarnival) {
                AchievementSystem.Achieve(10);
                if (CanRecieveAchievement) SteamManager.ToggleAchievement("NO_DAMAGE_MINIBOSS1");
                ActionTimer t = new ActionTimer(480, ChangeLevel, false);
                kill = true;

                Sandbox.Self.AddObject(new ScreenFlash(120, 0.025f));

                // The top edge moves up 300 and the height grows by 150, so the bottom edge moves
                // up 150. For example, bounds at Y 0 with height 270 become Y -300 with height
                // 420, covering -300 to 120.
                Rectangle area = Sandbox.Self.camera.GetCameraBounds();
                area.Y -= 300;
                area.Height += 150;
                for (int i = 0; i < 300; i++) {
                    var particle = new AnimatedParticle(
                            Loader.LoadTexture("Particles/sparkle" + RNG.NextInt(1, 4), Loader.ContentGroup.LEVEL),
                            RNG.NextVector2(area),
                            2,
                            6,
                            LoopType.InfiniteLoop);
                    particle.alpha = 2.8f;
                    particle.alphaDecay = .01f;

                    particle.velocity.Y = RNG.NextFloat(0.65f, 2);
                    Sandbox.Self.particleLayers[RNG.NextInt(0, 4)].AddSimpleParticle(particle);
                }
            } else {
                // Carnival: uses the same widened area and sparkles, but adds a 15-frame screen
                // flash for each of the 300 particles.
                kill = true;

                for (int i = 0; i < 300; i++) {
                    Rectangle bounds = Sandbox.Self.camera.GetCameraBounds();
                bounds.Y -= 300;
                bounds.Height += 150;

                    var particle = new AnimatedParticle(
                            Loader.LoadTexture("Particles/sparkle" + RNG.NextInt(1, 4), Loader.ContentGroup.LEVEL),
                            RNG.NextVector2(bounds),
                            2,
                            6,
                            LoopType.InfiniteLoop);
                    particle.alpha = 2.8f;
                    particle.alphaDecay = .01f;

                    particle.velocity.Y = RNG.NextFloat(0.65f, 2f);
                    Sandbox.Self.particleLayers[RNG.NextInt(0, 4)].AddSimpleParticle(particle);

                    Sandbox.Self.AddObject(new ScreenFlash(15, 0.025f));
                }
            }
        }

        /// <summary>
        /// Position and _currentSpot always change together. FindIdealSpot compares against
        /// _currentSpot, so later searches avoid the spot's height.
        /// </summary>
        private void SetCobraSpot(CobraSpot cobraSpot) {
            Position = cobraSpot.GetSpawnPosition();
            _currentSpot = cobraSpot;
        }

        /// <summary>
        /// Spots are first filtered by FindIdealSpot, within the active side list in carnival mode
        /// without free movement and from all spots otherwise. If none pass, any spot from that
        /// same list is picked, and this can be the current one.
        /// </summary>
        private CobraSpot SeekNewCobraSpot() {
            IEnumerable<CobraSpot> validSpots;
            Func<CobraSpot, bool> position = FindIdealSpot;

            if (_isCarnival && !_freeMovement)
                if (_spawnLeft)
                    validSpots = _cobraSpotsLeft.Where(position);
                else
                    validSpots = _cobraSpotsRight.Where(position);
            else
                validSpots = _cobraSpots.Where(position);

            if (validSpots.Count() > 0)
                return validSpots.GetRandomElement<CobraSpot>(RNG.rand);

            if (_isCarnival && !_freeMovement)
                if (_spawnLeft)
                    return _cobraSpotsLeft.GetRandomElement<CobraSpot>(RNG.rand);
                else
                    return _cobraSpotsRight.GetRandomElement<CobraSpot>(RNG.rand);

            return _cobraSpots.GetRandomElement<CobraSpot>(RNG.rand);
        }

        /// <summary>
        /// A spot qualifies when its spawn Y differs from the current spot's, it is 100 to 500
        /// units from the hero horizontally (both bounds excluded), its Y is within 190 above to
        /// 220 below the hero, and it is not Busy. For example, with the hero at (400, 300), a spot
        /// at (600, 250) is 200 away and 250 lies between 110 and 520, so it passes.
        /// </summary>
        public bool FindIdealSpot(CobraSpot cs) {
            Vector2 pos = cs.GetSpawnPosition();
            float distX = MathHelper.Distance(pos.X, _hero.Position.X);
            bool diffSpot = cs.GetSpawnPosition().Y != _currentSpot.GetSpawnPosition().Y;
            bool distNear = distX > 100 && distX < 500;
            bool verticalOk = pos.Y > _hero.Position.Y - 190 && pos.Y < _hero.Position.Y + 220;

            return diffSpot && distNear && verticalOk && !cs.Busy;
        }

        /// <summary>
        /// Debug view: the current spot is drawn green, spots passing FindIdealSpot light green,
        /// and the rest pale violet red.
        /// </summary>
        private void DrawDebugSpots(SpriteBatch sb) {
            for (int i = 0; i < _cobraSpots.Count; i++) {
                CobraSpot cs = _cobraSpots[i];

                Color color = FindIdealSpot(cs) ? Color.LightGreen : Color.PaleVioletRed;
                if (cs == _currentSpot)
                    color = Color.Green;

                sb.DrawRectangle(cs.Bounds, color);
            }
        }

        public bool IsDead() {
            return kill;
        }

        /// <summary>
        /// Collision follows the animation's collision_bound rectangle. Until the animator has
        /// frame data, the previous bounds are kept.
        /// </summary>
        public override void CalculateCollisionBounds() {
            animation.Position = Position;
            if (animation.FrameData == null)
                return;
            collisionBounds = animation.GetRectangle("collision_bound");
        }

        /// <summary>
        /// The animation advances before the state handler runs in base.Update, so points,
        /// rectangles and callbacks reflect this frame. The spots are updated every frame so that
        /// their barrels and particles progress even away from the boss.
        /// </summary>
        public override void Update(GameTime gameTime) {
            animation.Position = Position;
            animation.Update(gameTime.ElapsedGameTime.Milliseconds);
            UpdateBarrels();

            VerifyHurtHero();
            VerifyIsPissed();
            base.Update(gameTime);
            ControlCamera();
            VerifyAditionalHitboxes();
        }

        /// <summary>
        /// Once enraged, the red colorize factor climbs 0.01 per frame and reaches 1 after 100
        /// frames, and the animation runs at 1.3 speed; nothing here reverts either change.
        /// </summary>
        private void VerifyIsPissed() {
            if (IsPissed) {
                _colorizeFactor = _colorizeFactor.StepTowards(1, 0.01f);
                animation.Speed = 1.3f;
            }
        }

        private void UpdateBarrels() {
            foreach (CobraSpot spot in _cobraSpots) {
                spot.UpdateParticles();
                spot.Update();
            }
        }

        /// <summary>
        /// A second, animation-driven hitbox lets sword hits land on other body parts. An empty
        /// rectangle means the current frame has none. Each hit passes invulTime 10 and puts a hit
        /// particle at the center of the overlap.
        /// </summary>
        private void VerifyAditionalHitboxes() {
            var hb = animation.GetRectangle("hitbox");
            if (hb == Rectangle.Empty)
                return;

            foreach (var sword in Sandbox.Self.hero.swordBounds) {
                if (sword.Intersects(hb) && Hurt(1, 10)) {
                    var intersect = Rectangle.Intersect(hb, sword);
                    Sandbox.Self.particleLayers[3].AddSimpleParticle(new Particle(Loader.LoadTexture("Particles/dano", Loader.ContentGroup.LEVEL), intersect.Center.ToVector2()) { alphaDecay = .1f });
                }
            }
        }

        /// <summary>
        /// With MAXHP 100 the boss becomes enraged at HP 50 or less.
        /// </summary>
        public bool IsPissed {
            get { return HP <= MAXHP / 2f; }
        }

        private void DebugAnimationVar(string varName) {
            if (!animation.FrameData.AnimationVars.ContainsKey(varName)) return;
            Console.WriteLine("VAR {0}: IntValue: {1}  FloatValue {2}, StringValue: {3}",
                varName,
                animation.FrameData.AnimationVars[varName].IntValue,
                animation.FrameData.AnimationVars[varName].FloatValue,
                animation.FrameData.AnimationVars[varName].StringValue);
        }

        private void ControlCamera() {
        }

        /// <summary>
        /// The effect list is rebuilt every frame. The red skin is added while enraged, with
        /// brightness 1 + 0.5 × factor, up to 1.5. The white tint is added while tintTimer is
        /// positive, which Hurt sets to 5.
        /// </summary>
        public override void Draw(SpriteBatch spriteBatch) {
            if (kill)
                return;

            if (OnGround)
                Position.Y = (int)Position.Y;

            animation.Position = Position;

            _effectList.Clear();

            if (IsPissed) {
                _effectFactor.SetValue(_colorizeFactor);
                _effectAddedBrightness.SetValue(1f + 0.5f * _colorizeFactor);
                _effectList.Add(_redSkin);
            }

            if (tintTimer > 0) {
                _tintEffectColor.SetValue(Color.White.ToVector4());
                _effectList.Add(ShaderManager.tintEffect);
            }

            animation.DrawShaded(_effectList, spriteBatch, Color.White);
            
            if (HeroGame.DrawDebug) {
                DrawDebugSpots(spriteBatch);
                spriteBatch.DrawRectangle(collisionBounds, Color.Red * .5f);
                spriteBatch.DrawRectangle(collisionBounds, Color.LightSeaGreen * .8f);
                spriteBatch.DrawRectangle(new Rectangle(Position.intX(), Position.intY(), 2, 2), Color.Red * .8f);
            }

        }

        /// <summary>
        /// A hit is refused during invulnerability, after death, or while the animation variable
        /// inInvul is "1"; that last case still sets the invulnerability time. Carnival damage is
        /// doubled, while the standalone fight always takes 1 per hit.
        /// </summary>
        public override bool Hurt(int damage, int invulTime = 0) {
            if (this.invulTime > 0)
                return false;

            if (HP <= 0)
                return false;

            if (animation.FrameData.AnimationVars.ContainsKey("inInvul")
                && animation.FrameData.AnimationVars["inInvul"].StringValue == "1"
                ) {
                this.invulTime = invulTime;
                return false;
            }

            if (_isCarnival)
                damage *= 2;
            else
                damage = 1;

            // The share forwarded to the partner is capped at the HP left. For example, at HP 3 a
            // carnival hit of 2 becomes 4, so 3 is forwarded and HP drops to -1.
            int remainingHP = HP - damage > 0 ? damage : HP;

            HP -= damage;

            if (_isCarnival)
                _carnivalSnakesBoss.Hurt(remainingHP);

            // The check on the state name keeps a second lethal hit from restarting the death
            // animation.
            if (HP <= 0 && currentState.name != "morte")
                ChangeState("morte");

            this.invulTime = invulTime;
            tintTimer = 5;

            return base.Hurt(damage, invulTime);
        }

        /// <summary>
        /// Reads this frame's hurt rectangle from the animation and deals 4 damage to the hero on
        /// overlap, with force 1.
        /// </summary>
        private void VerifyHurtHero() {
            _hurtBounds = animation.GetRectangle("hurt");

            if (_hurtBounds.Intersects(Sandbox.Self.hero.collisionBounds)) {
                float force = 1f;
                bool hitDone = Sandbox.Self.hero.Hurt(4, _hurtBounds, true, false, force);
            }
        }

        public override string CalculateDrops() {
            return "NoDrop";
        }

        public Texture2D LoadHealthBarTexture() {
            return Loader.LoadLanguageDependentTexture("Hud/HealthBar/HP_name_reicobra", Loader.ContentGroup.LEVEL);
        }

        /// <summary>
        /// HP is an int and MAXHP a float, so this is a fractional ratio, such as 0.97 at the
        /// start.
        /// </summary>
        public float GetHealthRatio() {
            return HP / MAXHP;
        }

        /// <summary>
        /// Marks the miniboss of the current world as beaten, for example "Miniboss5Beaten" in
        /// world 5, and saves the game. It then sends the player to stage 3 of world 1 at
        /// checkpoint 2 and starts the stage change.
        /// </summary>
        private void ChangeLevel() {
            Sandbox.Self.nextWorld = Sandbox.Self.currentWorld;
            Save.StageSave.saveInfo.globalSwitches.SetSwitch("Miniboss" + Sandbox.Self.currentWorld + "Beaten", true);
            Save.StageSave.saveInfo.globalSwitches.SetSwitch("minibossKilled", true);
            Save.CurrentSave = Save.StageSave;
            Save.SaveGame();
            Sandbox.Self.nextStage = 3;
            Sandbox.Self.nextWorld = 1;
            Sandbox.Self.checkPoint = 2;
            Sandbox.Self.changingStage = true;
            Sandbox.Self.drawAlpha = -6;
        }
    }
}
