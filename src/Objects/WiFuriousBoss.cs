/*
 * Runs a boss enemy as a state machine keyed by strings, where each state name is also the name of
 * a Spriter animation. Each state has a per-tick update, and start and finish callbacks on the
 * main animator move it from one state to the next. From Idle, a weighted randomizer picks the
 * next attack: dash, laser sweep, lemon volleys, floor wave or teleport. Melee and projectile
 * counters cut into the idle phase when the hero, a fireball or a boomerang comes close. Named
 * points and rectangles in the current animation frame give the hitboxes, muzzle positions and
 * light position, and low health switches on a faster, reddened phase. Death ends in particles,
 * music and a cutscene, and Initialize must run first because it fetches the arena markers that
 * every move uses.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using System.IO;
using FMOD;
using MelneTia.Engine.Utils;
using MelneTia.Core;
using MelneTia.Scenes;
using Microsoft.Xna.Framework.Graphics;
using MelneTia.HUD;
using MelneTia.Objects.Bosses;
using MelneTia.Engine.Core;
using MelneTia.Engine.Core.Objects;
using SpriterDotNet.MonoGame;
using SpriterDotNet.MonoGame.Sprites;
using SpriterDotNet.Providers;
using SpriterDotNet;
using MelneTia.Objects.Projectiles;
using Rectangle = Microsoft.Xna.Framework.Rectangle;
using MelneTia.Objects.GameObjects;
using MelneTia.Engine.Core.Particles;
using MelneTia.Objects.Enemies;
using MelneTia.Engine.Music;
using Penumbra;
using MelneTia.Engine;

namespace MelneTia.Objects
{
    /// <summary>
    /// Fireballs and boomerangs reach the boss through Burn and Interact, and they and both
    /// hurt-immunity queries all go through the same rules in CanColideWithProjectile; the health
    /// bar reads GetHealthRatio and lighting reads GetLight.
    /// </summary>
    class WiFuriousBoss : Enemy, IHealthBar, IBurnable, IBoomerangable, ILightSource
    {
        /// <summary>
        /// A single light instance is reused for the whole fight: GetLight sets its look and
        /// UpdateLight only moves it to the center point.
        /// </summary>
        PointLight light = new PointLight();

        /// <summary>
        /// Set by SetupAction before the entry state starts, because OnFinishShootStartSolo,
        /// OnStartTeleportOut, OnFinishTeleportOut, UpdateCounter, the counter gates and
        /// VerifyHurtHero all branch on it.
        /// </summary>
        WifiActions _currentAction;
        /// <summary>
        /// Which arena edge the boss stands on; it starts Right to match Initialize placing X at
        /// the arena's right edge, dash, laser and teleport toggle it, and facing is derived from
        /// it (Left means mirrored).
        /// </summary>
        WifiPositions _currentPosition = WifiPositions.Right;

        /// <summary>
        /// Down selects the ground randomizer and allows the melee counter; Up, set only by a
        /// TeleportUp, selects the flying randomizer and leaves gravity off.
        /// </summary>
        WifiVerticalPositions _currentVertical = WifiVerticalPositions.Down;

        /// <summary>
        /// Filled lazily by VerifyMoveRegistration; RandomizeNextAction picks between the two by
        /// vertical position.
        /// </summary>
        WeightedStateRandomizer<WifiActions> _stateRandomizer;
        WeightedStateRandomizer<WifiActions> _flyingStateRandomizer;

        ShadedMonoGameAnimator animation;
        ShadedMonoGameAnimator animationEffects;

        Rectangle _hurtBounds;
        /// <summary>
        /// Chances for the Beware and Laughing idle variations, rolled in VerifyIdleEntry and put
        /// back to their defaults whenever one of them fires.
        /// </summary>
        float _defaultBewareChance = 0.05f;
        float _bewareChance = 0.05f;
        float _defaultLaughtChance = 0.15f;
        float _laughtChance = 0.15f;

        /// <summary>
        /// Parameter of the shared tint effect; Draw sets it to white while tintTimer is above
        /// zero, which Hurt sets to 5 on each accepted hit.
        /// </summary>
        EffectParameter _tintEffectColor;

        BossHealthBar _bossHealthBar;

        Hero _hero;

        /// <summary>
        /// Shader used as the angry-phase skin; the constructor gives it a tint and a six-entry
        /// color table, and Draw adds it once IsPissed holds.
        /// </summary>
        Effect _redSkin;

        readonly EffectParameter _effectFactor;
        readonly EffectParameter _effectAddedBrightness;
        /// <summary>
        /// Ramps from 0 toward 1.3 in VerifyIsPissed and feeds the red-skin shader's factor and
        /// brightness.
        /// </summary>
        float _colorizeFactor;

        /// <summary>
        /// Effect list rebuilt on every Draw; it is cleared first so effects from the previous
        /// frame do not pile up.
        /// </summary>
        readonly List<Effect> _effectList = new List<Effect>();

        public float LifeRatio
        {
            get
            {
                // With HP 49 and MAXHP 50 at the start this gives 0.98; MAXHP being a float makes
                // the division floating-point.
                return HP / MAXHP;
            }
        }

        public FMOD.Channel bossMusic;

        public float MAXHP;

        /// <summary>
        /// Holds the animation's "center" point; the melee counter range, the light and the
        /// ethereal shockwaves all use its position instead of Position.
        /// </summary>
        DynamicObject _centerObject;

        public bool flipHorizontal
        {
            get
            {
                // Facing is stored only as the sign of the X scale; the setter writes both
                // animators so body and effects mirror together, and it keeps the current Y scale.
                return animation.Scale.X == -1;
            }
            set
            {
                animation.Scale = animationEffects.Scale = new Vector2(value ? -1 : 1, animation.Scale.Y);
            }
        }

        /// <summary>
        /// Area of the "WiFiRange" marker: its left and right edges are the two standing spots and
        /// the dash and laser endpoints, and its top and bottom are the teleport heights.
        /// </summary>
        Rectangle _arena;
        /// <summary>
        /// Hookshot anchors switched on during Caution and off at DashEnd, so the hero can use them
        /// while the dash threat lasts.
        /// </summary>
        List<WifiHookshotTarget> _hookshotTargets;

        GlitchShader _glitchShader;

        /// <summary>
        /// Mirrors the hero's ethereal mode (see UpdateEtherial); while set, projectiles cannot hit
        /// the boss, the Edgy shader is drawn, and the flag is passed on to the hero's Hurt calls.
        /// </summary>
        bool _etheral;
        readonly Effect _etherealShader;
        readonly EffectParameter _etherealShaderOffsetYParameter;
        readonly EffectParameter _etheralPixelSizeParam;

        readonly Effect _dashShader;

        readonly EffectParameter _dashStrengthParam;
        readonly EffectParameter _dashSpeedParam;
        readonly EffectParameter _dashFrequencyParam;
        readonly EffectParameter _dashTimeParam;
        readonly EffectParameter _dashDirectionParam;

        /// <summary>
        /// Passed to the dash shader as its direction: 1 when the dash starts from the right edge,
        /// -1 when it starts from the left.
        /// </summary>
        float _dashDirecton;
        /// <summary>
        /// Dash shader strength from 0 to 1; Draw applies the dash shader only while it is above
        /// zero.
        /// </summary>
        float _dashStrenghtMultiplier;

        public bool IsPissed
        {
            get
            {
                // With MAXHP 50 this holds from HP 25 downward (25 / 50 = 0.5); since each
                // accepted hit removes one HP, it begins after 24 hits from the starting 49.
                return LifeRatio <= 0.5f;
            }
        }

        /// <summary>
        /// Area of the "WaveLimits" marker, handed to each floor wave that ShotFloorIdle spawns.
        /// </summary>
        Rectangle _waveLimits;

        /// <summary>
        /// Looping fly and laser channels are kept so that LaserEnd can release their loops and
        /// OnStartDeath can stop them.
        /// </summary>
        Channel _wifiFlyChannel;
        Channel _wifiLaserChannel;

        /// <summary>
        /// Builds the body and effects animators, registers each state's update delegate and the
        /// animation callbacks that chain states together, sets the starting stats, hooks the
        /// health bar and glitch shader into global lists, and registers shaders and sounds.
        /// </summary>
        public WiFuriousBoss() : base(null, null)
        {
            var streamReader = new StreamReader("Content/Enemies/bossWifi/Roboteador_final.scml");
            Spriter spriter = SpriterReader.Default.Read(streamReader.ReadToEnd());
            DefaultProviderFactory<ISprite, string> providerFactory = new DefaultProviderFactory<ISprite, string>(new Config());
            RegisterTextures(spriter, "Enemies/bossWifi", providerFactory);
            animation = new ShadedMonoGameAnimator(spriter.Entities[0], providerFactory);
            animation.Position = Position;
            animation.DrawOffset.Y = 1;

            // The effects animator must have animations with the same names as the body, because
            // ChangeState plays the state name on both animators.
            var streamReader2 = new StreamReader("Content/Enemies/bossWifi/Roboteador_final-effecs.scml");
            Spriter spriter2 = SpriterReader.Default.Read(streamReader2.ReadToEnd());
            DefaultProviderFactory<ISprite, string> providerFactory2 = new DefaultProviderFactory<ISprite, string>(new Config());
            RegisterTextures(spriter2, "Enemies/bossWifi", providerFactory2);
            animationEffects = new ShadedMonoGameAnimator(spriter2.Entities[0], providerFactory2);
            animationEffects.Position = Position;
            animationEffects.DrawOffset.Y = 1;

            _redSkin = Loader.Load<Effect>("Shaders/Gorillize", Loader.ContentGroup.LEVEL);
            _redSkin.Parameters["tintColor"].SetValue(new Color(255, 131, 131).ToVector4());
            // The table holds six colors built by InitializeColors with components between 0 and
            // 1.
            _redSkin.Parameters["colors"].SetValue(InitializeColors());

            _effectFactor = _redSkin.Parameters["factor"];
            _effectAddedBrightness = _redSkin.Parameters["addedBrightness"];
            

            _tintEffectColor = ShaderManager.tintEffect.Parameters["tintColor"];

            _stateRandomizer = new WeightedStateRandomizer<WifiActions>();
            _flyingStateRandomizer = new WeightedStateRandomizer<WifiActions>();

            // A state whose update is None does nothing per tick and only leaves through an
            // animation callback or an outside ChangeState call.
            AddState("CutsceneWait", None);

            AddState("DeathClassic", UpdateDeath);
            AddState("DeathPostClassic", UpdatePostDeath);

            // Beware and Laughing reuse UpdateIdle, so the idle countdown and the melee counter
            // check keep running during these variations.
            AddState("Beware", UpdateIdle);

            AddState("Caution", UpdateCaution);
            AddState("DashStart", UpdateDashStart);
            AddState("DashIdle", UpdateDashIdle);
            AddState("DashEnd", UpdateDashEnd);

            AddState("Idle", UpdateIdle);
            AddState("IdleCutscene", None);

            AddState("LaserLeveling", UpdateLaserLeveling);
            AddState("LaserDeLeveling", UpdateLaserDeLeveling);
            AddState("LaserStart", UpdateLaserStart);
            AddState("LaserIdle", UpdateLaserIdle);
            AddState("LaserEnd", UpdateLaserEnd);

            AddState("ShootStart", UpdateShootStart);
            AddState("ShootStartSolo", UpdateShootStartSolo);
            AddState("ShootStraightSolo", UpdateShootStraightSolo);
            AddState("ShootStraightDouble", UpdateShootStraightDouble);

            AddState("ShootUp", UpdateShootUp);
            AddState("ShootDown", UpdateShootDown);

            AddState("ShootEnd", UpdateShootEnd);
            AddState("ShootEndSolo", UpdateShootEnd);

            AddState("TeleportOut", UpdateTeleportOut);
            AddState("TeleportIn", UpdateTeleportIn);
            AddState("TeleportInCutscene", None);

            AddState("Counter", UpdateCounter);

            AddState("Laughing", UpdateIdle);

            // Melee Counter and CounterProjectiles share one update and one set of callbacks;
            // UpdateCounter tells them apart by _currentAction.
            AddState("CounterProjectiles", UpdateCounter);

            AddState("ShotFloorStart", UpdateShotFloorStart);
            AddState("ShotFloorCharge", UpdateShotFloorCharge);
            AddState("ShotFloorIdle", UpdateShotFloorIdle);
            AddState("ShotFloorEnd", UpdateShotFloorEnd);

            // animation start callbacks

            animation.AddStartCallback("DeathClassic", OnStartDeath);
            animation.AddStartCallback("DeathPostClassic", OnStartPostDeath);

            animation.AddStartCallback("Caution", OnStartCaution);

            animation.AddStartCallback("DashStart", OnStartDashStart);
            animation.AddStartCallback("DashIdle", OnStartDashIdle);
            animation.AddStartCallback("DashEnd", OnStartDashEnd);

            animation.AddStartCallback("Idle", OnStartIdle);

            animation.AddStartCallback("LaserLeveling", OnStartLaserLeveling);
            animation.AddStartCallback("LaserDeLeveling", OnStartLaserDeLeveling);
            animation.AddStartCallback("LaserStart", OnStartLaserStart);
            animation.AddStartCallback("LaserIdle", OnStartLaserIdle);
            animation.AddStartCallback("LaserEnd", OnStartLaserEnd);

            animation.AddStartCallback("ShootStart", OnStartShootStart);
            animation.AddStartCallback("ShootStartSolo", OnStartShootStartSolo);
            animation.AddStartCallback("ShootStraightSolo", OnStartShootStraightSolo);
            animation.AddStartCallback("ShootStraightDouble", OnStartShootStraightDouble);

            animation.AddStartCallback("ShootUp", OnStartShootUp);
            animation.AddStartCallback("ShootDown", OnStartShootDown);

            animation.AddStartCallback("ShootEnd", OnStartShootEnd);
            animation.AddStartCallback("ShootEndSolo", OnStartShootEnd);

            animation.AddStartCallback("TeleportOut", OnStartTeleportOut);
            animation.AddStartCallback("TeleportIn", OnStartTeleportIn);

            animation.AddStartCallback("Counter", OnStartCounter);
            animation.AddStartCallback("CounterProjectiles", OnStartCounter);

            animation.AddStartCallback("ShotFloorStart", OnStartShotFloorStart);
            animation.AddStartCallback("ShotFloorCharge", OnStartShotFloorCharge);
            animation.AddStartCallback("ShotFloorIdle", OnStartShotFloorIdle);
            animation.AddStartCallback("ShotFloorEnd", OnStartShotFloorEnd);

            // animation finish callbacks

            animation.AddFinishCallback("DeathClassic", OnFinishDeath);
            animation.AddFinishCallback("DeathPostClassic", OnStartPostDeath);
            animation.AddFinishCallback("Beware", OnFinishBeware);

            animation.AddFinishCallback("Laughing", OnFinishLaughing);

            animation.AddFinishCallback("Caution", OnFinishCaution);

            animation.AddFinishCallback("DashStart", OnFinishDashStart);
            animation.AddFinishCallback("DashIdle", OnFinishDashIdle);
            animation.AddFinishCallback("DashEnd", OnFinishDashEnd);

            animation.AddFinishCallback("Idle", OnFinishIdle);

            animation.AddFinishCallback("LaserLeveling", OnFinishLaserLeveling);
            animation.AddFinishCallback("LaserDeLeveling", OnFinishLaserDeLeveling);
            animation.AddFinishCallback("LaserStart", OnFinishLaserStart);
            animation.AddFinishCallback("LaserIdle", OnFinishLaserIdle);
            animation.AddFinishCallback("LaserEnd", OnFinishLaserEnd);

            animation.AddFinishCallback("ShootStart", OnFinishShootStart);
            animation.AddFinishCallback("ShootStartSolo", OnFinishShootStartSolo);
            animation.AddFinishCallback("ShootStraightSolo", OnFinishShootStraightSolo);
            animation.AddFinishCallback("ShootStraightDouble", OnFinishShootStraightDouble);

            animation.AddFinishCallback("ShootUp", OnFinishShootUp);
            animation.AddFinishCallback("ShootDown", OnFinishShootDown);

            animation.AddFinishCallback("ShootEnd", OnFinishShootEnd);
            animation.AddFinishCallback("ShootEndSolo", OnFinishShootEnd);

            animation.AddFinishCallback("TeleportOut", OnFinishTeleportOut);
            animation.AddFinishCallback("TeleportIn", OnFinishTeleportIn);

            animation.AddFinishCallback("Counter", OnFinishCounter);
            animation.AddFinishCallback("CounterProjectiles", OnFinishCounter);

            animation.AddFinishCallback("ShotFloorStart", OnFinishShotFloorStart);
            animation.AddFinishCallback("ShotFloorCharge", OnFinishShotFloorCharge);
            animation.AddFinishCallback("ShotFloorIdle", OnFinishShotFloorIdle);
            animation.AddFinishCallback("ShotFloorEnd", OnFinishShotFloorEnd);

            // The cutscene teleport ends in IdleCutscene, whose update is None, so the fight loop
            // does not start from there by itself.
            animation.AddFinishCallback("TeleportInCutscene", () =>
            {
                ChangeState("IdleCutscene", true);
            });

            collidesWithSolid = true;
            ignoresSemiSolid = false;
            isSolid = false;
            // The initial state does nothing each tick, so the boss stays inert until something
            // outside this class changes its state.
            ChangeState("CutsceneWait");

            // Hurt removes exactly one HP per accepted hit, so these values mean 49 hits to kill.
            HP = 49;
            MAXHP = 50;
            _centerObject = new DynamicObject(null);
            
            _glitchShader = new GlitchShader();
            _bossHealthBar = new BossHealthBar(this);
            // The health bar is added to the HUD here and removed again in OnStartDeath.
            Sandbox.Self.hud.hudParts.Add(_bossHealthBar);
            ShaderManager.preScalingShaders.Add(_glitchShader);

            _etherealShader = Loader.Load<Effect>("Shaders/Edgy", Loader.ContentGroup.LEVEL);
            _etheralPixelSizeParam = _etherealShader.Parameters["pixelSize"];
            _etherealShaderOffsetYParameter = _etherealShader.Parameters["offsetY"];

            _dashShader = Loader.Load<Effect>("Shaders/Dash", Loader.ContentGroup.LEVEL);
            _dashStrengthParam = _dashShader.Parameters["_Strength"];
            _dashSpeedParam = _dashShader.Parameters["_Speed"];
            _dashFrequencyParam = _dashShader.Parameters["_Frequency"];
            _dashTimeParam = _dashShader.Parameters["_Time"];
            _dashDirectionParam = _dashShader.Parameters["_Direction"];

            // Sounds are registered by name for later playback; the fly, laser and warning
            // channels are kept in fields so they can be looped, trimmed or stopped from other
            // states.
            SoundManager.CreateSound("ShotFloorCharge", "Content/Enemies/bossWifi/sound/Powerup.wav", MODE.LOOP_OFF | MODE._2D);
            SoundManager.CreateSound("WifiFly", "Content/Enemies/bossWifi/sound/Fly.wav", MODE.LOOP_NORMAL | MODE._2D);
            SoundManager.CreateSound("WifiLaserIdle", "Content/Enemies/bossWifi/sound/Laser idle.wav", MODE.LOOP_NORMAL | MODE._2D);
            SoundManager.CreateSound("WifiDash", "Content/Enemies/bossWifi/sound/Dash.wav", MODE.LOOP_OFF | MODE._2D);
            SoundManager.CreateSound("WifiWarning1", "Content/Enemies/bossWifi/sound/Warning 1.wav", MODE.LOOP_BIDI | MODE._2D);
            SoundManager.CreateSound("WifiWarning2", "Content/Enemies/bossWifi/sound/Warning 2.wav", MODE.LOOP_NORMAL | MODE._2D);
            SoundManager.CreateSound("WifiFireWave", "Content/Enemies/bossWifi/sound/Fire tail.wav", MODE.LOOP_OFF | MODE._2D);
            SoundManager.CreateSound("music", "Content/Music/10/Act4/base.ogg", MODE.LOOP_NORMAL | MODE._2D);
            SoundManager.CreateSound("music2", "Content/Music/10/Act4/NaoTema.ogg", MODE.LOOP_NORMAL | MODE._2D);
            SoundManager.CreateSound("music3", "Content/Music/10/Act4/NaoTemaEnding.ogg", MODE.LOOP_NORMAL | MODE._2D);

            // These two melody events are played by UpdateDeath at death ticks 120 and 370.
            DisconectedMelodyEventManager.CreateDisconectedMelodyEvent("roboDeath", "Content/Music/10/Act2/MelodiesEN/nada.ogg");
            DisconectedMelodyEventManager.CreateDisconectedMelodyEvent("roboDeath2", "Content/Music/10/Act2/MelodiesEN/nada.ogg");

            ApplyGravity = true;
        }

        /// <summary>
        /// Empty update used by states driven only by callbacks or by outside calls.
        /// </summary>
        private void None()
        {
        }

        /// <summary>
        /// Needs CustomMarker objects named "WiFiRange" and "WaveLimits"; First throws
        /// InvalidOperationException when none matches. It places the boss on the right edge to
        /// match the default side, and starts the music.
        /// </summary>
        public override void Initialize()
        {
            _hero = Sandbox.Self.hero;
            var markers = Sandbox.Self.GetObjects<CustomMarker>();
            _arena = markers.Where(cm => cm.name == "WiFiRange").First().area;
            _hookshotTargets = Sandbox.Self.GetObjects<WifiHookshotTarget>();

            _waveLimits = markers.Where(cm => cm.name == "WaveLimits").First().area;

            this.Position.X = _arena.Right;

            InitMusic();

            base.Initialize();
        }

        /// <summary>
        /// Divides six RGBA byte colors by 255 so each component lies between 0 and 1, as the
        /// shader's "colors" array expects.
        /// </summary>
        private static Vector4[] InitializeColors()
        {
            var colors = new Vector4[6];
            colors[0] = new Vector4(157, 169, 97, 255) / 255;
            colors[1] = new Vector4(204, 216, 134, 255) / 255;
            colors[2] = new Vector4(102, 110, 55, 255) / 255;
            colors[3] = new Vector4(115, 189, 94, 255) / 255;
            colors[4] = new Vector4(60, 136, 70, 255) / 255;
            colors[5] = new Vector4(19, 100, 80, 255) / 255;

            return colors;
        }

        /// <summary>
        /// Starts the base track without stopping any earlier channel; InitMusic2 and InitMusic3
        /// stop the current channel before replacing it, so bossMusic refers to the latest track.
        /// </summary>
        public void InitMusic()
        {
            bossMusic = SoundManager.PlaySound("music", false, ChannelGroupManager.SceneMusic);
            bossMusic.setVolume(1f);
        }

        public void InitMusic2()
        {
            bossMusic.stop();
            bossMusic = SoundManager.PlaySound("music2", false, ChannelGroupManager.SceneMusic);
            bossMusic.setVolume(1f);
        }
        public void InitMusic3()
        {
            bossMusic.stop();
            bossMusic = SoundManager.PlaySound("music3", false, ChannelGroupManager.SceneMusic);
            bossMusic.setVolume(1f);
        }

        /// <summary>
        /// Guards the one-time registration in VerifyMoveRegistration.
        /// </summary>
        bool _r = false;
        /// <summary>
        /// Registration is lazy: the first expired idle in UpdateIdle fills both tables, and later
        /// calls return at once. The two numbers for each action are passed to Register as given.
        /// </summary>
        void VerifyMoveRegistration()
        {
            if (!_r)
            {
                _r = true;

                _stateRandomizer.Register(WifiActions.ShootUp, 1, 1);
                _stateRandomizer.Register(WifiActions.ShootDuo, 1, 1);
                _stateRandomizer.Register(WifiActions.Dash, 1, 1);
                _stateRandomizer.Register(WifiActions.Teleport, 1, 1);
                _stateRandomizer.Register(WifiActions.Laser, 1, 1);
                _stateRandomizer.Register(WifiActions.ShootFloor, 1, 1);
                _stateRandomizer.Register(WifiActions.TeleportUp, 0, 0);
                _stateRandomizer.Register(WifiActions.Idle, 1, 1);

                _flyingStateRandomizer.Register(WifiActions.TeleportDown, 1, 1);
                _flyingStateRandomizer.Register(WifiActions.ShootDown, 3, 2);
                _flyingStateRandomizer.Register(WifiActions.Teleport, 0, 0);
                _flyingStateRandomizer.Register(WifiActions.ShootFloor, 1, 1);
            }
        }

        /// <summary>
        /// Only picks the action; the caller must pass it to SetupAction to start it.
        /// </summary>
        public WifiActions RandomizeNextAction()
        {
            var randomizer = (_currentVertical == WifiVerticalPositions.Down) ? _stateRandomizer : _flyingStateRandomizer;
            var nextState = randomizer.GetNextState();
            return nextState;
        }

        /// <summary>
        /// Maps an action to its entry state. Several actions share one entry state (all three
        /// teleports start with TeleportOut, ShootUp and ShootDown start with ShootStartSolo),
        /// which is why _currentAction is stored first for later callbacks to branch on. Dash
        /// begins with the Caution warning, not the dash itself.
        /// </summary>
        public void SetupAction(WifiActions action)
        {
            _currentAction = action;
            switch (action)
            {
                case WifiActions.Idle:
                    ChangeState("Idle");
                    break;
                case WifiActions.Counter:
                    ChangeState("Counter");
                    break;
                case WifiActions.CounterProjectiles:
                    ChangeState("CounterProjectiles");
                    break;
                case WifiActions.ShootUp:
                    ChangeState("ShootStartSolo");
                    break;
                case WifiActions.ShootFloor:
                    ChangeState("ShotFloorStart");
                    break;
                case WifiActions.TeleportUp:
                    ChangeState("TeleportOut");
                    break;
                case WifiActions.TeleportDown:
                    ChangeState("TeleportOut");
                    break;
                case WifiActions.ShootDuo:
                    ChangeState("ShootStart");
                    break;
                case WifiActions.Dash:
                    ChangeState("Caution");
                    break;
                case WifiActions.Laser:
                    ChangeState("LaserLeveling");
                    break;
                case WifiActions.Teleport:
                    ChangeState("TeleportOut");
                    break;
                case WifiActions.ShootDown:
                    ChangeState("ShootStartSolo");
                    break;
                default:
                    ChangeState("Idle");
                    break;
            }
        }

        /// <summary>
        /// Walks every file in every Spriter folder. Sound files are registered with SoundManager
        /// under their file name and linked to the provider by that name. Other files are loaded as
        /// textures, and a file whose texture loads as null gets no sprite.
        /// </summary>
        private void RegisterTextures(Spriter spriter, string spriterName, DefaultProviderFactory<ISprite, string> providerFactory)
        {
            foreach (SpriterFolder folder in spriter.Folders)
            {
                foreach (SpriterFile file in folder.Files)
                {
                    if (file.Type == SpriterFileType.Sound)
                    {
                        var soundPath = "Content/" + FormatPath(file, spriterName) + ".wav";
                        var sound = SoundManager.CreateSound(file.Name, soundPath, MODE.LOOP_OFF | MODE._2D);
                        providerFactory.SetSound(spriter, folder, file, file.Name);
                        continue;
                    }

                    var path = FormatPath(file, spriterName);
                    Texture2D texture = null;
                    texture = Loader.Load<Texture2D>(path, Loader.ContentGroup.LEVEL);

                    if (texture != null)
                    {
                        var sprite = new TextureSprite(texture);
                        providerFactory.SetSprite(spriter, folder, file, sprite);
                    }

                }
            }
        }

        /// <summary>
        /// Strips the text from the last dot onward and prefixes the folder, e.g. "arm.png" with
        /// "Enemies/bossWifi" gives "Enemies/bossWifi/arm"; a name with no dot makes Remove(-1)
        /// throw ArgumentOutOfRangeException.
        /// </summary>
        private string FormatPath(SpriterFile file, string spriterName)
        {
            var fileNameWithoutExtension = file.Name.Remove(file.Name.LastIndexOf('.'));
            return String.Format("{0}/{1}", spriterName, fileNameWithoutExtension);
        }

        /// <summary>
        /// Sets side, facing and X together in the same order as OnFinishTeleportOut, leaving Y
        /// unchanged, so the three stay consistent.
        /// </summary>
        public void PositionInLeftArena()
        {
            _currentPosition = WifiPositions.Left;
            flipHorizontal = (_currentPosition == WifiPositions.Left);
            Position.X = (_currentPosition == WifiPositions.Right) ? _arena.Right : _arena.Left;
        }


        /// <summary>
        /// The melee counter takes priority, then the Beware roll, then the Laughing roll, then
        /// plain Idle; ignoreVariations skips both rolls. With the defaults that is 5% Beware, 15%
        /// of the remaining 95% (14.25%) Laughing and 80.75% Idle, provided the counter does not
        /// fire.
        /// </summary>
        void VerifyIdleEntry(bool ignoreVariations = false)
        {
            if (CounterHero())
            {
                return;
            }

            if (!ignoreVariations)
            {
                if (RNG.NextBool(_bewareChance))
                {
                    _bewareChance = _defaultBewareChance;
                    ChangeState("Beware");
                    return;
                }

                if (RNG.NextBool(_laughtChance))
                {
                    _laughtChance = _defaultLaughtChance;
                    ChangeState("Laughing");
                    return;
                }
            }

            ChangeState("Idle");
        }

        /// <summary>
        /// Countdown that makes every third idle a long one; it starts at 0, so the first idle is
        /// long.
        /// </summary>
        int _actionsToLongIdle = 0;
        int _idleDurationModifier = 0;
        int _idleDuration;
        bool _fromIdleVariation;

        /// <summary>
        /// Trace from 0: the check sees 0, so this idle is long and the counter ends at 2. The next
        /// two idles see 2 and 1 and are short, and the fourth is long again. Short is 80 ticks,
        /// long is 160 (120 when pissed), and the modifier is added on top: after a counter it is
        /// -30, giving 50. When entered from Beware or Laughing, the running countdown is kept; the
        /// modifier is cleared either way.
        /// </summary>
        void OnStartIdle()
        {
            if (!_fromIdleVariation)
            {
                _idleDuration = 80;

                if (_actionsToLongIdle-- <= 0)
                {
                    _actionsToLongIdle += 3;

                    _idleDuration = IsPissed ? 120 : 160;
                }

                _idleDuration += _idleDurationModifier;
            }

            _fromIdleVariation = false;
            _idleDurationModifier = 0;
        }

        /// <summary>
        /// Each tick first gives the melee counter a chance; when the countdown passes zero, the
        /// move tables are ensured and the next random action is started.
        /// </summary>
        void UpdateIdle()
        {
            CounterHero();

            if (_idleDuration-- <= 0)
            {
                VerifyMoveRegistration();
                _currentAction = RandomizeNextAction();
                SetupAction(_currentAction);
            }
        }

        void OnFinishIdle()
        {
                
        }

        /// <summary>
        /// Marks the variation so OnStartIdle keeps the countdown that ran during Beware instead of
        /// starting a fresh one.
        /// </summary>
        void OnFinishBeware()
        {
            _fromIdleVariation = true;
            SetupAction(WifiActions.Idle);
        }

        void OnFinishLaughing()
        {
            _fromIdleVariation = true;
            SetupAction(WifiActions.Idle);
        }

        /// <summary>
        /// Cooldowns in Update ticks, each stepped one toward zero per tick by
        /// UpdateCounterCooldowns.
        /// </summary>
        int _counterAttackCooldown;
        int _counterProjectilesCooldown;

        /// <summary>
        /// The projectile being reflected, held from CounterFireball or CounterBoomerang until the
        /// reflect tick in UpdateCounter, which clears it.
        /// </summary>
        HeroFireball _counteredFireball;
        BoomerangProjectile _counteredBoomerang;

        /// <summary>
        /// Fires only when the cooldown is zero, the hero is within 100 units of the center point
        /// and the boss is at ground level; it then sets a 250-tick cooldown and returns true so
        /// VerifyIdleEntry stops.
        /// </summary>
        bool CounterHero()
        {
            if (_counterAttackCooldown <= 0 && Vector2.Distance(_centerObject.Position, _hero.Position) < 100 && _currentVertical == WifiVerticalPositions.Down)
            {
                SetupAction(WifiActions.Counter);
                _counterAttackCooldown = 250;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Accepts only while the current action is Idle and the projectile cooldown is zero, then
        /// sets a 120-tick cooldown and keeps the fireball for the reflect tick; returning false
        /// leaves the fireball untouched.
        /// </summary>
        bool CounterFireball(HeroFireball fireball)
        {
            if (_counterProjectilesCooldown <= 0 && _currentAction == WifiActions.Idle)
            {
                SetupAction(WifiActions.CounterProjectiles);
                _counterProjectilesCooldown = 120;

                _counteredFireball = fireball;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Kills the original and spawns a reflected fireball of the matching size class at the
        /// same spot. Its velocity is the original's scaled by 1.3 with X mirrored, e.g. (4, -1)
        /// becomes (-5.2, -1.3), and its sprite flip is toggled to face the new direction.
        /// </summary>
        void CreateCounteredFireball(HeroFireball fireball)
        {
            fireball.kill = true;

            var dir = _hero.Position - fireball.Position;
            dir.Normalize();

            var vel = fireball.velocity * 1.3f;

            vel.X *= -1;

            WifiCounteredFireball newFireball;

            if (fireball is HeroFireballLarge)
            {
                newFireball = new WifiCounteredFireballLarge(vel, fireball.damage, fireball.animation.flip);
            }
            else if (fireball is HeroFireballSmall)
            {
                newFireball = new WifiCounteredFireballSmall(vel, fireball.damage, fireball.animation.flip);
            }
            else
            {
                newFireball = new WifiCounteredFireball(vel, fireball.damage, fireball.animation.flip);
            }

            newFireball.Position = fireball.Position;

            newFireball.animation.flip = (newFireball.animation.flip == SpriteEffects.FlipHorizontally) ? SpriteEffects.None : SpriteEffects.FlipHorizontally;

            Sandbox.Self.AddObject(newFireball);
        }

        /// <summary>
        /// Uses the same gate and cooldown as CounterFireball but returns nothing.
        /// </summary>
        void CounterBoomerang(BoomerangProjectile boomerang)
        {
            if (_counterProjectilesCooldown <= 0 && _currentAction == WifiActions.Idle)
            {
                SetupAction(WifiActions.CounterProjectiles);
                _counterProjectilesCooldown = 120;

                _counteredBoomerang = boomerang;
            }
        }

        /// <summary>
        /// The original is hidden with alpha 0, flagged, and has this boss added to its TargetsHit.
        /// The new boomerang starts at its position, is aimed at the hero, and moves at 1.3 times
        /// the original speed clamped to 5..8: 3 gives 5, 5 gives 6.5 and 7 gives 8.
        /// </summary>
        void CreateCounteredBoorang(BoomerangProjectile boomerang)
        {
            boomerang.animation.alpha = 0;
            boomerang.TurnClearedFlag();

            boomerang.TargetsHit.Add(this);
            var dir = _hero.Position - boomerang.Position;
            dir.Normalize();

            var newSpeed = (boomerang.Direction * boomerang.GetSpeed()).Length() * 1.3f;
            newSpeed = MathHelper.Clamp(newSpeed, 5, 8);
            var vel = dir * newSpeed;

            WifiBoomerangProjectile newBoomerang = new WifiBoomerangProjectile(vel, _hero, boomerang.Position);
            Sandbox.Self.AddObject(newBoomerang);
        }

        /// <summary>
        /// Tick countdown to the reflect; while it is above zero, CanColideWithProjectile blocks
        /// projectile hits.
        /// </summary>
        int _reflectInternalCooldown = 0;

        /// <summary>
        /// Runs for both counter kinds. During a melee counter UpdateCounter does not decrement the
        /// value, so it stays 2 and blocks projectile hits until OnFinishCounter zeroes it. Both
        /// kinds shorten the next idle by 30 ticks.
        /// </summary>
        void OnStartCounter()
        {
            _reflectInternalCooldown = 2;
            _idleDurationModifier = -30;
        }

        void UpdateCounterCooldowns()
        {
            _counterAttackCooldown = _counterAttackCooldown.StepTowards(0, 1);
            _counterProjectilesCooldown = _counterProjectilesCooldown.StepTowards(0, 1);
        }

        /// <summary>
        /// Reflect trace from 2: on the first tick it drops to 1, and parry particles plus a
        /// 15-frame pause fire; on the second tick it reaches 0 and the stored projectile is sent
        /// back; later ticks go negative and do nothing. A held boomerang takes priority over a
        /// held fireball.
        /// </summary>
        void UpdateCounter()
        {
            if (_currentAction == WifiActions.CounterProjectiles)
            {
                if (--_reflectInternalCooldown == 1)
                {
                    CreateParryParticles(_counteredBoomerang == null ? _counteredFireball.Position : _counteredBoomerang.Position);
                    Sandbox.Self.FramesPaused = 15;
                }

                if (_reflectInternalCooldown == 0)
                {
                    if (_counteredBoomerang != null)
                    {
                        CreateCounteredBoorang(_counteredBoomerang);
                        _counteredBoomerang = null;
                    }
                    else if (_counteredFireball != null)
                    {
                        CreateCounteredFireball(_counteredFireball);
                        _counteredFireball = null;
                    }
                }
            }
            else
            {
                // Melee branch: the counter strike is the frame's "physCounter" rectangle.
                var counterRectangle = animation.GetRectangle("physCounter");

                if (_hero.collisionBounds.Intersects(counterRectangle))
                {
                    bool hurt = _hero.Hurt(5, this.collisionBounds, true, false, 2.5f, "", _etheral);
                    if (hurt)
                    {
                        // On a hit the hero is knocked 8 units away from the boss's side and 5
                        // units upward.
                        _hero.Velocity.X = -8;
                        if (_currentPosition == WifiPositions.Left) _hero.Velocity.X *= -1;
                        _hero.Velocity.Y = -5;
                    }
                }
            }
        }

        void OnFinishCounter()
        {
            _reflectInternalCooldown = 0;
            SetupAction(WifiActions.Idle);
        }

        /// <summary>
        /// Spawns ten parry particles at random angles with speed 8 and a random 0.2–0.7 argument,
        /// plus one more particle, all at the given position.
        /// </summary>
        void CreateParryParticles(Vector2 Position)
        {
            Console.WriteLine(String.Format("{0} {1}", MathHelper.ToRadians(Controller.MousePosition.X), Controller.MousePosition.X));

            for (int i = 0; i < 10; i++)
            {
                WifiParryParticle particle = new WifiParryParticle(Position, RNG.NextFloat(0, MathHelper.TwoPi), 8, RNG.NextFloat(0.2f, 0.7f));
                Sandbox.Self.AddObject(particle);
            }

            WifiZaWarudoParticle za = new WifiZaWarudoParticle(Position, 3);
            Sandbox.Self.AddObject(za);
        }

        int _cautionDuration;

        Channel _warning2Channel;

        /// <summary>
        /// The warning lasts 60 ticks when pissed and 120 otherwise; the hookshot targets are
        /// switched on here for the coming dash.
        /// </summary>
        void OnStartCaution()
        {
            _cautionDuration = IsPissed ? 60 : 120;
            _warning2Channel = SoundManager.PlaySceneSoundFX("WifiWarning2", false);

            foreach (WifiHookshotTarget target in _hookshotTargets)
            {
                target.Enable(true);
            }

            
        }

        /// <summary>
        /// When the countdown runs out, DashStart plays, and its finish callback starts DashIdle.
        /// </summary>
        void UpdateCaution()
        {
            if (_cautionDuration-- <= 0)
            {
                ChangeState("DashStart");
            }
        }

        void OnFinishCaution()
        {
            _warning2Channel.stop();
        }

        void OnStartDashStart()
        {

        }

        void UpdateDashStart()
        {

        }

        void OnFinishDashStart()
        {
            ChangeState("DashIdle");
        }

        int _dashEndPoint;
        float _dashVelocity;

        /// <summary>
        /// Targets the opposite edge at 6 units per tick, so an arena 300 units wide takes 50 ticks
        /// to cross.
        /// </summary>
        void OnStartDashIdle()
        {
            _dashEndPoint = (_currentPosition == WifiPositions.Right) ? _arena.Left : _arena.Right;
            _dashDirecton = (_currentPosition == WifiPositions.Right) ? 1 : -1;
            _dashVelocity = 6f;

            SoundManager.PlaySceneSoundFX("WifiDash", false);
        }

        void UpdateDashIdle()
        {
            // Eases the shader strength 5% of the remaining gap per tick toward 1: 0, then 0.05,
            // then 0.0975.
            _dashStrenghtMultiplier = MathHelper.Lerp(_dashStrenghtMultiplier, 1.0f, 0.05f);

            if (MathHelper.Distance(this.Position.X, _dashEndPoint) > 0)
            {
                Position.X = Position.X.StepTowards(_dashEndPoint, _dashVelocity);
            }
            else
            {
                // The side toggles only on arrival, so VerifyHurtHero and the knockback sign use
                // the starting side for the whole dash.
                _currentPosition = (_currentPosition == WifiPositions.Right) ? WifiPositions.Left : WifiPositions.Right;
                ChangeState("DashEnd");
            }
        }

        void OnFinishDashIdle()
        {
            
        }

        void OnStartDashEnd()
        {
            // Hookshot targets switched on in OnStartCaution are switched off again here.
            foreach (WifiHookshotTarget target in _hookshotTargets)
            {
                target.Enable(false);
            }
        }

        void UpdateDashEnd()
        {
            // Fades the shader strength 20% of the remaining gap per tick; OnFinishDashEnd then
            // sets it to zero exactly so Draw drops the dash shader.
            _dashStrenghtMultiplier = MathHelper.Lerp(_dashStrenghtMultiplier, 0.0f, 0.2f);
        }

        void OnFinishDashEnd()
        {
            // Facing is updated to the new side only now, after the dash has finished.
            flipHorizontal = (_currentPosition == WifiPositions.Left);
            SetupAction(WifiActions.Idle);
            _dashStrenghtMultiplier = 0;
        }

        /// <summary>
        /// The laser is fired while hovering: gravity off and velocity cleared;
        /// OnFinishLaserDeLeveling turns gravity back on.
        /// </summary>
        void OnStartLaserLeveling()
        {
            ApplyGravity = false;
            this.Velocity = Vector2.Zero;
        }

        void UpdateLaserLeveling()
        {

        }

        void OnFinishLaserLeveling()
        {
            ChangeState("LaserStart");
        }

        void OnStartLaserDeLeveling()
        {

        }

        void UpdateLaserDeLeveling()
        {

        }

        void OnFinishLaserDeLeveling()
        {
            ApplyGravity = true;
            SetupAction(WifiActions.Idle);
        }


        void OnStartLaserStart()
        {
                     
            // The fly sound repeats between 1375 and 4750 ms for the whole laser; if the channel
            // reports stopped, no loop points are set.
            _wifiFlyChannel = SoundManager.PlaySceneSoundFX("WifiFly", false);
            if (!SoundManager.ChannellStopped(_wifiFlyChannel))
                _wifiFlyChannel.setLoopPoints(1375, TIMEUNIT.MS, 4750, TIMEUNIT.MS);

        }

        void UpdateLaserStart()
        {

        }

        int _laserLoops = 5;

        void OnFinishLaserStart()
        {
            // When pissed the bound is 4; otherwise the upper bound is itself random. The number
            // of sweeps is _laserLoops plus one (see UpdateLaserIdle).
            _laserLoops = RNG.NextInt(0, IsPissed ? 4 : RNG.NextInt(0, 3));
            ChangeState("LaserIdle");
        }

        int _laserEndPoint;
        float _laserVelocity;

        /// <summary>
        /// Runs again for every sweep because UpdateLaserIdle replays LaserIdle, so the endpoint is
        /// recomputed from the side reached. The speed is 3 units per tick, or 3.5 when pissed.
        /// </summary>
        void OnStartLaserIdle()
        {
            _laserEndPoint = (_currentPosition == WifiPositions.Right) ? _arena.Left : _arena.Right;
            _laserVelocity = (IsPissed ? 3.5f : 3f);

            Velocity = Vector2.Zero;

            if (!SoundManager.ChannellStopped(_wifiLaserChannel))
            {
                _wifiLaserChannel = SoundManager.PlaySceneSoundFX("WifiLaserIdle", false);
                // The idle sound repeats between 500 and 3000 ms until OnStartLaserEnd releases
                // it.
                _wifiLaserChannel.setLoopPoints(500, TIMEUNIT.MS, 3000, TIMEUNIT.MS);
            }
        }

        /// <summary>
        /// Trace with _laserLoops 2: the first arrival sees 2 and sweeps again, the second sees 1
        /// and sweeps again, and the third sees 0 and ends, so there are three sweeps in all. The
        /// side flips on each arrival.
        /// </summary>
        void UpdateLaserIdle()
        {
            if (MathHelper.Distance(this.Position.X, _laserEndPoint) > 0)
            {
                Position.X = Position.X.StepTowards(_laserEndPoint, _laserVelocity);
            }
            else
            {
                _currentPosition = (_currentPosition == WifiPositions.Right) ? WifiPositions.Left : WifiPositions.Right;

                if (_laserLoops-- > 0)
                {
                    ChangeState("LaserIdle");

                    // The sprite is mirrored to the new side after the state is replayed so that
                    // the next sweep faces its direction.
                    flipHorizontal = (_currentPosition == WifiPositions.Left);
                }
                else
                {
                    ChangeState("LaserEnd");
                }
            }
        }

        void OnFinishLaserIdle()
        {
            
        }

        void OnStartLaserEnd()
        {
            // By changing the loop point, we know the channel will stop looping, but we still have control of this channel in the same position
            if (!SoundManager.ChannellStopped(_wifiFlyChannel))
            {
                Sound s;
                _wifiFlyChannel.getCurrentSound(out s);
                uint len = 0;
                s.getLength(out len, TIMEUNIT.MS);

                // The loop is widened to the whole sound (its length minus one ms) and looping is
                // turned off. Seeking to 4750 ms, the end of the range set in OnStartLaserStart,
                // then plays the remaining tail once.
                _wifiFlyChannel.setLoopPoints(0, TIMEUNIT.MS, len - 1, TIMEUNIT.MS);
                _wifiFlyChannel.setMode(MODE.LOOP_OFF | MODE._2D);
                _wifiFlyChannel.setPosition(4750, TIMEUNIT.MS);
            }

            if (!SoundManager.ChannellStopped(_wifiLaserChannel))
            {
                Sound s;
                _wifiLaserChannel.getCurrentSound(out s);
                uint len = 0;
                s.getLength(out len, TIMEUNIT.MS);

                _wifiLaserChannel.setLoopPoints(0, TIMEUNIT.MS, len - 1, TIMEUNIT.MS);
                _wifiLaserChannel.setMode(MODE.LOOP_OFF | MODE._2D);
                // 3000 ms is the loop end set in OnStartLaserIdle, so the laser sound resumes at
                // its tail and ends by itself.
                _wifiLaserChannel.setPosition(3000, TIMEUNIT.MS);
            }
        }

        void UpdateLaserEnd()
        {

        }

        /// <summary>
        /// Faces the side where the sweeps ended before hovering back down.
        /// </summary>
        void OnFinishLaserEnd()
        {
            flipHorizontal = (_currentPosition == WifiPositions.Left);
            ChangeState("LaserDeLeveling");
        }

        Channel _warning1Channel;

        void OnStartShootStart()
        {
            // Both warning fields hold this channel, so stopping through either one, as
            // OnFinishCaution and OnStartDeath do, silences it. It repeats its first 374 ms until
            // the windup finishes.
            _warning1Channel = _warning2Channel = SoundManager.PlaySceneSoundFX("WifiWarning1", false);
            _warning1Channel.setLoopPoints(0, TIMEUNIT.MS, 374, TIMEUNIT.MS);
        }


        void UpdateShootStart()
        {

        }

        void OnFinishShootStart()
        {
            ChangeState("ShootStraightDouble");
            _warning1Channel.stop();
        }

        void OnStartShootStartSolo()
        {
            _warning1Channel = _warning2Channel = SoundManager.PlaySceneSoundFX("WifiWarning1", false);
            _warning1Channel.setLoopPoints(0, TIMEUNIT.MS, 374, TIMEUNIT.MS);
        }


        void UpdateShootStartSolo()
        {

        }

        /// <summary>
        /// Branches on the action stored by SetupAction; any action other than ShootUp or ShootDown
        /// leaves the state unchanged.
        /// </summary>
        void OnFinishShootStartSolo()
        {
            _warning1Channel.stop();

            switch (_currentAction)
            {
                case WifiActions.ShootUp:
                    ChangeState("ShootUp");
                    break;

                case WifiActions.ShootDown:
                    ChangeState("ShootDown");
                    break;
            }
        }

        void OnStartShootStraightSolo()
        {

        }

        void UpdateShootStraightSolo()
        {

        }

        void OnFinishShootStraightSolo()
        {

        }

        int _duoShotRepeats = 0;
        bool _duoCanShoot;

        /// <summary>
        /// The repeat count comes from RNG.NextInt with bounds 1 and 6 when pissed, or 2 and 4
        /// otherwise. The shot flag starts cleared, so a "shoot" point already present at the start
        /// does not fire.
        /// </summary>
        void OnStartShootStraightDouble() 
        {
            var low = IsPissed ? 1 : 2;
            var high = IsPissed ? 6 : 4;

            _duoShotRepeats = RNG.NextInt(low, high);
            _duoCanShoot = false;
        }
        /// <summary>
        /// Edge trigger: any frame without the "shoot" point arms the flag, and the first frame
        /// with the point fires once and disarms it. This gives one lemon per span of frames
        /// carrying the point, however many ticks that span lasts.
        /// </summary>
        void UpdateShootStraightDouble() 
        {
            bool forpoint = animation.HasPoint("shoot");

            if (!forpoint)
            {
                _duoCanShoot = true;
                return;
            }

            if (forpoint && _duoCanShoot)
            {
                _duoCanShoot = false;

                // X is 5 toward the opposite edge. Y is the sum of four random draws from -1..1,
                // halved, so it lies between -2 and 2 and clusters near 0.
                var vel = new Vector2((_currentPosition == WifiPositions.Left) ? 5 : -5, (RNG.NextFloat(-1, 1) + RNG.NextFloat(-1, 1) + RNG.NextFloat(-1, 1) + RNG.NextFloat(-1, 1)) / 2);
                WifiLemonProjectile lemon = new WifiLemonProjectile(vel);
                lemon.Position = this.animation.GetPoint("shoot");

                Sandbox.Self.AddObject(lemon);
            }
        }
        void OnFinishShootStraightDouble() 
        {
            // Trace with 2 repeats: finishes see 2, then 1, then 0, so ShootEnd comes after the
            // third pass. Until then the state is left as ShootStraightDouble.
            if (_duoShotRepeats-- <= 0)
            {
                ChangeState("ShootEnd");
            }
        }

        float _upShotsInitialGravity;
        float _upGravityGain;


        float _upShotsInitialAirDrag;
        float _upAirDragLoss;

        int _upShotsFired;
        bool _upCanShoot;

        /// <summary>
        /// Each volley starts with gravity 0.05 and air drag 0.003; UpdateShootUp changes both for
        /// each later shot.
        /// </summary>
        void OnStartShootUp()
        {
            _upShotsInitialGravity = 0.05f;
            _upGravityGain = 0.01f;
            _upShotsFired = 0;
            _upCanShoot = false;

            _upShotsInitialAirDrag = 0.003f;
            _upAirDragLoss = 0.001f;

        }

        /// <summary>
        /// Uses the same edge trigger as the double shot. The direction runs from "ref_point" to
        /// "shoot" at speed 5; each shot adds 0.01 gravity and removes 0.001 air drag. Shot 0 gets
        /// gravity 0.05 and drag 0.003, shot 2 gets 0.07 and 0.001, and shot 3 gets 0.08 and 0.
        /// </summary>
        void UpdateShootUp()
        {
            bool forpoint = animation.HasPoint("shoot");
            if (!forpoint)
            {
                _upCanShoot = true;
                return;
            }

            if (forpoint && _upCanShoot)
            {
                _upCanShoot = false;

                var refPoint = animation.GetPoint("ref_point");
                var shootPoint = animation.GetPoint("shoot");

                var shotDir = shootPoint - refPoint;
                shotDir.Normalize();

                var vel = shotDir * 5;

                WifiLemonArcProjectile newLemon = new WifiLemonArcProjectile(vel);
                newLemon.Gravity = _upShotsInitialGravity + _upGravityGain * _upShotsFired;
                newLemon.Position = shootPoint;
                newLemon.AirDrag = _upShotsInitialAirDrag - _upAirDragLoss * _upShotsFired;

                Sandbox.Self.AddObject(newLemon);
                _upShotsFired++;
            }

        }

        void OnFinishShootUp()
        {
            ChangeState("ShootEndSolo");
        }

        bool _shootDownCanShoot;
        int _shootDownRepeats;

        /// <summary>
        /// Repeats are drawn from RNG.NextInt with bounds 0 and 3 when pissed, or 0 and 1
        /// otherwise; OnFinishShootDown counts them down.
        /// </summary>
        void OnStartShootDown()
        {
            _shootDownCanShoot = false;
            var low = 0;
            var high = IsPissed ? 3 : 1;
            _shootDownRepeats = RNG.NextInt(low, high);
        }

        void UpdateShootDown()
        {
            bool forpoint = animation.HasPoint("shoot");
            if (!forpoint)
            {
                _shootDownCanShoot = true;
                return;
            }

            if (forpoint && _shootDownCanShoot)
            {
                _shootDownCanShoot = false;

                var rot = animation.GetPointRotation("shoot");
                // The sprite is mirrored on the left side, so the point's angle is turned by pi to
                // keep the shot aimed out of the gun.
                if (_currentPosition == WifiPositions.Left) rot += MathHelper.Pi;
                var shootPoint = animation.GetPoint("shoot");

                var dir = new Vector2((float)Math.Cos(rot), (float)Math.Sin(rot));
                dir.Normalize();

                var vel = dir * 5;

                WifiLemonProjectile newLemon = new WifiLemonProjectile(vel);
                newLemon.Position = shootPoint;

                Sandbox.Self.AddObject(newLemon);
                _upShotsFired++;
            }
        }

        void OnFinishShootDown()
        {
            // As with the double shot, a count of n gives n + 1 passes before returning to Idle;
            // until then the state is left unchanged.
            if (_shootDownRepeats-- <= 0)
            {
                SetupAction(WifiActions.Idle);
            }
        }

        void OnStartShootEnd()
        {

        }

        void UpdateShootEnd()
        {

        }

        void OnFinishShootEnd()
        {
            SetupAction(WifiActions.Idle);
        }

        bool _teleportInvertPosition;

        void OnStartTeleportOut()
        {
            // A plain Teleport always changes side; TeleportUp and TeleportDown change side only
            // on a coin flip.
            _teleportInvertPosition = (_currentAction == WifiActions.Teleport) || RNG.NextBool(0.5f);
        }

        void UpdateTeleportOut()
        {

        }

        /// <summary>
        /// Side, facing and X change together; a vertical teleport also moves Y to the arena's top
        /// or bottom, clears velocity, and sets gravity and _currentVertical to match, which
        /// switches the randomizer used next.
        /// </summary>
        void OnFinishTeleportOut()
        {
            if (_teleportInvertPosition)
            {
                _currentPosition = (_currentPosition == WifiPositions.Right) ? WifiPositions.Left : WifiPositions.Right;

                flipHorizontal = (_currentPosition == WifiPositions.Left);
                Position.X = (_currentPosition == WifiPositions.Right) ? _arena.Right : _arena.Left;
            }

            if (_currentAction == WifiActions.TeleportUp)
            {
                Position.Y = _arena.Top;
                _currentVertical = WifiVerticalPositions.Up;
                this.Velocity = Vector2.Zero;
                ApplyGravity = false;
            }

            if (_currentAction == WifiActions.TeleportDown)
            {
                Position.Y = _arena.Bottom;
                _currentVertical = WifiVerticalPositions.Down;
                this.Velocity = Vector2.Zero;
                ApplyGravity = true;
            }

            ChangeState("TeleportIn");
        }

        void OnStartTeleportIn()
        {

        }

        void UpdateTeleportIn()
        {

        }

        void OnFinishTeleportIn()
        {
            SetupAction(WifiActions.Idle);
        }


        void OnStartShotFloorStart()
        {

        }

        void UpdateShotFloorStart()
        {

        }

        void OnFinishShotFloorStart()
        {
            ChangeState("ShotFloorCharge");
        }

        int _shootFloorChargeDuration;

        void OnStartShotFloorCharge()
        {
            // 90 ticks of charge, scaled by 0.7 when pissed.
            _shootFloorChargeDuration = 90;
            SoundManager.PlaySceneSoundFX("ShotFloorCharge", false);
            if (this.IsPissed) _shootFloorChargeDuration = (int)(_shootFloorChargeDuration * 0.7f);
        }

        void UpdateShotFloorCharge()
        {
            if (_shootFloorChargeDuration-- <= 0)
            {
                ChangeState("ShotFloorIdle");
            }
        }

        void OnFinishShotFloorCharge()
        {
            
        }

        void OnStartShotFloorIdle()
        {

        }

        bool _floorCanShoot;

        /// <summary>
        /// Same edge trigger as the other shots. The wave leaves at speed 5 along the "shoot"
        /// point's rotation (turned by pi on the left side), is bounded by _waveLimits, and
        /// receives 22 and 4 as given.
        /// </summary>
        void UpdateShotFloorIdle()
        {
            bool forpoint = animation.HasPoint("shoot");
            if (!forpoint)
            {
                _floorCanShoot = true;
                return;
            }

            if (forpoint && _floorCanShoot)
            {
                _floorCanShoot = false;

                var rot = animation.GetPointRotation("shoot");
                if (_currentPosition == WifiPositions.Left) rot += MathHelper.Pi;
                var shootPoint = animation.GetPoint("shoot");

                var dir = new Vector2((float)Math.Cos(rot), (float)Math.Sin(rot));
                dir.Normalize();

                var vel = dir * 5;

                WifiWaveCreatingParticle wave = new WifiWaveCreatingParticle(vel, 22, 4, _waveLimits);
                wave.Position = shootPoint;

                Sandbox.Self.AddObject(wave);
            }
        }

        void OnFinishShotFloorIdle()
        {
            ChangeState("ShotFloorEnd");
        }

        void OnStartShotFloorEnd()
        {

        }

        void UpdateShotFloorEnd()
        {

        }

        void OnFinishShotFloorEnd()
        {
            SetupAction(WifiActions.Idle);
        }



        /// <summary>
        /// Stops each of the four kept channels that is still playing. It then drops the boss with
        /// gravity scaled to 0.3, restarts the death tick count and removes the health bar.
        /// </summary>
        void OnStartDeath()
        {
            if (!SoundManager.ChannellStopped(_wifiLaserChannel))
                _wifiLaserChannel.stop();
            if (!SoundManager.ChannellStopped(_wifiFlyChannel))
                _wifiFlyChannel.stop();
            if (!SoundManager.ChannellStopped(_warning1Channel))
                _warning1Channel.stop();
            if (!SoundManager.ChannellStopped(_warning2Channel))
                _warning2Channel.stop();

            ApplyGravity = true;
            gravityMultiplier = 0.3f;
            this.collidesWithSolid = true;
            deathCounter = 0;
            Sandbox.Self.hud.hudParts.Remove(_bossHealthBar);
            
        }

        int deathCounter = 0;

        /// <summary>
        /// Counts DeathClassic ticks so the two melody events fire at ticks 120 and 370.
        /// </summary>
        void UpdateDeath()
        {
            deathCounter++;

            if (deathCounter == 120)
            {
                DisconectedMelodyEventManager.PlayDisconectedEvent("roboDeath", ChannelGroupManager.MusicVoices);
            } else if (deathCounter == 370)
            {
                DisconectedMelodyEventManager.PlayDisconectedEvent("roboDeath2", ChannelGroupManager.MusicVoices);
            }
        }

        void OnFinishDeath()
        {
            Sandbox.Self.AddObject(new ScreenFlash(60, 0.025f));

            AchievementSystem.Achieve(9);

            // The camera rectangle is moved up 300 and made 150 taller, and sparkles are placed at
            // random points inside it.
            var windowSceen = Sandbox.Self.camera.GetCameraBounds();
            windowSceen.Y -= 300;
            windowSceen.Height += 150;

            for (int j = 0; j < 300; j++)
            {

                AnimatedParticle particle = new AnimatedParticle(Loader.LoadTexture("Particles/sparkle" + RNG.NextInt(1, 4), Loader.ContentGroup.LEVEL), RNG.NextVector2(windowSceen), 2, 6, Animation.LoopType.InfiniteLoop);
                particle.alpha = 2.8f;
                particle.alphaDecay = 0.01f;
                // Positive Y velocity moves downward in screen space, so sparkles drift down at
                // 0.65 to 2 units per tick while their alpha decays.
                particle.velocity.Y = RNG.NextFloat(0.65f, 2);
                Sandbox.Self.particleLayers[RNG.NextInt(0, 4)].AddSimpleParticle(particle);
            }
            ChangeState("DeathPostClassic");
            InitMusic3();
            // Setting this makes ControlCamera stop overriding the camera from the next Update on.
            _endCutsceneTriggered = true;
            CutSceneManager.TriggerCutscene("CutScene104End", Rectangle.Empty);
        }

        void OnStartPostDeath()
        {

        }

        void UpdatePostDeath()
        {

        }

        void OnFinishPostDeath()
        {

        }

        /// <summary>
        /// Replaces the per-tick delegate and sets stateChanged. When changeAnimation is true, it
        /// plays the same name on both animators, which fires the registered start callback;
        /// passing false swaps only the logic.
        /// </summary>
        public override void ChangeState(string state, bool changeAnimation = true)
        {
            currentState = states[state];
            if (changeAnimation)
            {
                animation.Play(state);
                animationEffects.Play(state);
            }
            stateChanged = true;
        }

        public bool IsDead()
        {
            return kill;
        }

        /// <summary>
        /// Bounds come from the frame's "collision_bound" rectangle once the animator is placed at
        /// Position; before the first frame data exists, the previous bounds are kept.
        /// </summary>
        public override void CalculateCollisionBounds()
        {
            animation.Position = Position;

            if (animation.FrameData == null) return;

            this.collisionBounds = animation.GetRectangle("collision_bound");
        }

        /// <summary>
        /// The ethereal flag is updated first so this tick's hurt checks use it. The center point
        /// is read before the animators advance, so it comes from the previous animation update.
        /// The animators advance by elapsed milliseconds before VerifyHurtHero reads their
        /// rectangles.
        /// </summary>
        public override void Update(GameTime gameTime)
        {
            UpdateEtherial();

            UpdateCenterObject();
            UpdateCounterCooldowns();

            ControlCamera();

            animation.Position = Position;
            animation.Update(gameTime.ElapsedGameTime.Milliseconds);

            animationEffects.Position = Position;
            animationEffects.Update(gameTime.ElapsedGameTime.Milliseconds);

            VerifyHurtHero();

            VerifyIsPissed();
            UpdateLight();
            base.Update(gameTime);
        }

        bool _endCutsceneTriggered;

        /// <summary>
        /// Until the ending, the camera moves 14% per tick toward a point 45% of the way from the
        /// hero to the boss's X at the hero's height. With the hero at X 100 and the boss at 300,
        /// that target X is 190. After the ending trigger, control goes back to the camera manager.
        /// </summary>
        void ControlCamera()
        {
            if (!_endCutsceneTriggered)
            {
                Sandbox.Self.cameraManager.overrideHorizontalState = CameraManager.HorizontalState.CENTERED;
                Sandbox.Self.camera.OverridePosition(Vector2.Lerp(Sandbox.Self.camera.position,
                Vector2.Lerp(Sandbox.Self.hero.Position, new Vector2(Position.X, Sandbox.Self.hero.Position.Y), 0.45f), 0.14f));
            }
            else
            {
                Sandbox.Self.cameraManager.horizontalState = CameraManager.HorizontalState.CENTERED;
                Sandbox.Self.cameraManager.overrideHorizontalState = null;
                Sandbox.Self.camera.isOverrided = false;
            }
        }

        void UpdateEtherial()
        {
            // The boss turns ethereal when the hero's counter goes above 15, and only while HP
            // remains. It turns back on the tick the counter equals exactly 15, and each change
            // adds a shockwave centered on the center point.
            if (HP > 0 && _hero.EtherealCounter > 15 && !_etheral)
            {
                _etheral = true;
                ShaderManager.preScalingShaders.Add(new ShockwaveEffect(550, 0.5f, Sandbox.Self.camera.ObjectPositionOnScreen(_centerObject.Position), true, _centerObject));
            }

            if (_etheral && _hero.EtherealCounter == 15)
            {
                _etheral = false;
                ShaderManager.preScalingShaders.Add(new ShockwaveEffect(550, 0.5f, Sandbox.Self.camera.ObjectPositionOnScreen(_centerObject.Position), false, _centerObject));
            }
        }

        void UpdateCenterObject()
        {
            if (!animation.HasPoint("center"))
            {
                return;
            }

            _centerObject.Position = animation.GetPoint("center");
        }

        void VerifyIsPissed()
        {
            if (IsPissed)
            {
                // Steps 0.01 per tick, so going from 0 to 1.3 takes 130 ticks; the animation speed
                // is set to 1.3 on every tick once pissed.
                _colorizeFactor = _colorizeFactor.StepTowards(1.3f, 0.01f);
                animation.Speed = 1.3f;
            }
        }

        float _dashShaderTime;

        /// <summary>
        /// Prints a named animation variable from the current frame, or a notice when the frame
        /// does not define it.
        /// </summary>
        void DebugAnimationVar(string varName)
        {
            if (!animation.FrameData.AnimationVars.ContainsKey(varName))
            {
                Console.WriteLine("Var " + varName + " do not exist!");
                return;
            }

            Console.WriteLine("VAR {0}: IntValue: {1}  FloatValue {2}, StringValue: {3}",
                varName, animation.FrameData.AnimationVars[varName].IntValue,
                animation.FrameData.AnimationVars[varName].FloatValue, animation.FrameData.AnimationVars[varName].StringValue);
        }

        float _wobbleCounter;

        public override void Draw(SpriteBatch spriteBatch)
        {
            // Once killed, nothing is drawn.
            if (kill)
                return;

            if (OnGround)
            {
                // On the ground, Y is truncated to a whole pixel before both animators are placed.
                Position.Y = (int)Position.Y;
            }
            animation.Position = Position;
            animationEffects.Position = Position;

            _effectList.Clear();

            if (_etheral)
            {
                // While ethereal and the hero's counter is below 60, every fifth count draws an
                // extra plain copy first, because the effect list is still empty at that point,
                // giving a flicker.
                if (_hero.EtherealCounter < 60 && _hero.EtherealCounter % 5 == 0)
                {
                    animation.DrawShaded(_effectList, spriteBatch, Color.White);
                }
                _wobbleCounter += 0.002f;
                _etherealShaderOffsetYParameter.SetValue(_wobbleCounter);
                _etheralPixelSizeParam.SetValue(new Vector2(0.0015625f, 0.0027777778f));
                _effectList.Add(_etherealShader);
                
            }

            if (IsPissed)
            {
                _effectFactor.SetValue(_colorizeFactor);
                // At the full factor of 1.3 the added brightness is 1 + 0.3775 × 1.3 = 1.49075.
                _effectAddedBrightness.SetValue(1f + 0.3775f * _colorizeFactor);
                _effectList.Add(_redSkin);
            }

            if (tintTimer > 0)
            {
                _tintEffectColor.SetValue(Color.White.ToVector4());
                _effectList.Add(ShaderManager.tintEffect);
            }

            if (_dashStrenghtMultiplier > 0)
            {
                // Shader time advances 0.16 per drawn frame, not per game time, and the strength
                // scales 0.04 by the eased multiplier.
                _dashShaderTime += 0.16f;
                _dashStrengthParam.SetValue(0.04f * _dashStrenghtMultiplier);
                _dashFrequencyParam.SetValue(12 * 4f);
                _dashTimeParam.SetValue(_dashShaderTime);
                _dashSpeedParam.SetValue(0.5f);
                _dashDirectionParam.SetValue(_dashDirecton);
                _effectList.Add(_dashShader);
            }

            // The effects layer is drawn first, so the shaded body covers it.
            animationEffects.Draw(spriteBatch);
            animation.DrawShaded(_effectList, spriteBatch, Color.White);

            if (HeroGame.DrawDebug && HeroGame.DebugMode)
            {
                animation.GetRectangle("counter").DrawRectangle(spriteBatch, Color.OrangeRed);

                this.collisionBounds.DrawRectangle(spriteBatch, Color.Red * 0.5f);

                this.collisionBounds.DrawRectangle(spriteBatch, Color.LightSeaGreen * 0.8f);

                new Rectangle(Position.intX(), Position.intY(), 2, 2).DrawRectangle(spriteBatch, Color.Red * 0.8f);
            }
        }

        /// <summary>
        /// A hit is refused while invulnerable or already at zero HP. A frame whose "inInvul"
        /// variable is "1" also refuses the hit but still sets invulTime. Otherwise exactly one HP
        /// is removed whatever damage is passed, and reaching zero starts DeathClassic before
        /// base.Hurt runs.
        /// </summary>
        public override bool Hurt(int damage, int invulTime = 0)
        {
            if (this.invulTime > 0 || HP <= 0)
            {
                return false;
            }

            if (animation.FrameData.AnimationVars.ContainsKey("inInvul") && animation.FrameData.AnimationVars["inInvul"].StringValue == "1")
            {
                this.invulTime = invulTime;
                return false;
            }

            damage = 1;
            HP -= damage;
            if (HP <= 0)
            {
                ChangeState("DeathClassic");
            }

            this.invulTime = invulTime;
            tintTimer = 5;

            return base.Hurt(damage, invulTime);
        }

        /// <summary>
        /// Body contact with the frame's "hitbox" deals 4 damage, with knockback 1, or 2 during a
        /// dash, and skips the laser check that tick. During a dash, a hero whose state name
        /// contains "hookshot_retracting" passes through unhurt.
        /// </summary>
        void VerifyHurtHero()
        {
            _hurtBounds = animation.GetRectangle("hitbox");

            if (_hurtBounds.Intersects(Sandbox.Self.hero.collisionBounds))
            {
                float knockback = 1f;
                if (_currentAction == WifiActions.Dash)
                {
                    if (_hero.currentState.name.Contains("hookshot_retracting")) return; 
                    knockback = 2f;
                }

                bool hurt = Sandbox.Self.hero.Hurt(4, _hurtBounds, true, false, knockback, "", _etheral);
                return;
            }

            if (_currentAction == WifiActions.Laser)
            {
                // The laser rectangle only counts during the Laser action and never while the hero
                // is ethereal; the hit still reports _hurtBounds as its source.
                var laserHitRect = animation.GetRectangle("laser");

                if (!_hero.ethereal && laserHitRect.Intersects(Sandbox.Self.hero.collisionBounds))
                {
                    bool hurt = Sandbox.Self.hero.Hurt(4, _hurtBounds, true, false, 1f);
                }
            }
        }

        public override string CalculateDrops()
        {
            return "NoDrop";
        }

        public Texture2D LoadHealthBarTexture()
        {
            return Loader.LoadLanguageDependentTexture("Hud/HealthBar/HP_Wifurius", Loader.ContentGroup.LEVEL);
        }

        /// <summary>
        /// Same ratio as LifeRatio, returned for the health bar.
        /// </summary>
        public float GetHealthRatio()
        {
            return this.HP / MAXHP;
        }

        /// <summary>
        /// A projectile passes through without hitting when the boss is idle with the projectile
        /// counter ready and the projectile overlaps the "counter" rectangle, when the boss is
        /// ethereal, or while a reflect is pending.
        /// </summary>
        bool CanColideWithProjectile(Rectangle projectileColision)
        {
            bool canColide = true;
            //Counter attack
            if (_currentAction == WifiActions.Idle && _counterProjectilesCooldown <= 0)
            {
                if (animation.GetRectangle("counter").Intersects(projectileColision))
                {
                    canColide = false;
                }
            }

            if (_etheral)
            {
                canColide = false;
            }

            if (_reflectInternalCooldown > 0)
            {
                canColide = false;
            }

            return canColide;
        }

        /// <summary>
        /// A fireball that can hit detonates. Otherwise the boss tries to counter it, and if
        /// CounterFireball refuses, for example when ethereal and not idle, the fireball is left
        /// alone.
        /// </summary>
        public void Burn(HeroFireball fireball)
        {
            if (fireball.kill) return;
            if (CanColideWithProjectile(fireball.collisionBounds))
            {
                fireball.Detonate();
            }
            else
            {
                CounterFireball(fireball);
            }
        }

        /// <summary>
        /// Immunity is exactly the pass-through case of CanColideWithProjectile, so the boss takes
        /// no burn damage whenever it would also refuse the collision.
        /// </summary>
        public bool GetBurnHurtImmunity(HeroFireball fireball)
        {
            return !CanColideWithProjectile(fireball.collisionBounds);
        }

        /// <summary>
        /// Only a pass-through boomerang that is still going forward is offered to the counter; a
        /// returning one is ignored.
        /// </summary>
        public void Interact(BoomerangProjectile boomerang)
        {
            if (!CanColideWithProjectile(boomerang.collisionBounds) && boomerang.GoingFoward())
            {
                CounterBoomerang(boomerang);
            }
        }

        public bool GetBoomerangHurtImmunity(BoomerangProjectile boomerang)
        {
            return !CanColideWithProjectile(boomerang.collisionBounds);
        }

        /// <summary>
        /// Sets every light property on each call and places the light at the center point.
        /// </summary>
        public Light GetLight()
        {
            light.Color = new Color(100, 180, 250);
            light.Intensity = 0.9f;
            light.Scale = new Vector2(130f) * 5;
            light.Enabled = true;
            light.Position = _centerObject.Position;
            light.ShadowType = Sandbox.Self.shadowtype;
            light.Radius = 36f;
            return light;
        }
        /// <summary>
        /// Only moves the light, and only while scene lighting is enabled.
        /// </summary>
        public void UpdateLight()
        {
            if (!Sandbox.Self.EnableLighting)
                return;
            light.Position = _centerObject.Position;
        }

        /// <summary>
        /// Actions the boss can run; each one maps to an entry state in SetupAction.
        /// </summary>
        public enum WifiActions
        {
            Idle,
            ShootUp,
            ShootDuo,
            Dash,
            Laser,
            Teleport,
            TeleportUp,
            TeleportDown,
            ShootDown,
            Counter,
            CounterProjectiles,
            ShootFloor,
        }

        /// <summary>
        /// The arena edge the boss occupies; Left means the sprite is mirrored.
        /// </summary>
        public enum WifiPositions
        {
            Left = 0,
            Right = 1,
        }

        /// <summary>
        /// Hover height after a vertical teleport; Down is the ground level, where gravity and the
        /// melee counter apply.
        /// </summary>
        public enum WifiVerticalPositions
        {
            Up = 0,
            Down = 1,
        }
    }
}
