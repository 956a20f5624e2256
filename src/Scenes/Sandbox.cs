/*
 * Runs one playable stage as a scene. Start loads the saves, tilemap, hero, camera, music, render
 * targets and stage objects in a fixed order and only sets FinishedLoading at the end. Each frame,
 * Update advances objects, physics, scripted events, camera, fake tiles, HUD and shaders, but it
 * stops early while time is frozen, while the pause menu is open or once the death or stage-end
 * fade has handed control to ChangeStage. Draw renders the world into an 853x360 target, passes it
 * through the shader stages and then draws the HUD into its own target. Terminate tears the stage
 * down and clears the static Self that other code uses to reach the running stage.
 */
using Penumbra;
using Penumbra.Geometry;
using System.IO;
using BmFont;
using DumaCommon.Engine.Tilemap;
using MelneTia.Core;
using MelneTia.Core.SceneManagement;
using MelneTia.Core.Utils;
using MelneTia.Engine.Core;
using MelneTia.Engine.Core.Objects;
using MelneTia.Engine.Core.Particles;
using MelneTia.Engine.Music;
using MelneTia.Engine.Tilemap;
using MelneTia.HUD;
using MelneTia.Objects;
using MelneTia.Objects.Events.Music;
using MelneTia.Objects.GameObjects;
using MelneTia.src.Engine;
using FMOD;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using System.Threading;
using System.Diagnostics;
using System.Collections;
using Microsoft.Xna.Framework.Input;
namespace MelneTia.Scenes
{
    /// <summary>
    /// Only one instance is expected to be live at a time: Start stores it in Self and Terminate
    /// nulls it, and AddObject, RemoveObject and GetQuad read state through Self rather than this.
    /// </summary>
    internal class Sandbox : SceneBase, IDisposable
    {
        public MusicManager musicManager;
        public Tilemap tilemap;
        public bool HeroDied;
        public Camera2D camera;
        public CameraManager cameraManager;
        private int disconnectedCounter;
        /// <summary>
        /// Grid of object lists, one per 512x512-pixel cell of the map, sized one cell larger than
        /// quadsize on each axis so a partial last cell still has a list.
        /// </summary>
        public List<Object2D>[,] quadList;
        /// <summary>
        /// Map size in whole 512-pixel cells, rounded down; stageBounds is built from it.
        /// </summary>
        public Point quadsize;
        /// <summary>
        /// Holds the same counts as quadsize; GetQuad treats these as inclusive upper indices,
        /// which matches quadList having one extra row and column.
        /// </summary>
        public Point numQuads;
        /// <summary>
        /// While above zero, Update only runs objects that implement ITimePauseIgnorer, the melody
        /// events and the stage timer, and it lowers this by one per frame.
        /// </summary>
        public int FramesPaused;
        /// <summary>
        /// Full-screen texture that DrawTransition slides in from the left as transitionAlpha
        /// rises.
        /// </summary>
        private Texture2D lameTransition;

        /// <summary>
        /// Assigned early in Start and cleared in Terminate.
        /// </summary>
        public static Sandbox Self;
        /// <summary>
        /// Six managers after Start: indices 0 to 4 are drawn between world layers, index 5 in the
        /// HUD pass.
        /// </summary>
        public List<ParticleManager> particleLayers = new List<ParticleManager>();
        /// <summary>
        /// Six lists after Start; an object's spriteLayer indexes this array, 0 to 4 are drawn with
        /// the camera and 5 in the HUD pass.
        /// </summary>
        public List<Object2D>[] spriteLayers = new List<Object2D>[6];
        /// <summary>
        /// Update order of all stage objects; AddObject puts lowPriority objects at the front so
        /// they update and draw first.
        /// </summary>
        public List<Object2D> objList = new List<Object2D>();
        /// <summary>
        /// Shared list GetQuad returns for any point outside the quad grid.
        /// </summary>
        public List<Object2D> externalQuad = new List<Object2D>();

        public bool introFinished = true;
        public bool drawSprites = true;
        public Hero hero;
        public bool usesCustomLighting;
        public bool hasFirefly;
        /// <summary>
        /// Starts at 1 so the stage fades in: verifyHeroDeath lowers it by 0.02 per frame, so the
        /// overlay clears in about 50 frames.
        /// </summary>
        public float transitionCounter = 1f;
        public Penumbra.ShadowType shadowtype = Penumbra.ShadowType.Occluded;
        #region New Variables
        /// <summary>
        /// Backing field; setting it through changingStage also sets StageEnded.
        /// </summary>
        public bool _changingStage;
        /// <summary>
        /// Once true, a later hero death no longer starts the death sound and fade; the
        /// changingStage setter sets it but never clears it.
        /// </summary>
        public bool StageEnded;
        /// <summary>
        /// Checked by AddObject and RemoveObject to decide whether light sources and shadow casters
        /// are registered with lighting; Update and Draw use usesCustomLighting instead.
        /// </summary>
        public bool EnableLighting;
        public bool hasMirage;
        /// <summary>
        /// Set when the map's lightMode is "preset"; InitializeShadowHulls then builds hulls from
        /// tiles flagged castShadow instead of from solid tiles.
        /// </summary>
        private bool lenientLighting;
        public int currentStage;
        public int currentWorld;
        /// <summary>
        /// Negative values of nextWorld select special scenes in ChangeStage instead of another
        /// stage.
        /// </summary>
        public int nextStage;
        public int nextWorld;
        public int checkPoint;
        /// <summary>
        /// Static so the values outlive this instance: reloading the same world and stage keeps the
        /// stage switches and coin counters, any other stage resets them in Start.
        /// </summary>
        private static int previousStage;
        private static int previousWorld;
        /// <summary>
        /// Index of the tilemap layer whose disappearing tiles VerifyFakeTiles fades.
        /// </summary>
        public int fakeLayerIndex;
        /// <summary>
        /// Copy of transitionCounter; the transition texture is drawn only while it is above zero.
        /// </summary>
        public float transitionAlpha;
        public GameHud hud;
        public Pause pause;
        private RenderTarget2D gameRenderTarget;
        private RenderTarget2D scaledRenderTarget;
        public PenumbraComponent lighting;
        /// <summary>
        /// Hulls indexed by tile column and row, filled by InitializeShadowHulls.
        /// </summary>
        public Hull[,] shadowHulls;
        public ScriptedEventsManager scriptedEvents;
        private Channel morteChannel;
        private Channel ambience;
        public FontRenderer subtitleFont;
        /// <summary>
        /// Toggled with F9 in debug mode; when false the HUD pass skips sprite layer 5, the HUD,
        /// particle layer 5 and the pause menu drawing inside it.
        /// </summary>
        public static bool DrawHud;
        private bool recording;
        public static bool DrawScanline;
        /// <summary>
        /// Merged ladder rectangles built by InitializeLadders and read by PointCastStairs.
        /// </summary>
        public List<Rectangle> ladders;
        /// <summary>
        /// Snapshot taken once in Start by InitializeWaterAreas; PointCastWater only sees these.
        /// </summary>
        public List<WaterArea> waterAreas;
        public Rectangle stageBounds;

        public bool EndDemo = false;

        /// <summary>
        /// Static totals; Start resets them only when a different stage is loaded, so a restart of
        /// the same stage keeps them.
        /// </summary>
        public static int coinsCollected = 0;
        public static int coinsTotal = 0;

        public Scoreboard scoreboard=null;
        #endregion
        /// <summary>
        /// Set as the last step of Start; stays false when Start returns early because the graphics
        /// device is null.
        /// </summary>
        public bool FinishedLoading = false;
        internal bool IgnoreShadowHulls;

        public Vector2 cameraPosition
        {
            get
            {
                return camera.GetPosition();
            }
        }

        /// <summary>
        /// Setting this to true also sets StageEnded; setting it back to false leaves StageEnded as
        /// it was.
        /// </summary>
        public bool changingStage
        {
            get => _changingStage;
            set
            {
                _changingStage = value;
                if (_changingStage)
                    StageEnded = true;
            }
        }

        public bool paused
        {
            // False when pause is null, which is the case before Start creates it and after
            // Terminate clears it.
            get { return pause != null && pause.paused; }
        }

        /// <summary>
        /// Logs the elapsed time only in debug mode but always restarts the watch, so each message
        /// reports the time since the previous mark, not since Start began.
        /// </summary>
        private static void TraceStopWatchMark(Stopwatch sw, string message)
        {
            if (HeroGame.DebugMode)
            {
                Trace.WriteLine($"{message} in: {sw.ElapsedMilliseconds}ms");
            }
            sw.Restart();
        }

        /// <summary>
        /// parameters must hold at least three values: world, stage and checkpoint, in that order.
        /// The order of the steps matters: Self and the tilemap must exist before the quad grid and
        /// hero, the hero before the camera manager, and objects are initialized only after
        /// scripted events and event blocks.
        /// </summary>
        public override void Start(params int[] parameters)
        {
            var stopWatch = new Stopwatch();
            stopWatch.Start();


            CutSceneVilaPrincesa.IgnoreSkipCheck = false;

            // Forces a full collection and waits for finalizers before loading, so memory from the
            // previous scene is reclaimed first.
            GC.Collect();
            GC.WaitForPendingFinalizers();

            TraceStopWatchMark(stopWatch, "GC Collect");

            DisconectedMelodyEventManager.Initialize();
            CutSceneManager.Initialize();
            SwitchManager.local = new SwitchManager();
            ladders = new List<Rectangle>();
            waterAreas = new List<WaterArea>();
            DrawScanline = false;
            DrawHud = true;
            DrawHud = true;

            transitioningIn = true;

            int newWorld = parameters[0];
            int newStage = parameters[1];
            checkPoint = parameters[2];
            nextWorld = newWorld;
            nextStage = newStage;
            currentStage = newStage;
            currentWorld = newWorld;
            // Set before loading because later steps, such as stageBounds below and AddObject,
            // read the stage through Self.
            Sandbox.Self = this;
            CutSceneManager.CurrentCutScene = null;
            AchievementCoin.OnStageStart();

            TraceStopWatchMark(stopWatch, "Set defult values");

            // A fresh start (checkpoint 0) or a killed miniboss resets the stage save from the
            // current save; gold and lives are read first and written back, so they carry over
            // from the previous stage save. The miniboss switch is then set to false.
            Switch minibossSwitch = Save.CurrentSave.saveInfo.globalSwitches.GetSwitch("minibossKilled");
            if (checkPoint == 0 || minibossSwitch.value)
            {
                int gold = Save.StageSave.saveInfo.gold;
                int lives = Save.StageSave.saveInfo.lives;
                Save.StageSave.saveInfo = Save.CurrentSave.saveInfo.Clone();
                Save.StageSave.saveInfo.gold = gold;
                Save.StageSave.saveInfo.lives = lives;
                minibossSwitch.value = false;
            }
            else
            {
                // Restarting from a checkpoint restores the checkpoint snapshot when one exists,
                // otherwise the current save; gold and lives are carried over the same way.
                int gold = Save.StageSave.saveInfo.gold;
                int lives = Save.StageSave.saveInfo.lives;
                if (Save.checkPointSave != null)
                    Save.StageSave.saveInfo = Save.checkPointSave.saveInfo.Clone();
                else
                    Save.StageSave.saveInfo = Save.CurrentSave.saveInfo.Clone();
                Save.StageSave.saveInfo.gold = gold;
                Save.StageSave.saveInfo.lives = lives;
            }

            TraceStopWatchMark(stopWatch, "Read Save Lives and Gold");
            InitializeHUD();
            TraceStopWatchMark(stopWatch, "Initialize Game Hud");
            ShaderManager.Initialize();
            ShaderManager.LoadEffects();
            TraceStopWatchMark(stopWatch, "ShaderManager initialized");
            // Creates layers 0 to 4 here and layer 5 just below, giving six particle managers and
            // six sprite lists.
            for (int i = 0; i < 5; i++)
            {
                particleLayers.Add(new ParticleManager());
                spriteLayers[i] = new List<Object2D>();
            }

            spriteLayers[5] = new List<Object2D>();
            particleLayers.Add(new ParticleManager());
            TraceStopWatchMark(stopWatch, "Create Object and Particle Layers");

            // The stage switch manager and coin counters are rebuilt only when the world or stage
            // differs from the last one loaded.
            if (previousWorld != nextWorld || previousStage != nextStage)
            {
                SwitchManager.stage = new SwitchManager();

                previousWorld = nextWorld;
                previousStage = nextStage;
                coinsCollected = 0;
                coinsTotal = 0;
                Trace.WriteLine("World Switches Cleared");
            }
            TraceStopWatchMark(stopWatch, "Clear Stage SwitchManager");

            Trace.WriteLine("Start loading tilemap");
            tilemap = new Tilemap();
            tilemap.Initialize(newStage, newWorld);

            // Cell counts use integer division: a map 100 tiles wide with 16-pixel tiles is 1600
            // pixels, giving 3 cells, while quadList gets 4 columns so pixels 1536 to 1599 still
            // fall into column 3.
            quadsize = new Point(tilemap.width * tilemap.tileDimension / 512, tilemap.height * tilemap.tileDimension / 512);
            quadList = new List<Object2D>[(1 + (tilemap.width * tilemap.tileDimension / 512)), (1 + ((tilemap.height) * tilemap.tileDimension / 512))];
            for (int i = 0; i <= tilemap.width * tilemap.tileDimension / 512; i++)
            {
                for (int j = 0; j <= tilemap.height * tilemap.tileDimension / 512; j++)
                {
                    quadList[i, j] = new List<Object2D>();
                }
            }
            numQuads.X = tilemap.width * tilemap.tileDimension / 512;
            numQuads.Y = tilemap.height * tilemap.tileDimension / 512;


            // Uses whole cells only, so in the 1600-pixel example the bounds end at 1536.
            stageBounds = new Rectangle(0, 0, Sandbox.Self.quadsize.X * 512, Sandbox.Self.quadsize.Y * 512);
            TraceStopWatchMark(stopWatch, "Initialize Tilemap");
            InitializeHero();
            TraceStopWatchMark(stopWatch, "Initialize Hero");
            InitializePause();
            TraceStopWatchMark(stopWatch, "Initialize Pause");
            subtitleFont = new FontRenderer(BmFont.FontLoader.Load(new StreamReader("Content/Fonts/iso8_16.fnt").BaseStream), Loader.LoadTexture("Fonts/iso8_16_0", Loader.ContentGroup.LEVEL));
            TraceStopWatchMark(stopWatch, "Load Subtitles Font");
            camera = new Camera2D();
            // Needs the hero created by InitializeHero above.
            cameraManager = new CameraManager(hero, camera);
            TraceStopWatchMark(stopWatch, "Camera created");
            InitializeMusicManager();
            TraceStopWatchMark(stopWatch, "Initialize MusicManager");
            SoundManager.CreateSound("morte", "Content/Music/Marcha Morte.ogg", FMOD.MODE.LOOP_OFF | FMOD.MODE._2D);

            GimmickManager.LoadGimmicks(newWorld, newStage);
            TraceStopWatchMark(stopWatch, "Load Sounds and Gimmicks");
            InitializeLadders();
            TraceStopWatchMark(stopWatch, "Initialize Ladders");
            InitializeLadders();
            InitializeWaterAreas();
            TraceStopWatchMark(stopWatch, "Initialize Water Areas");
            CountCoins();
            TraceStopWatchMark(stopWatch, "Count Coin");
            // The stage intro is added only for stages 1 to 3 on a fresh start; stage 0 and any
            // checkpoint restart skip it.
            if (newStage <= 3 && checkPoint == 0 && newStage != 0)
            {
                Self.AddObject(new StageIntro(newWorld, newStage));
            }
            TraceStopWatchMark(stopWatch, "Initialized Stage Intro");
            scoreboard = new Scoreboard();
            TraceStopWatchMark(stopWatch, "Initialized Scoreboard");
            TransitionManager.Initialize(currentWorld, currentStage);
            TraceStopWatchMark(stopWatch, "Initialized TransitionManager");
            lameTransition = Loader.LoadTexture("lame_transition", Loader.ContentGroup.LEVEL);
            TraceStopWatchMark(stopWatch, "Load Required Textures");

            // Polls every 100 ms until the device reports a normal status; a null device ends
            // Start here, so render targets, scripted events, object initialization and music are
            // skipped and FinishedLoading stays false.
            while (HeroGame.Self.GraphicsDevice != null && HeroGame.Self.GraphicsDevice.GraphicsDeviceStatus != GraphicsDeviceStatus.Normal)
            {
                Thread.Sleep(100);
                Trace.WriteLine("Waiting for Graphics Device");
            }

            if (HeroGame.Self.GraphicsDevice == null)
            {
                return;
            }




            // Both targets use the fixed 853x360 game resolution, the same size as the lighting
            // viewport and the firefly spawn area.
            gameRenderTarget = new RenderTarget2D(HeroGame.Self.GraphicsDevice, 853, 360);
            scaledRenderTarget = new RenderTarget2D(HeroGame.Self.GraphicsDevice, 853, 360);
            TraceStopWatchMark(stopWatch, "Create RenderTargets");
            InitializeScriptedEvents();
            TraceStopWatchMark(stopWatch, "Initialized Scriped Events");
            foreach (EventBlock eventBlock in GetObjects<EventBlock>())
                eventBlock.PostInitialize();

            TraceStopWatchMark(stopWatch, "Initialize EventBlocks");
            // Six fireflies go into particle layer 0, at random positions within the 853x360
            // screen area.
            if (hasFirefly)
                for (int i = 0; i < 6; ++i)
                    particleLayers[0].AddIuminatedParticle(new Firefly(new Vector2((float)RNG.NextInt(0, 853), (float)RNG.NextInt(0, 360))));
            TraceStopWatchMark(stopWatch, "Created Fireflies");

            // Count is read on every pass, so objects added by another object's Initialize are
            // also initialized in this loop.
            for (int i = 0; i < objList.Count; i++)
                objList[i].Initialize();
            TraceStopWatchMark(stopWatch, "Initialized Objects");

            // The switch name is "checkpoint" followed by the number, for example "checkpoint2".
            SwitchManager.local.SetSwitch(string.Concat("checkpoint", checkPoint), true);
            musicManager.StartMusic();
            TraceStopWatchMark(stopWatch, "Started Music");

            StageTimeCounter.StartTimer(this);


            FinishedLoading = true;

            // Records the loaded world and stage and counts one more completed load.
            AutoSplitterInfo info = AutoSplitterInfo.Instance;
            info.CurrentStage = currentStage;
            info.CurrentWorld = currentWorld;
            info.StageLoadeds += 1;
        }

        private void InitializePause()
        {
            pause = new Pause();
            pause.Start();
        }

        /// <summary>
        /// Builds the music folder from world and stage, for example world 2, stage 3 gives
        /// "Music/2/Act3/"; in world 1, stage 1 the base channel starts 2000 ms in.
        /// </summary>
        private void InitializeMusicManager()
        {
            int x = currentWorld;
            int x1 = currentStage;
            musicManager = new MusicManager("Music/" + x + "/Act" + x1 + "/");
            if (x == 1 && x1 == 1)
            {
                musicManager.musicBaseChannel.setPosition(2000, TIMEUNIT.MS);
            }
        }

        private void InitializeScriptedEvents()
        {
            scriptedEvents = new ScriptedEventsManager(hero, currentWorld, currentStage);
        }

        private void InitializeHero()
        {
            hero = new Hero();
            AddObject(hero);
        }

        private void InitializeHUD()
        {
            hud = new GameHud();
            hud.lifeBox.Show();
        }

        /// <summary>
        /// Creates the sound with looping turned on before playing it; the channel is kept so
        /// Terminate can stop it.
        /// </summary>
        public void InitializeAmbience(string sound)
        {
            SoundManager.CreateSceneFX(sound).setMode(FMOD.MODE.LOOP_NORMAL | FMOD.MODE._2D);
            ambience = SoundManager.PlaySound(sound, false, ChannelGroupManager.SceneFX);
        }

        /// <summary>
        /// Builds one rectangle per ladder from ladder tiles across all layers. Rows are scanned
        /// top to bottom and columns left to right, so the first tile found is a ladder's top-left;
        /// tiles already covered by a built rectangle are skipped through Intersects.
        /// </summary>
        private void InitializeLadders()
        {
            foreach (Layer layer in tilemap.layerList)
            {
                for (int j = 0; j < layer.height; j++)
                {
                    for (int i = 0; i < layer.width; i++)
                    {
                        Tile tile = layer.tiles[i, j];
                        if (tile != null && tile.collisionState == Tile.CollisionState.ladder)
                        {
                            Rectangle rect = tile.bounds;
                            bool alreadyAdded = false;
                            foreach (Rectangle rectangle in ladders)
                                if (rectangle.Intersects(rect))
                                {
                                    alreadyAdded = true;
                                    break;
                                }
                            if (!alreadyAdded)
                            {
                                try
                                {
                                    int ladderTrooCounter = 0;
                                    // Grows the rectangle to the right, then downward from the
                                    // starting column, stopping at the first null or non-ladder
                                    // tile.
                                    while (true)
                                    {
                                        Tile ladderTroo = layer.tiles[i + ++ladderTrooCounter, j];
                                        if (ladderTroo == null || ladderTroo.collisionState != Tile.CollisionState.ladder)
                                            break;
                                        rect = Rectangle.Union(rect, layer.tiles[i + ladderTrooCounter, j].bounds);
                                    }
                                    ladderTrooCounter = 0;
                                    while (true)
                                    {
                                        Tile ladderTroo = layer.tiles[i, j + ++ladderTrooCounter];
                                        if (ladderTroo == null || ladderTroo.collisionState != Tile.CollisionState.ladder)
                                            break;
                                        rect = Rectangle.Union(rect, layer.tiles[i, j + ladderTrooCounter].bounds);
                                    }
                                    // Narrows the width to at most 24 pixels, one pixel per side
                                    // per pass, keeping it centred: a two-tile ladder of 32 pixels
                                    // goes 30, 28, 26, 24.
                                    while (rect.Width > 24)
                                        rect.Inflate(-1, 0);
                                    ladders.Add(rect);
                                }
                                catch { }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Only water areas already in objList when Start calls this are kept.
        /// </summary>
        private void InitializeWaterAreas()
        {
            waterAreas = objList.Where(w => w is WaterArea).Select(w => w as WaterArea).ToList();
        }

        /// <summary>
        /// Adds one pre-scaling shader per recognised name; any other name adds nothing.
        /// </summary>
        public void InitializeShaders(string shader)
        {
            if (shader == "heat")
            {
                ShaderManager.preScalingShaders.Add(new HeatShader());
            }
            else if (shader == "water")
            {
                ShaderManager.preScalingShaders.Add(new WaterEffect());
            }
            else if (shader == "invert")
            {
                ShaderManager.preScalingShaders.Add(new Invert());
            }
        }

        /// <summary>
        /// Turns on custom lighting for the stage. lightInfo is read as three comma-separated
        /// integers for the ambient colour, for example "40,40,80"; without it the ambient colour
        /// is black. A malformed value makes int.Parse throw.
        /// </summary>
        public void InitializeLight(DumaCommon.Engine.Tilemap.MapTemplate temp)
        {
            usesCustomLighting = true;

            int R = 0;
            int G = 0;
            int B = 0;
            if (temp.properties.ContainsKey("lightInfo"))
            {
                string[] lightInfo = temp.properties["lightInfo"].Split(',');
                R = int.Parse(lightInfo[0]);
                G = int.Parse(lightInfo[1]);
                B = int.Parse(lightInfo[2]);
            }

            if (temp.properties.ContainsKey("lightMode") && temp.properties["lightMode"] == "preset")
                lenientLighting = true;

            lighting = new PenumbraComponent(HeroGame.Self, new Viewport(0, 0, 853, 360));
            lighting.Initialize();
            lighting.AmbientColor = new Color(R, G, B);
        }

        /// <summary>
        /// Builds shadow hulls from tiles in every layer. Polygon-shaped tiles get their own hull
        /// at once; other qualifying tiles are collected as rectangles, merged in two passes and
        /// then turned into rectangle hulls.
        /// </summary>
        public void InitializeShadowHulls()
        {
            Stopwatch stopwatch = new Stopwatch();
            stopwatch.Start();

            List<Rectangle> list = new List<Rectangle>();
            Rectangle[,] foundMatrix = new Rectangle[tilemap.width, tilemap.height];
            shadowHulls = new Hull[tilemap.width, tilemap.height];
            foreach (Layer layer in tilemap.layerList)
            {
                Tile[,] tiles = layer.tiles;
                int upperBound = tiles.GetUpperBound(0);
                int upperBound2 = tiles.GetUpperBound(1);
                for (int i = tiles.GetLowerBound(0); i <= upperBound; i++)
                {
                    for (int j = tiles.GetLowerBound(1); j <= upperBound2; j++)
                    {
                        Tile tile = tiles[i, j];
                        if (tile != null)
                        {
                            // && binds tighter than ||, so in lenient mode tiles flagged
                            // castShadow qualify, otherwise solid tiles do.
                            if (tile.castShadow && lenientLighting || tile.solid && !lenientLighting)
                            {
                                if (tile.polyShadow)
                                {
                                    // The polygon is the first object attached to the tile in the
                                    // tileset, whose keys are the tile ID minus one; its X
                                    // coordinates are mirrored before the hull is built.
                                    ObjectTemplate poly = tilemap.tileSet.template.tiles[(tile.ID - 1).ToString()].objectgroup.objects[0];
                                    Vector2[] vectors2 = (poly.Polyline ?? poly.Polygon).ToArray();
                                    for (int k = 0; k < vectors2.Length; k++)
                                        vectors2[k].X = -vectors2[k].X;
                                    Hull hull = new Hull(vectors2);
                                    hull.Position = new Vector2(tile.X * 16 + poly.x - 16f, 16 * tile.Y - poly.y);
                                    shadowHulls[tile.X, tile.Y] = hull;
                                    lighting.Hulls.Add(hull);
                                }
                                else if (foundMatrix[tile.X, tile.Y] == Rectangle.Empty)
                                {
                                    list.Add(tile.bounds);
                                    foundMatrix[tile.X, tile.Y] = tile.bounds;
                                }
                            }
                        }
                    }
                }
            }
            TraceX.WriteLine("Num rects = {0}", new object[]
            {
                list.Count,
            });
            Trace.WriteLine(stopwatch.Elapsed.ToString());
            stopwatch.Restart();

            // Horizontal pass: the cell at Right/16 in the rectangle's top row is the tile just to
            // its right. For a tile at x 32 to 48, Right is 48 and column 3 is checked; a match
            // with the same Top is merged when the union is at most 1024 wide, leaves no gap and
            // is larger than both parts.
            int maxWidth = 1024;
            for (int i = 0; i < list.Count; i++)
            {
                Rectangle rectangle = list[i];
                int tileX = (int)Math.Ceiling((double)((float)rectangle.Right / 16f));
                int tileY = (int)Math.Floor((double)((float)rectangle.Top / 16f));
                if (tileX >= 0 && tileX < tilemap.width && tileY >= 0 && tileY < tilemap.height)
                {
                    if (!(foundMatrix[tileX, tileY] == Rectangle.Empty))
                    {
                        Rectangle otherRect = foundMatrix[tileX, tileY];
                        if (rectangle.Top == otherRect.Top)
                        {
                            Rectangle union = Rectangle.Union(rectangle, otherRect);
                            Rectangle intersect = Rectangle.Intersect(rectangle, otherRect);
                            if (union.Width <= maxWidth && union.Area() <= rectangle.Area() + otherRect.Area() - intersect.Area() + 1 && union.Area() > rectangle.Area() && union.Area() > otherRect.Area())
                            {
                                int index = list.IndexOf(rectangle);
                                if (index != -1)
                                {
                                    list.Insert(index, union);
                                    list.Remove(rectangle);
                                    list.Remove(otherRect);
                                    // Going back one index makes the loop look at the new union
                                    // again, so a run of tiles keeps growing to the right, one
                                    // tile per pass.
                                    i = index - 1;
                                }
                            }
                        }
                    }
                }
            }
            // Vertical pass: the cell at Left/16 in the row at Bottom/16 is the tile just below.
            // foundMatrix still holds per-tile bounds, so a rectangle merges only with a tile of
            // the same left edge and the same width.
            for (int i = 0; i < list.Count; i++)
            {
                Rectangle rectangle = list[i];
                int tileX = (int)Math.Ceiling((double)((float)rectangle.Left / 16f));
                int tileY = (int)Math.Floor((double)((float)rectangle.Bottom / 16f));
                if (tileX >= 0 && tileX < tilemap.width && tileY >= 0 && tileY < tilemap.height)
                {
                    if (!(foundMatrix[tileX, tileY] == Rectangle.Empty))
                    {
                        Rectangle otherRect = foundMatrix[tileX, tileY];
                        if (rectangle.Left == otherRect.Left && rectangle.Width == otherRect.Width && rectangle != otherRect)
                        {
                            Rectangle union = Rectangle.Union(rectangle, otherRect);
                            Rectangle intersect = Rectangle.Intersect(rectangle, otherRect);
                            if (union.Width <= maxWidth && union.Area() <= rectangle.Area() + otherRect.Area() - intersect.Area() + 1 && union.Area() > rectangle.Area() && union.Area() > otherRect.Area())
                            {
                                int index = list.IndexOf(rectangle);
                                if (index != -1)
                                {
                                    list.Remove(rectangle);
                                    list.Remove(otherRect);
                                    list.Insert(index, union);
                                    i = index - 1;
                                }
                            }
                        }
                    }
                }
            }
            stopwatch.Stop();

            // The grid is rebuilt here, so it ends up holding the rectangle hulls keyed by each
            // rectangle's top-left tile; polygon hulls stay in lighting.Hulls.
            shadowHulls = new Hull[tilemap.width, tilemap.height];

            foreach (Rectangle rectangle2 in list)
            {
                Hull hull = Hull.CreateRectangle(new Vector2?(new Vector2(rectangle2.Width, rectangle2.Height)), null, 0f, null);
                // The hull is placed at the rectangle's centre and scaled to its size.
                hull.Position = new Vector2(rectangle2.Center.X, rectangle2.Center.Y);
                hull.Scale = new Vector2(rectangle2.Width, rectangle2.Height);
                int tileX = (int)Math.Floor((double)((float)rectangle2.Left / 16f));
                int tileY = (int)Math.Floor((double)((float)rectangle2.Top / 16f));
                shadowHulls[tileX, tileY] = hull;
                lighting.Hulls.Add(hull);
            }
        }

        /// <summary>
        /// Measures an object by serialising it with BinaryFormatter and returning the byte count;
        /// this throws for types that can't be serialised.
        /// </summary>
        private int GetObjectSize(object TestObject)
        {
            BinaryFormatter bf = new BinaryFormatter();
            MemoryStream ms = new MemoryStream();
            bf.Serialize(ms, TestObject);
            byte[] Array = ms.ToArray();
            return Array.Length;
        }

        /// <summary>
        /// Sums the value of every Coin present after loading, so coins of value 1, 1 and 5 give a
        /// total of 7, not 3.
        /// </summary>
        private void CountCoins()
        {
            Coin coin;
            int totalValue = 0;
            int count = objList.Count;
            for (int i = 0; i < count; i++)
            {
                coin = objList[i] as Coin;
                if (coin != null)
                {
                    totalValue += coin.value;
                }
            }
            TraceX.WriteLine("Total Coin Value = {0}", new object[]
            {
                totalValue,
            });
            coinsTotal = totalValue;
        }

        /// <summary>
        /// Frame order: time freeze, lighting, transition, pause, timers and cutscenes, death
        /// check, gimmicks, pause input, object updates, particles, tile then object collisions,
        /// scripted events, post updates, tilemap and camera, fake tiles, HUD, then shader
        /// preparation.
        /// </summary>
        public override void Update(GameTime gameTime)
        {
            #region Pause time frames Start

            if (FramesPaused > 0)
            {
                foreach (var obj in objList)
                {
                    if (obj is MelneTia.Objects.ITimePauseIgnorer)
                    {
                        ((MelneTia.Objects.ITimePauseIgnorer)obj).TimePausedUpdate(gameTime);
                    }
                }
                DisconectedMelodyEventManager.Update();
                StageTimeCounter.Update(gameTime);

                FramesPaused--;
                return; // Não permite que o resto de funções do Sandbox rode.
            }
            #endregion
            // Lighting updates before the pause check, so it keeps running while the pause menu is
            // open.
            if (usesCustomLighting)
            {
                lighting.Update(gameTime);
            }

            UpdateTransition();
            UpdateDebug();

            // While paused only the HUD and the pause menu advance; the stage timer and objects
            // stand still.
            if (pause.paused)
            {
                hud.Update();
                pause.Update(gameTime);
                return;
            }

            StageTimeCounter.Update(gameTime);
            ActionTimer.UpdateTimers(gameTime);
            CutSceneManager.Update(gameTime);

            // A cutscene update can switch to another scene, and the rest of the frame must not
            // run on a stage that is no longer current.
            if (SceneManager.current != (SceneBase)this)
                return;
            if (verifyHeroDeath())
                return;

            // Camera limits are reset every frame to the full map size in pixels.
            camera.minBounds = new Vector2(0, 0);
            camera.maxBounds = new Vector2(tilemap.width * tilemap.tileDimension, tilemap.height * tilemap.tileDimension);

            GimmickManager.UpdateGimmick(currentWorld, currentStage);

            // Pausing is refused while the hero is dead or a scoreboard is part of the HUD.
            if (Controller.KeyPressed(KeyAction.Command.PAUSE) && hero.currentHP>0)
            {
                bool isScoreActive = hud.hudParts.Any(x => x is Scoreboard);
                if (!isScoreActive)
                    pause.TogglePause();
            }

            // Removing a killed object shifts the later ones down, so the index steps back one;
            // objects appended during the loop are updated in the same frame.
            for (int i = 0; i < objList.Count; i++)
            {
                Object2D gameObject = objList[i];
                if (gameObject != null)
                {
                    gameObject.Update(gameTime);
                    if (gameObject.kill)
                    {
                        RemoveObject(gameObject);
                        i--;
                    }
                }
            }

            for (int i = 0; i < particleLayers.Count; i++)
            {
                particleLayers[i].Update();
            }

            for (int i = 0; i < objList.Count; i++)
                if (objList[i] != null)
                {
                    // A dynamic object moving downward (positive Y velocity) passes true to the
                    // tile collision; everything else passes false.
                    if (objList[i] is DynamicObject)
                        Physics.Collide(tilemap, objList[i], (objList[i] as DynamicObject).Velocity.Y > 0);
                    else
                        Physics.Collide(tilemap, objList[i], false);
                }
            Physics.Collide(objList);

            scriptedEvents.Update(gameTime);

            DisconectedMelodyEventManager.Update();

            // PostUpdate runs after physics and scripted events but before the camera follows, so
            // it sees this frame's final positions.
            for (int i = 0; i < objList.Count; i++)
            {
                objList[i].PostUpdate();
            }

            tilemap.Update();
            cameraManager.Update();

            camera.Update();

            VerifyFakeTiles();

            hud.Update();

            CutSceneManager.PostUpdate();

            #region Shader
            // Each shader prepares once per frame and is dropped once IsKill is set; the index
            // steps back after a removal.
            for (int i = 0; i < ShaderManager.preScalingShaders.Count; i++)
            {
                Shader shader = ShaderManager.preScalingShaders[i];
                shader.Prepare();
                if (shader.IsKill)
                {
                    ShaderManager.preScalingShaders.RemoveAt(i);
                    i--;
                }
            }

            for (int i = 0; i < ShaderManager.postScalingShaders.Count; i++)
            {
                ShaderManager.postScalingShaders[i].Prepare();
                if (ShaderManager.postScalingShaders[i].IsKill)
                {
                    ShaderManager.postScalingShaders.RemoveAt(i);
                    i--;
                }
            }
            #endregion
        }

        /// <summary>
        /// obj.spriteLayer must still name the list the object sits in; MoveObjectToLayer keeps
        /// that true. As in AddObject, an object that is a light source only has its light removed,
        /// and its hull is left alone.
        /// </summary>
        public void RemoveObject(Object2D obj)
        {
            spriteLayers[obj.spriteLayer].Remove(obj);
            objList.Remove(obj);
            obj.OnDestroy();
            if (Sandbox.Self.EnableLighting)
            {
                ILightSource lightSource = obj as ILightSource;
                if (lightSource != null)
                {
                    lighting.Lights.Remove(lightSource.GetLight());
                    return;
                }
                IShadowCaster shadowCaster = obj as IShadowCaster;
                if (shadowCaster != null)
                {
                    lighting.Hulls.Remove(shadowCaster.GetShadowHull());
                }
            }
        }

        private void UpdateDebug()
        {
        }

        /// <summary>
        /// Returns true once ChangeStage has been called this frame. On the first frame of death
        /// the music stops, the death tune plays and the counter drops to -7; rising 0.02 per frame
        /// it needs 400 frames to reach 1, and the overlay only shows over the last 50 of them.
        /// </summary>
        private bool verifyHeroDeath()
        {
            #region Morte do Hero e Transição
            if (hero.kill || hero.currentHP <= 0)
            {
                if (!HeroDied && !hero.fakingDeath && !StageEnded)
                {
                    HeroDied = true;
                    ChannelGroupManager.SceneMusic.stop();
                    ChannelGroupManager.MusicVoices.stop();
                    morteChannel = SoundManager.PlaySound("morte", false, ChannelGroupManager.SceneSound);
                    transitionCounter = -7f;
                }
            }
            // A hero playing the "ded" animation also counts as gone, unless fakingDeath is set.
            bool hideActors = hero.kill || hero.animation.Is("ded") || hero.currentHP <= 0;

            if (hero.fakingDeath)
                hideActors = false;
            if ((!changingStage) && !hideActors && transitionCounter > 0)
            {
                transitionCounter -= 0.02f;
                transitionAlpha = transitionCounter;
            }

            if ((changingStage || hideActors) && transitionCounter < 1)
            {
                transitionCounter += 0.02f;
                transitionAlpha = transitionCounter;
            }

            // Reaching 1 ends the stage; a life is taken only when the hero is gone, not when
            // changingStage alone caused the fade.
            if ((changingStage || hideActors) && transitionCounter >= 1)
            {
                if (hideActors)
                    Save.StageSave.saveInfo.lives--;
                ChangeStage();
                return true;
            }
            return false;
            #endregion
        }

        /// <summary>
        /// Enables only lights and hulls near the view: the camera rectangle is grown by 426 pixels
        /// on each side and 180 above and below, so an 853x360 view becomes 1705x720. Every light's
        /// radius is set to 36 first.
        /// </summary>
        private void PrepareLights()
        {
            Rectangle cameraRect = this.camera.GetCameraBounds();
            cameraRect.Inflate(426, 180);
            var cameraBoxDynamicLight = new BoundingRectangle(new Vector2(cameraRect.X, cameraRect.Y), new Vector2(cameraRect.X + cameraRect.Width, cameraRect.Y + cameraRect.Height));

            int count1 = this.lighting.Lights.Count;
            for (int index = 0; index < count1; ++index)
            {
                Light light = this.lighting.Lights[index];
                light.Radius = 36;
                if (light._worldDirty)
                    light.Update();
                // Lights without auto control are switched by distance; lights with
                // OverrideDisabledWhenDistant are also switched off when outside the area, even if
                // auto control turned them on.
                if (!light.AutoControlEnabled)
                    light.Enabled = light.Bounds.Intersects(cameraBoxDynamicLight);
                if (light.Enabled && light.OverrideDisabledWhenDistant && !light.Bounds.Intersects(cameraBoxDynamicLight))
                    light.Enabled = false;
            }
            int count = this.lighting.Hulls.Count;
            for (int index = 0; index < count; ++index)
            {
                Hull hull = this.lighting.Hulls[index];
                hull.Dirty = true;
                hull.Enabled = hull.Bounds.Intersects(cameraBoxDynamicLight);
            }
            lighting.Transform = camera.CalculateTransformMatrix();
        }

        /// <summary>
        /// Fades disappearing tiles on layer fakeLayerIndex. Without a mirage, marks are cleared
        /// every frame, so only tiles touched this frame fade; with a mirage, marks persist and
        /// touching an unmarked tile plays the mirage sound.
        /// </summary>
        public void VerifyFakeTiles()
        {
            List<DisappearingTile> disappearingTiles = this.tilemap.layerList[this.fakeLayerIndex].disappearingTiles;
            int count = disappearingTiles.Count;
            if (!this.hasMirage)
            {
                for (int i = 0; i < count; ++i)
                    disappearingTiles[i].marked = false;
            }
            int j;
            // Only the first tile that overlaps the hero marks its neighbours; the loop stops
            // there.
            for (j = 0; j < count; ++j)
            {
                DisappearingTile disappearingTile = disappearingTiles[j];
                if (disappearingTile.bounds.Intersects(this.hero.collisionBounds))
                {
                    if (!disappearingTile.marked && this.hasMirage)
                        GimmickManager.tryPlayMiragem();
                    if (this.hasMirage)
                    {
                        disappearingTile.MarkAdjacentTiles(0, this.hero.Position);
                        break;
                    }
                    disappearingTile.MarkAdjacentTiles(0);
                    break;
                }
            }
            for (int k = 0; k < count; ++k)
            {
                DisappearingTile disappearingTile = disappearingTiles[k];
                if (disappearingTile.marked)
                {
                    // Marked tiles lose 0.1 times their multiplier per frame until they reach 0.3,
                    // or 0 with a mirage. Unmarked tiles gain 0.1 per frame until they reach 1.
                    if (disappearingTile.alpha > (this.hasMirage ? 0f : 0.3f))
                    {
                        disappearingTile.alpha -= 0.1f * disappearingTile.multiplier;
                        continue;
                    }
                }
                if (!disappearingTile.marked && disappearingTile.alpha < 1f)
                    disappearingTile.alpha += 0.1f;
            }
        }

        /// <summary>
        /// Checks run in order: negative lives give game over, then the demo end, then the
        /// nextWorld codes, and any other value loads the next stage. A hero who dies with 0 lives
        /// left reaches -1 and gets game over.
        /// </summary>
        public void ChangeStage()
        {
            ChannelGroupManager.SceneSound.stop();
            if (Save.StageSave.saveInfo.lives < 0)
            {
                SceneManager.SetScene(new GameOver(), false, false);
                return;
            }
            else if (EndDemo)
            {
                SceneManager.SetScene(new FimDemo(), false, false);
                return;
            }
            else
            {
                // -1 returns to the map; -2 plays the between-stages video when videos are
                // enabled, passing world times 10 plus 5, so world 3 passes 35.
                if (this.nextWorld == -1)
                {
                    SceneManager.SetScene(new Map(), false, false);
                    return;
                }
                if (this.nextWorld == -2)
                {
                    if (Menu.LoadVideo)
                    {
                        var princessEndVideo = new PrincesaEntreFases();
                        princessEndVideo.SetAutomatic(currentWorld);
                        SceneManager.SetScene(princessEndVideo, false, true, currentWorld * 10 + 5);
                    }
                    else
                    {
                        SceneManager.SetScene(new Map(), false, false);
                    }

                    return;
                }
                // -3 shows the true ending when a checkpoint is set and the normal ending
                // otherwise; -4 loads world 0, stage 1, checkpoint 1; -5 and -6 open their own
                // scenes.
                if (this.nextWorld == -3)
                {
                    if (this.checkPoint == 0)
                    {
                        SceneManager.SetScene(new EndGame(), false, false);
                    }
                    else
                    {
                        SceneManager.SetScene(new TrueEndGame(), false, false);
                    }
                    return;
                }
                else if (this.nextWorld == -4)
                {
                    SceneManager.SetScene(new StageLoading(), false, true, 0, 1, 1);
                    return;
                }
                else if (this.nextWorld == -5)
                {
                    SceneManager.SetScene(new VideoStartDLCMortos(), false, true);
                    return;
                }
                else if (this.nextWorld == -6)
                {
                    SceneManager.SetScene(new ThanksForPlaying(), false, true);
                    return;
                }
                else
                {
                    // Used for both moving on and dying: a death restart reloads the same world,
                    // stage and checkpoint.
                    SceneManager.SetScene(new StageLoading(), false, true, this.nextWorld, this.nextStage, this.checkPoint);

                    return;
                }
            }
        }

        public Vector2 GetTilemapSize()
        {
            Vector2 value;
            value.X = tilemap.width * tilemap.tileDimension;
            value.Y = tilemap.height * tilemap.tileDimension;
            return value;
        }

        /// <summary>
        /// Cells come from integer division, which truncates toward zero: x = -100 gives cell 0, so
        /// only points at -512 or beyond get externalQuad. Indices up to numQuads inclusive are
        /// valid because quadList is one larger.
        /// </summary>
        private List<Object2D> GetQuad(Point p)
        {
            int x1 = p.X / 512;
            int y1 = p.Y / 512;
            if (x1 < 0 || y1 < 0)
            {
                return externalQuad;
            }
            if (x1 <= numQuads.X && y1 <= numQuads.Y)
            {
                var retorno = Sandbox.Self.quadList[x1, y1];
                return retorno;
            }
            else
                return externalQuad;
        }

        /// <summary>
        /// True if the point lies in a solid, ground or semisolid object in its cell, or in a
        /// collidable tile of any layer. Integer division sends points between -15 and -1 to tile
        /// 0, and the final bounds check on the tile decides.
        /// </summary>
        public bool PointCast(Point p)
        {
            List<Object2D> currentQuad = GetQuad(p);
            for (int i = 0; i < currentQuad.Count; i++)
            {
                if (currentQuad[i].isSolid || currentQuad[i].isGround || currentQuad[i].isSemiSolid)
                {
                    if (currentQuad[i].collisionBounds.Contains(p))
                        return true;
                }
            }
            foreach (Layer layer in tilemap.layerList)
            {
                if (p.X / tilemap.tileDimension < tilemap.width && p.X / tilemap.tileDimension >= 0 && p.Y / tilemap.tileDimension < tilemap.height && p.Y / tilemap.tileDimension >= 0)
                {
                    var tile = layer.tiles[p.X / tilemap.tileDimension, p.Y / tilemap.tileDimension];
                    if (tile != null && tile.collidable && tile.bounds.Contains(p))
                    {
                        return true;
                    }
                }
            }
            return false;
        }
        /// <summary>
        /// Scans every object of type T through GetObjects rather than the quad cell, returning the
        /// first match in objList order or null.
        /// </summary>
        public T PointCastObject<T>(Point p) where T : Object2D
        {
            foreach (T obj in GetObjects<T>())
            {
                if (obj.isSolid || obj.isGround || obj.isSemiSolid)
                {
                    if (obj.collisionBounds.Contains(p))
                        return obj;
                }
            }
            return null;
        }

        public bool PointCastSlope(Point p)
        {
            foreach (Layer layer in tilemap.layerList)
            {
                if (p.X / tilemap.tileDimension < tilemap.width && p.X / tilemap.tileDimension >= 0 && p.Y / tilemap.tileDimension < tilemap.height && p.Y / tilemap.tileDimension >= 0)
                {
                    var tile = layer.tiles[p.X / tilemap.tileDimension, p.Y / tilemap.tileDimension];
                    if (tile != null && tile is SlopedTile && tile.bounds.Contains(p))
                    {
                        return true;
                    }
                }
            }
            return false;
        }
        /// <summary>
        /// Unlike the other overload, semisolid objects do not count here, and all layers are
        /// checked without stopping early; onSlope is only set by a collidable sloped tile.
        /// </summary>
        public bool PointCast(Point p, out bool onSlope)
        {
            List<Object2D> currentQuad = GetQuad(p);
            onSlope = false;
            bool result = false;
            for (int i = 0; i < currentQuad.Count; i++)
            {
                if (currentQuad[i].isSolid || currentQuad[i].isGround)
                {
                    if (currentQuad[i].collisionBounds.Contains(p))
                        result = true;
                }
            }
            foreach (Layer layer in tilemap.layerList)
            {
                if (p.X / tilemap.tileDimension < tilemap.width && p.X / tilemap.tileDimension >= 0 && p.Y / tilemap.tileDimension < tilemap.height && p.Y / tilemap.tileDimension >= 0)
                {
                    var tile = layer.tiles[p.X / tilemap.tileDimension, p.Y / tilemap.tileDimension];
                    if (tile != null && tile.collidable && tile.bounds.Contains(p))
                    {
                        if (tile is SlopedTile)
                        {
                            onSlope = true;
                        }
                        result = true;
                    }
                }
            }
            return result;
        }

        public bool PointCastWater(Point p)
        {
            foreach (WaterArea water in waterAreas)
            {
                if (water.collisionBounds.Contains(p))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Tiles must be ice and collidable; objects marked as ice are only checked in world 7,
        /// stage 3.
        /// </summary>
        public bool PointCastIce(Point p)
        {
            for (int i = tilemap.layerList.Count, j = 0; j < i; j++)
            {
                if (p.X / tilemap.tileDimension < tilemap.width && p.X / tilemap.tileDimension >= 0 && p.Y / tilemap.tileDimension < tilemap.height && p.Y / tilemap.tileDimension >= 0)
                {
                    var tile = tilemap.layerList[j].tiles[p.X / tilemap.tileDimension, p.Y / tilemap.tileDimension];
                    if (tile != null && tile.isIce && tile.collidable && tile.bounds.Contains(p))
                    {
                        return true;
                    }
                }
            }
            if (currentWorld == 7 && currentStage == 3)
            {
                foreach (var iceSurface in GetQuad(p).Where(c => c.isIce))
                {
                    if (iceSurface.collisionBounds.Contains(p))
                    {
                        return true;
                    }
                }
                return false;
            }
            return false;
        }

        /// <summary>
        /// Counts solid objects that are not semisolid and do not ignore collision, unless
        /// onlyTiles is set, then solid tiles other than sloped and disappearing ones.
        /// </summary>
        public bool PointCastSolid(Point p, bool onlyTiles = false)
        {
            if (!onlyTiles)
            {
                List<Object2D> currentQuad = GetQuad(p);
                for (int i = 0; i < currentQuad.Count; i++)
                {
                    if (currentQuad[i].isSolid && !currentQuad[i].isSemiSolid && currentQuad[i].collisionBounds.Contains(p) && !currentQuad[i].ignoresCollision)
                        return true;
                }
            }
            foreach (Layer layer in tilemap.layerList)
            {
                if (p.X / tilemap.tileDimension < tilemap.width && p.X / tilemap.tileDimension >= 0 && p.Y / tilemap.tileDimension < tilemap.height && p.Y / tilemap.tileDimension >= 0)
                {
                    Tile tile = layer.tiles[p.X / tilemap.tileDimension, p.Y / tilemap.tileDimension];
                    if (tile != null && !(tile is SlopedTile) && !(tile is DisappearingTile) && tile.solid && tile.bounds.Contains(p))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        public bool PointCastStairs(Point p)
        {
            foreach (Rectangle rectangle in this.ladders)
            {
                if (rectangle.Contains(p))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// r is Rectangle.Empty when no ladder contains the point.
        /// </summary>
        public bool PointCastStairs(Point p, out Rectangle r)
        {
            foreach (Rectangle rectangle in this.ladders)
            {
                if (rectangle.Contains(p))
                {
                    r = rectangle;
                    return true;
                }
            }
            r = Rectangle.Empty;
            return false;
        }

        /// <summary>
        /// Samples evenly spaced points including both ends: with 4 points t is 0, 1/3, 2/3 and 1.
        /// Coordinates are truncated to int, and fewer than 2 points would divide by zero or less,
        /// so they throw.
        /// </summary>
        public bool LineCast(Vector2 p1, Vector2 p2, int points = 4)
        {
            if (points < 2)
                throw new InvalidOperationException("Not enough points in line");
            for (float step = 0.0f; step < (double)points; ++step)
            {
                Point point = new Point((int)MathHelper.Lerp(p1.X, p2.X, step / (points - 1)), (int)MathHelper.Lerp(p1.Y, p2.Y, step / (points - 1)));
                if (PointCast(point))
                    return true;
            }
            return false;
        }

        public bool LineCastSlope(Vector2 p1, Vector2 p2, int points)
        {
            bool onSlope;
            if (points < 2)
                throw new InvalidOperationException("Not enough points in line");
            for (float step = 0.0f; step < (double)points; ++step)
            {
                Point p = new Point((int)MathHelper.Lerp(p1.X, p2.X, step / (points - 1)), (int)MathHelper.Lerp(p1.Y, p2.Y, step / (points - 1)));
                if (PointCast(p, out onSlope) || onSlope)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Ignores plain hits: returns true only if some sampled point lies in a collidable sloped
        /// tile.
        /// </summary>
        public bool LineCastOnlySlope(Vector2 p1, Vector2 p2, int points)
        {
            bool onSlope;
            if (points < 2)
                throw new InvalidOperationException("Not enough points in line");
            for (float step = 0.0f; step < (double)points; ++step)
            {
                Point point = new Point((int)MathHelper.Lerp(p1.X, p2.X, step / (points - 1)), (int)MathHelper.Lerp(p1.Y, p2.Y, step / (points - 1)));
                PointCast(point, out onSlope);
                if (onSlope)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Finds the tile's image in the tileset with 16-pixel cells plus spacing. With ID 13, 10
        /// tiles per row and spacing 1, the index 12 gives column 2 and row 1, so the image starts
        /// at (34, 17); point (37, 50) becomes pixel (5, 2), and (39, 19) is tested.
        /// </summary>
        public bool PixelCast(Point p, Tile t)
        {
            var ts = Sandbox.Self.tilemap.tileSet;
            int tileSetX = (t.ID - 1) % ts.widthInTiles * (16 + ts.spacing);
            int tileSetY = (t.ID - 1) / ts.widthInTiles * (16 + ts.spacing);
            int pixelX = p.X % 16;
            int pixelY = p.Y % 16;
            return ts.PixelTestCollision(pixelX + tileSetX, pixelY + tileSetY);
        }

        /// <summary>
        /// Lazy: nothing is checked until the result is enumerated, and objList is read at that
        /// time.
        /// </summary>
        public IEnumerable<T> InterceptingObjects<T>(Rectangle rect) where T : Object2D
        {
            for (int i = 0; i < objList.Count; i++)
                if (objList[i] is T && objList[i].collisionBounds.Intersects(rect))
                    yield return (T)objList[i];
        }

        /// <summary>
        /// Returns a new list, so adding or removing objects while looping over the result does not
        /// disturb the loop.
        /// </summary>
        public List<T> GetObjects<T>() where T : Object2D
        {
            return objList.Where(o => o is T).Select(o => (T)o).ToList();
        }

        /// <summary>
        /// The class constraint allows interface types, so objects can be collected by an interface
        /// they implement.
        /// </summary>
        public List<T> GetIObjects<T>() where T : class
        {
            List<T> list = new List<T>();

            foreach (Object2D o in this.objList)
            {
                if (o is T)
                    list.Add((T)(o as object));
            }

            return list;
        }

        public IEnumerable<T> InterceptingObjects<T>(Point p) where T : Object2D
        {
            for (int i = 0; i < this.objList.Count; ++i)
            {
                if (this.objList[i] is T && this.objList[i].collisionBounds.Contains(p))
                    yield return (T)this.objList[i];
            }
        }

        /// <summary>
        /// Returns the first object in objList order with the given name and type, or null.
        /// </summary>
        public T GetObjectByName<T>(string name) where T : Object2D
        {
            for (int i = 0; i < this.objList.Count; ++i)
            {
                if (this.objList[i] is T && (this.objList[i].name == name))
                    return this.objList[i] as T;
            }
            return default(T);
        }
        public IEnumerable<T> GetObjectsByName<T>(string name) where T : Object2D
        {
            for (int i = 0; i < this.objList.Count; ++i)
            {
                if (this.objList[i] is T && (this.objList[i].name == name))
                    yield return (this.objList[i] as T);
            }

        }

        /// <summary>
        /// Null is ignored. spriteLayer must be 0 to 5. Lights and hulls are registered only if
        /// EnableLighting is already true when the object is added, and an object that is a light
        /// source does not also get its hull added.
        /// </summary>
        public void AddObject(Object2D obj)
        {
            if (obj == null)
                return;
            if (obj.lowPriority)
            {
                objList.Insert(0, obj);
                spriteLayers[obj.spriteLayer].Insert(0, obj);
            }
            else
            {
                objList.Add(obj);
                spriteLayers[obj.spriteLayer].Add(obj);
            }
            if (Sandbox.Self.EnableLighting)
            {
                ILightSource lightSource = obj as ILightSource;
                if (lightSource != null)
                {
                    lighting.Lights.Add(lightSource.GetLight());
                    return;
                }
                IShadowCaster shadowCaster = obj as IShadowCaster;
                if (shadowCaster != null)
                {
                    lighting.Hulls.Add(shadowCaster.GetShadowHull());
                }
            }
        }

        /// <summary>
        /// Only moves the draw list; the object's place in objList and its update order stay the
        /// same.
        /// </summary>
        public void MoveObjectToLayer(Object2D obj, int targetLayer)
        {
            obj.spriteLayer = targetLayer;
            for (int i = 0; i < this.spriteLayers.Length; ++i)
            {
                if (this.spriteLayers[i].Contains(obj))
                    this.spriteLayers[i].Remove(obj);
            }
            if (obj.lowPriority)
                this.spriteLayers[targetLayer].Insert(0, obj);
            else
                this.spriteLayers[targetLayer].Add(obj);
        }

        public void MoveParticleToLayer(Particle obj, int actualLayer, int targetLayer)
        {
            particleLayers[actualLayer].RemoveParticle(obj);
            particleLayers[targetLayer].AddGenericParticle(obj);
        }

        /// <summary>
        /// Three passes: the world at 853x360 into gameRenderTarget, shaders into
        /// scaledRenderTarget and then FinalRenderTarget, and the HUD into HudRenderTarget.
        /// </summary>
        public override void Draw(SpriteBatch spriteBatch)
        {
            HeroGame.Self.GraphicsDevice.SetRenderTarget(gameRenderTarget);
            HeroGame.Self.GraphicsDevice.Clear(Color.CornflowerBlue);

            // Draw to PenumbraRenderTarget
            if (usesCustomLighting)
            {
                // Penumbra's BeginDraw comes before the world sprite batch so it can capture the
                // scene that lighting.Draw later lights.
                lighting.BeginDraw();
                PrepareLights();
            }

            // Draw order from back to front: backgrounds, particles 0, sprites 0, tile layers 0
            // and 1, particles 1, sprites 1, tile layer 2, particles 2, sprites 2 and 3, particles
            // 3, tile layers 3 and 4, sprites 4, particles 4, tile layer 5, foreground.
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp, null, null, null, camera.CalculateTransformMatrix());
            tilemap.DrawBackgrounds(spriteBatch, cameraPosition);
            // Range of tiles visible to the camera; each DrawLayer call only draws these.
            Rectangle relevantTiles = camera.GetRelevantTiles(tilemap.tileDimension, new Point(tilemap.width, tilemap.height));
            particleLayers[0].Draw(spriteBatch);
            if (drawSprites)
                for (int j = 0; j < spriteLayers[0].Count; j++)
                {
                    spriteLayers[0][j].Draw(spriteBatch);
                }

            tilemap.DrawLayer(spriteBatch, 0, relevantTiles);
            tilemap.DrawLayer(spriteBatch, 1, relevantTiles);
            particleLayers[1].Draw(spriteBatch);

            if (drawSprites)
                for (int j = 0; j < spriteLayers[1].Count; j++)
                {
                    var gameObject = spriteLayers[1][j];
                    if (gameObject != null)
                        gameObject.Draw(spriteBatch);
                }

            tilemap.DrawLayer(spriteBatch, 2, relevantTiles);
            particleLayers[2].Draw(spriteBatch);

            if (drawSprites)
                for (int j = 0; j < spriteLayers[2].Count; j++)
                {
                    var gameObject = spriteLayers[2][j];
                    if (gameObject != null)
                        gameObject.Draw(spriteBatch);
                }

            if (drawSprites)
                for (int j = 0; j < spriteLayers[3].Count; j++)
                {
                    var gameObject = spriteLayers[3][j];
                    if (gameObject != null)
                        gameObject.Draw(spriteBatch);
                }

            particleLayers[3].Draw(spriteBatch);
            tilemap.DrawLayer(spriteBatch, 3, relevantTiles);
            tilemap.DrawLayer(spriteBatch, 4, relevantTiles);

            if (drawSprites)
                for (int j = 0; j < spriteLayers[4].Count; j++)
                {
                    var gameObject = spriteLayers[4][j];
                    if (gameObject != null)
                        gameObject.Draw(spriteBatch);
                }

            particleLayers[4].Draw(spriteBatch);
            tilemap.DrawLayer(spriteBatch, 5, relevantTiles);

            tilemap.DrawForeground(spriteBatch, cameraPosition);

            if (EnableLighting && HeroGame.DrawDebug)
            {
                for (int index = this.lighting.Hulls.Count, j = 0; j < index; ++j)
                {
                }
            }


            cameraManager.DrawDebug(spriteBatch);

            spriteBatch.End();

            // Applies the light and shadow pass to what was drawn, after the world batch has
            // ended.
            if (usesCustomLighting)
            {
                lighting.spriteBatch = spriteBatch;
                lighting.Draw(HeroGame.GameTime);
            }

            #region drawsWithShaders
            // With no pre-scaling shaders the unshaded game target is copied as it is; the same
            // rule applies to post-scaling shaders below.
            var preShaderEffect = ShaderManager.ApplyPreScalingShaders(spriteBatch, gameRenderTarget);
            HeroGame.Self.GraphicsDevice.SetRenderTarget(scaledRenderTarget);
            HeroGame.Self.GraphicsDevice.Clear(Color.Black);

            spriteBatch.Begin(SpriteSortMode.Deferred, null, SamplerState.PointClamp, null, null, null, Matrix.Identity);
            if (ShaderManager.preScalingShaders.Count > 0)
                spriteBatch.Draw(preShaderEffect, Vector2.Zero, Color.White);
            else
                spriteBatch.Draw(gameRenderTarget, Vector2.Zero, Color.White);

            spriteBatch.End();


            RenderTarget2D postShaderEffect = null;
            if (ShaderManager.postScalingShaders.Count > 0)
            {
                postShaderEffect = ShaderManager.ApplyPostScalingShaders(spriteBatch, scaledRenderTarget);
            }

            HeroGame.Self.GraphicsDevice.SetRenderTarget(HeroGame.Self.FinalRenderTarget);
            HeroGame.Self.GraphicsDevice.Clear(Color.Azure);
            spriteBatch.Begin();
            if (ShaderManager.postScalingShaders.Count > 0)
                spriteBatch.Draw(postShaderEffect, Vector2.Zero, Color.White);
            else
                spriteBatch.Draw(scaledRenderTarget, Vector2.Zero, Color.White);

            spriteBatch.End();

            // The HUD target is cleared to transparent so it can be layered over the game image.
            HeroGame.Self.GraphicsDevice.SetRenderTarget(HeroGame.Self.HudRenderTarget);
            HeroGame.Self.GraphicsDevice.Clear(Color.Transparent);
            spriteBatch.Begin();
            #endregion

            if (this.pause.paused)
            {
                this.pause.Draw(spriteBatch);
            }

            // Debug keys: F9 toggles the HUD; F8 toggles a recording mode that pins the camera to
            // the hero with a tween factor of 1, and turning it off puts the factor back to 0.045.
            if (HeroGame.DebugMode)
            {
                if (Controller.KeyPressed(Keys.F9))
                    DrawHud = !DrawHud;
                if (Controller.KeyPressed(Keys.F8))
                {
                    recording = !recording;
                    camera.isOverrided = recording;
                    if (recording)
                    {
                        camera.tweenFactor = 1f;
                        cameraManager.overrideHorizontalState = CameraManager.HorizontalState.CENTERED;
                    }
                    else
                    {
                        camera.tweenFactor = 0.045f;
                        cameraManager.overrideHorizontalState = new CameraManager.HorizontalState?(CameraManager.HorizontalState.CENTERED);
                    }
                }
                if (recording)
                {
                    camera.position = hero.Position;
                    camera.OverridePosition(hero.Position);
                    cameraManager.cameraTargetPosition = hero.Position;
                    cameraManager.gleyOffset = 0f;
                }
            }

            // HUD order: sprite layer 5, pause menu, HUD, particle layer 5, cinema bars, pause
            // options and overlay, then the music manager.
            if (DrawHud)
            {
                foreach (var gameObject in spriteLayers[5])
                    gameObject.Draw(spriteBatch);

                if (pause.paused)
                    pause.Draw(spriteBatch);

                hud.Draw(spriteBatch);

                particleLayers[5].Draw(spriteBatch);

                CutSceneManager.DrawCinemaBars(spriteBatch);

                if (pause.paused)
                    pause.DrawOptions(spriteBatch);
                if (pause.paused)
                    pause.DrawOverlay(spriteBatch);

                musicManager.Draw(spriteBatch);
            }
            CutSceneManager.Draw(spriteBatch);
            CutSceneManager.DrawInHUD(spriteBatch);
            // Subtitles are drawn only while the game is not paused.
            if (!pause.paused)
            {
                DisconectedMelodyEventManager.Draw(spriteBatch, subtitleFont);
                musicManager.DrawSubtitles(spriteBatch);
                CutScene61CidBarbudo.DrawSubtitles(spriteBatch, subtitleFont);
            }


            if (transitionAlpha > 0)
                DrawTransition(spriteBatch);

            spriteBatch.End();

            DrawOverlay(spriteBatch);

        }

        /// <summary>
        /// The texture's left edge sits at -1800 times (1 - alpha): alpha 1 puts it at 0, alpha 0.5
        /// at -900.
        /// </summary>
        private void DrawTransition(SpriteBatch spriteBatch)
        {
            spriteBatch.Draw(lameTransition, new Vector2((int)(-1800f * (1 - transitionAlpha)), 0), Color.White);
        }

        /// <summary>
        /// Outlines every merged ladder rectangle in red.
        /// </summary>
        public void DrawTileInfo(SpriteBatch spriteBatch)
        {
            foreach (Rectangle item in ladders)
            {
                item.DrawRectangle(spriteBatch, Color.Red);
            }
        }

        /// <summary>
        /// vaiEntrarEmStageLoading is true when the same stage is being reloaded through
        /// StageLoading, as after a death; level content, the checkpoint save and the tilemap are
        /// then kept. The caller's releaseSounds is replaced, so base.Terminate releases sounds
        /// except on such a reload. After this the instance's lists are null and it must not be
        /// updated or drawn again.
        /// </summary>
        public override void Terminate(bool releaseSounds, SceneBase nextScene)
        {
            bool vaiEntrarEmStageLoading = currentWorld == nextWorld && currentStage == nextStage && nextScene is StageLoading;

            FallingRock.Terminate();
            LavaArea.Terminate();
            WindArea.Terminate();
            GimmickManager.PreLoadedBloom?.Dispose();
            ChannelGroupManager.MusicVoices.stop();
            ChannelGroupManager.GlobalSound.stop();
            ChannelGroupManager.SceneSound.stop();
            ChannelGroupManager.SceneFX.stop();
            ChannelGroupManager.SceneMusic.stop();
            ChannelGroupManager.Master.stop();
            // The ambience channel only has a handle if InitializeAmbience was called for this
            // stage.
            if (ambience.hasHandle())
            {
                ambience.stop();
                ambience.clearHandle();
            }
            // Videos held by static cutscene fields are disposed only for the worlds and stages
            // that use them.
            if (currentWorld == 0)
            {
                CutSceneVilaNpcs.staticVideo.Dispose();
                CutSceneVilaPrincesa.staticVideo?.Dispose();
                CutSceneLagrimasDaMorena.staticVideo.Dispose();
            }
            else if (currentWorld == 7 && currentStage == 3)
            {
                Cutscene73SwordAndSorcery.staticVideo.Dispose();
            }
            else if (currentWorld == 9 && currentStage == 3)
            {
                VideoEndDLCMortos.staticVideo.Dispose();
            }
            if (!vaiEntrarEmStageLoading)
            {
                Loader.Dispose(Loader.ContentGroup.LEVEL);
                Save.checkPointSave = null;

                tilemap.Dispose();
                tilemap = null;
            }
            Loader.Dispose(Loader.ContentGroup.STAGEJSON);
            Sandbox.Self = null;
            spriteLayers = null;
            particleLayers.Clear();
            particleLayers = null;
            objList.Clear();
            objList = null;
            pause = null;
            WindArea.heroiNoVentoChannel.stop();
            WindArea.windChannel.stop();
            ShaderManager.Dispose();
            Dispose();
            hud.Dispose();
            hud = null;
            quadList = null;
            externalQuad = null;
            scriptedEvents = null;
            musicManager.Terminate();
            releaseSounds = !vaiEntrarEmStageLoading;
            base.Terminate(releaseSounds, nextScene);
            DisconectedMelodyEventManager.ReleaseSounds();
            ChannelGroupManager.SceneMusic.stop();
            ChannelGroupManager.MusicVoices.stop();
            GC.Collect();
        }
        /// <summary>
        /// Lighting exists only on stages that called InitializeLight; the render targets are
        /// created near the end of Start.
        /// </summary>
        public void Dispose()
        {
            PenumbraComponent penumbraComponent = this.lighting;
            if (penumbraComponent != null)
            penumbraComponent.Dispose();
            this.gameRenderTarget.Dispose();
            this.scaledRenderTarget.Dispose();
        }
    }
}
