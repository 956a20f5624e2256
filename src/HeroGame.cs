/*
 * Boots and runs the game. The constructor reads the command-line arguments, sets up Steam, skins,
 * options, languages and sound, and builds the graphics manager and content groups. Initialize
 * then fixes the 853x360 resolution, loads saved options, controls and the first save slot, and
 * picks the first scene. Each frame, Update feeds time and input to the controller and scene
 * manager, and Draw puts two render targets onto the back buffer. A texture mode, chosen by the
 * first argument, skips most of this setup. Loader keeps one content manager per group, and
 * SwitchesValuesHelper counts collectibles by matching switch names in a save.
 */
using MelneTia.Core;
using MelneTia.Core.SceneManagement;
using MelneTia.Engine;
using MelneTia.Engine.Core;
using MelneTia.Engine.Music;
using MelneTia.Engine.Utils;
using MelneTia.HUD;
using MelneTia.Objects;
using MelneTia.Objects.Events;
using MelneTia.Objects.GameObjects;
using MelneTia.Scenes;
using MelneTia.Scenes.SubMenus;
using MelneTia.src.Engine;
using MelneTia.src.FMOD;
using IndependentResolutionRendering;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;

namespace MelneTia
{
    public class HeroGame : Game
    {
        /// <summary>
        /// Initialize changes this value. It appends "r" when HiDef is unsupported and then a
        /// credit suffix, and the result appears in the window title.
        /// </summary>
        public static string Version = "UWFix";
        /// <summary>
        /// Matches the 853x360 values hard-coded in Initialize for the resolution and the HUD
        /// render target. Changing this field does not change those.
        /// </summary>
        public static readonly Point SCREENSIZE = new Point(853, 360);

        /// <summary>
        /// Toggled by F3 while DebugMode is on.
        /// </summary>
        public static bool DrawDebug = false;
        /// <summary>
        /// Static copy of the latest frame time, refreshed at the start of each Update in normal
        /// mode so other code can read it without a parameter.
        /// </summary>
        public static GameTime GameTime;
        /// <summary>
        /// Main sets this from the arguments before the game object is built. It selects the
        /// level-select start scene, shows the mouse and enables the function-key shortcuts in
        /// Update.
        /// </summary>
        public static bool DebugMode;
        public static bool HideHUD;
        public static bool IsMac;
        public static string Level = "";
        public static string World = "";

        public VolumeMixer VolumeMixer;

        #region FrameBuffer
        public GraphicsDeviceManager Graphics;
        public SpriteBatch SpriteBatch;
        public SpriteBatch ExtraBatch;
        /// <summary>
        /// Assigned as the first step of the constructor, because Loader.InitializeGroups, called
        /// later in it, builds every content manager from Self.Services.
        /// </summary>
        public static HeroGame Self;
        /// <summary>
        /// Draw renders FinalRenderTarget at back-buffer size and HudRenderTarget at 853x360 to the
        /// screen origin, the HUD second so it lands on top.
        /// </summary>
        public RenderTarget2D FinalRenderTarget;
        public RenderTarget2D HudRenderTarget;
        #endregion

        /// <summary>
        /// Built only in texture mode and handed to that mode's scene. Each odd-position argument
        /// is a key mapped to the argument after it.
        /// </summary>
        private Dictionary<string, string> _decompileList;
        public string drmStr;
        private bool _decompilingTextures;

        public HeroGame(string[] args)
            : base()
        {
            Self = this;
            // The mode needs the marker first and at least two more arguments, read in pairs. For
            // example, arguments [marker, a, b, c, d] give {a: b, c: d}.
            if (args.Length >= 3 && args[0] == "DECOMPILE_TEXTURES")
            {
                _decompilingTextures = true;
                _decompileList = new Dictionary<string, string>();
                for (int i = 1; i < args.Length; i += 2)
                {
                    System.Console.WriteLine(args[i]);
                    _decompileList.Add(args[i], args[i + 1]);
                }
                System.Console.WriteLine("COMPILING TEXTURES");
            }

            Trace.WriteLine("LENDA DO HEROI VERSAO " + Version);
            // Main sets DebugMode before constructing the game, so this check already sees the
            // command-line flag.
            if (DebugMode)
            {
                SteamManager.ALendaDosMortosAvaiable = true;
                SteamManager.SkinsDosYoutubesAvaiable = true;
            }
            if(!_decompilingTextures)
            {
                // Scans every argument for one fixed marker string and tells
                // SteamManager.Initialize whether it was present.
                bool gameStartedAfterCrash = false;
                foreach (string s in args)
                {
                    if (s == "MAIRON957351")
                    {
                        gameStartedAfterCrash = true;
                    }
                }

                SteamManager.Initialize(gameStartedAfterCrash);
                Trace.WriteLine("SteamManager Initialized");
            }


            // This block is skipped in texture mode, so skins, options, languages, culture and
            // sound are never set up there and VolumeMixer stays null.
            if (!_decompilingTextures)
            {
                SkinManager.Initialize();

                //Initialize the Persistent and default data
                Save.LoadOptions();
                Trace.WriteLine("Options Loaded");
                Console.WriteLine(Save.CurrentOptions.ToString());

                Trace.WriteLine("Initializing Language Registration");

                // Both languages are registered before the language stored in the loaded options
                // is made current.
                LanguageManager.RegisterLanguage("Portugues", "PT_BR");

                Trace.WriteLine("Portuguese Registered");

                LanguageManager.RegisterLanguage("English", "EN");

                Trace.WriteLine("English Registered");

                Console.WriteLine("Actual Language: " + Save.CurrentOptions.Language);

                LanguageManager.SetActualLanguage(Save.CurrentOptions.Language);

                Trace.WriteLine("Default Language Set: " + Save.CurrentOptions.Language);

                // Forces the pt-BR culture on this thread whatever language was chosen, so number
                // and date formatting here uses Brazilian conventions such as a comma decimal
                // separator.
                System.Threading.Thread.CurrentThread.CurrentCulture = new CultureInfo("pt-BR");

                SoundManager.Initialize();
                MelodyEvent.InitializeDSPs();
                ChannelGroupManager.Init();
                Trace.WriteLine("Sound Manager Initialized");

                VolumeMixer = new VolumeMixer(1f, 1f, 1f, 1f);
            }

            //Core Engine
            Graphics = new GraphicsDeviceManager(this);

            // The mouse cursor is shown only in debug or texture mode.
            if (DebugMode || _decompilingTextures)
            {
                IsMouseVisible = true;
            }

            Content.RootDirectory = "Content";

            // Must come after Self is set at the top of the constructor, since each group's
            // ContentManager takes HeroGame.Self.Services.
            Loader.InitializeGroups();
            Trace.WriteLine("Graphics configurations applied");
        }

        /// <summary>
        /// Mutes scene sound through ChannelGroupManager. OnResume undoes this.
        /// </summary>
        private static void OnSuspend(object sender, EventArgs args)
        {
            ChannelGroupManager.SceneSoundPaused = true;
        }

        /// <summary>
        /// Sound is unmuted only when no Sandbox exists or the existing one is not paused, so
        /// resuming during a pause stays silent.
        /// </summary>
        private static void OnResume(object sender, EventArgs args)
        {
            if (Scenes.Sandbox.Self != null && !Scenes.Sandbox.Self.paused)
            {
                ChannelGroupManager.SceneSoundPaused = false;
            }
            if (Scenes.Sandbox.Self == null)
            {
                ChannelGroupManager.SceneSoundPaused = false;
            }
        }

        protected override void Initialize()
        {
            // Real and virtual resolution are both 853x360, windowed. Draw uses Resolution's
            // transformation matrix to map the virtual size onto the window.
            Resolution.Initialize(this);
            Resolution.SetResolution(853, 360, false);
            Resolution.SetVirtualResolution(853, 360);
            Trace.WriteLine("Resolution Manager Initialized");

            Console.WriteLine(Graphics.PreferMultiSampling);

            //For Mac and Linux Compatibility
            if (Graphics.GraphicsDevice.Adapter.IsProfileSupported(GraphicsProfile.HiDef))
            {
                Graphics.GraphicsProfile = GraphicsProfile.HiDef;
                Trace.WriteLine("HiDef Profile Supported!");
            }
            else
            {
                Graphics.GraphicsProfile = GraphicsProfile.Reach;
                Trace.WriteLine("HiDef Profile NOT Supported!");
                Version += "r";
            }

            Version += " by Alex Sample";
            Window.Title = "A Lenda do Heroi - O Jogo " + Version;

            // In texture mode the graphics changes are not applied and no options, controls or
            // save data are loaded.
            if (!_decompilingTextures)
            {
                Graphics.ApplyChanges();


                Save.ApplyOptions();

                AlienFireball.Check();

                SwitchManager.local = new SwitchManager();
                Trace.WriteLine("Sound Groups Initialized");

                Save.LoadControls();
                Trace.WriteLine("Controls loaded");

                // Always loads save slot 0 at startup.
                Save.LoadGame(0);
                Trace.WriteLine("Game save loaded");
            }

            // In MonoGame, base.Initialize calls LoadContent. That is why SpriteBatch and the
            // shaders exist before the first scene is set below.
            base.Initialize();

            //Register default buffered commands
            Core.Controller.RegisterBufferedCommand(KeyAction.Command.HOOKSHOT, 10);
            Core.Controller.RegisterBufferedCommand(KeyAction.Command.JUMP, 10);
            Core.Controller.RegisterBufferedCommand(KeyAction.Command.USE_POTION, 10);
            Core.Controller.RegisterBufferedCommand(KeyAction.Command.INVIS_POTION, 10);
            Core.Controller.RegisterBufferedCommand(KeyAction.Command.CROSSBOW, 10);

            // Texture mode wins over DebugMode: the first branch excludes it and the second
            // catches it. Debug alone gives the level select, and normal play starts at Logos.
            if (!DebugMode && !_decompilingTextures)
            {
                SceneManager.SetScene(new Logos());
                Trace.WriteLine("Scene set as Logos");
            }
            else if (_decompilingTextures)
            {
                SceneManager.SetScene(new MelneTia.Scenes.SubMenus.TextureDecompilerScene(_decompileList), false, false);
            }
            else
            {
                SceneManager.SetScene(new LameLevelSelect());
            }

            // The HUD target uses the fixed virtual size, while the final target follows the
            // preferred back-buffer size. This class creates both once, here.
            HudRenderTarget = new RenderTarget2D(GraphicsDevice, 853, 360);
            FinalRenderTarget = new RenderTarget2D(GraphicsDevice, Graphics.PreferredBackBufferWidth, Graphics.PreferredBackBufferHeight);
            Trace.WriteLine("Render Targets Initialized");
          
            LineBatch.Init(GraphicsDevice);
            Trace.WriteLine("Linebatch Initialized");

            ConsumablesTextures.Initialize();
        }

        /// <summary>
        /// Writes objects.txt with one line per Object2D subclass, listing the parameters TypeCache
        /// reports for it. A type Foo with an int x and a float y gives "Foo ( (Int32)x  (Single)y
        /// )".
        /// </summary>
        private void GenerateTypesXml()
        {
            using (StreamWriter sw = new StreamWriter("objects.txt"))
            {
                // Scans the assembly of whatever method called GenerateTypesXml.
                foreach (var t in System.Reflection.Assembly.GetCallingAssembly().GetTypes())
                {
                    if (t.IsSubclassOf(typeof(Object2D)))
                    {
                        var p = MelneTia.src.Engine.TypeCache.Instance.GetParemeterInfo(t);
                        StringBuilder sb = new StringBuilder();
                        string name = t.Name;

                        foreach (var paramInfo in p)
                        {
                            sb.Append(" (" + paramInfo.ParameterType.Name + ")" + paramInfo.Name + " ");
                        }

                        sw.WriteLine(name + " (" + sb.ToString() + ")");
                    }
                }
                sw.Flush();
                sw.Close();
            }
        }

        /// <summary>
        /// Writes a three-line Brute.config XML file that names Object2D's full type name as the
        /// base type.
        /// </summary>
        private void GenerateBruteConfigFile()
        {
            using (StreamWriter sw = new StreamWriter("Brute.config"))
            {
                sw.WriteLine("<Config>");
                sw.WriteLine("   <BaseType name =\"" + typeof(Object2D).FullName + "\" />");
                sw.WriteLine("</Config>");
                sw.Flush();
                sw.Close();
            }
        }

        /// <summary>
        /// Runs from inside base.Initialize, before any scene is set, so both batches are ready for
        /// the first Draw.
        /// </summary>
        protected override void LoadContent()
        {
            ShaderManager.LoadEffects();
            Trace.WriteLine("Shader Manager Initialized");

            SpriteBatch = new SpriteBatch(GraphicsDevice);
            ExtraBatch = new SpriteBatch(GraphicsDevice);
        }

        protected override void UnloadContent()
        {
        }

        /// <summary>
        /// Normal mode runs the order Steam, time, controller, scene, tooltip, debug keys, sound,
        /// then base.Update. The controller comes before the scene, so scenes see this frame's
        /// input.
        /// </summary>
        protected override void Update(GameTime gameTime)
        {
            if (!_decompilingTextures)
            {
                SteamManager.Update();
                GameTime = gameTime;
                Core.Controller.Update(gameTime);
                SceneManager.Update(gameTime);
                ControllToolTip.Update();
                #region DebugMode
                if (DebugMode)
                {
                    #region MoreDebugModeControls
                    // F2 uses IsKeyDown rather than KeyPressed, so a new level-select scene is set
                    // on every update while the key is held.
                    if (Keyboard.GetState().IsKeyDown(Keys.F2))
                    {
                        SceneManager.SetScene(new LameLevelSelect());
                    }

                    if (Core.Controller.KeyPressed(Keys.F3))
                    {
                        HeroGame.DrawDebug = !HeroGame.DrawDebug;
                    }

                    if (Core.Controller.KeyPressed(Keys.F4))
                    {
                        if (Sandbox.Self != null && Sandbox.Self.hero != null)
                        {
                            // Deals 5000 damage to the hero through Hurt.
                            Sandbox.Self.hero.Hurt(5000, Rectangle.Empty, false, true, 1f, "");
                        }
                    }

                    if (Core.Controller.KeyPressed(Keys.F5))
                    {
                        Sandbox.DrawHud = !Sandbox.DrawHud;
                    }

                    if (Core.Controller.KeyPressed(Keys.F6))
                    {
                        if (Sandbox.Self != null && Sandbox.Self.hero != null)
                        {
                            Sandbox.Self.hero.visible = !Sandbox.Self.hero.visible;
                        }
                    }

                    // F7 jumps ahead by context. In the end or credit scenes it ends the intro.
                    // World 8 stage 3 triggers a cutscene. World 3 stage 1 presses every cave
                    // button and moves the hero to the first door. Elsewhere the hero moves to the
                    // first stage-change trigger. The empty catch swallows failures such as a null
                    // Sandbox.Self or an empty object list.
                    if (Core.Controller.KeyPressed(Keys.F7))
                    {
                        try
                        {
                            if (SceneManager.current is Creditos)
                            {
                                (SceneManager.current as Creditos).IntroEnd();
                            }
                            else if (SceneManager.current is EndGame)
                            {
                                (SceneManager.current as EndGame).IntroEnd();
                            }
                            else if (SceneManager.current is TrueEndGame)
                            {
                                Creditos.trueEnding = true;
                                SceneManager.SetScene(new Creditos());
                            }
                            else if (Sandbox.Self.currentWorld == 8 && Sandbox.Self.currentStage == 3)
                            {
                                CutSceneManager.TriggerCutscene("CutScene83DiEnd", Rectangle.Empty);
                            }
                            else if (Sandbox.Self.currentWorld == 3 && Sandbox.Self.currentStage == 1)
                            {
                                foreach (var button in Sandbox.Self.GetObjects<CaveButton>())
                                {
                                    button.PressButton();
                                }
                                Sandbox.Self.hero.Position = Sandbox.Self.GetObjects<CaveDoor>()[0].collisionBounds.Center.ToVector2();
                            }
                            else
                            {
                                Sandbox.Self.hero.Position = Sandbox.Self.GetObjects<ChangeStageTrigger>()[0].collisionBounds.Center.ToVector2();
                            }
                        }
                        catch { }
                    }

                    if (Core.Controller.KeyPressed(Keys.F10))
                    {
                        Sandbox.Self.hero.currentHP = 1;
                    }

                    if (Core.Controller.KeyPressed(Keys.CapsLock))
                    {
                        // Toggles the frame step. At 1/60 s (below 0.025) it becomes 0.05 s, so
                        // updates drop from 60 to 20 per second. Pressing again restores 1/60.
                        this.TargetElapsedTime = this.TargetElapsedTime.TotalSeconds < 0.025 ? System.TimeSpan.FromSeconds(0.05) : System.TimeSpan.FromSeconds(1.0 / 60.0);
                    }

                    #endregion
                }
                #endregion

                //Auxiliar Routine
                SoundManager.Update();
                // Game.Update also updates registered game components.
                base.Update(gameTime);
            }
            else
            {
                // Texture mode updates only the scene and skips base.Update, so game components
                // are not updated there.
                SceneManager.Update(gameTime);
            }
        }

        /// <summary>
        /// SceneManager.Draw runs first. The back buffer is then selected, cleared to black, and
        /// both render targets plus the tooltip are drawn through the resolution transform.
        /// </summary>
        protected override void Draw(GameTime gameTime)
        {
            SceneManager.Draw(SpriteBatch);
            GraphicsDevice.SetRenderTarget(null);
            GraphicsDevice.Clear(Color.Black);
            // Point-clamp sampling keeps texels unfiltered when the 853x360 image is scaled by the
            // resolution matrix.
            SpriteBatch.Begin(SpriteSortMode.Deferred, null, SamplerState.PointClamp, null, null, null, Resolution.GetTransformationMatrix());

            Resolution.BeginDraw();
            // Sets point clamp directly on sampler slots 0 and 1 of the device as well.
            Self.GraphicsDevice.SamplerStates[0] = SamplerState.PointClamp;
            Self.GraphicsDevice.SamplerStates[1] = SamplerState.PointClamp;

            SpriteBatch.Draw(FinalRenderTarget, Vector2.Zero, Color.White);
            // Drawn after the final target, so the HUD covers the scene.
            SpriteBatch.Draw(HudRenderTarget, Vector2.Zero, Color.White);

            ControllToolTip.Draw(SpriteBatch);


            SpriteBatch.End();
            // Render targets are released only after End, because a deferred SpriteBatch reads its
            // textures when End flushes the batch.
            MelneTia.src.Engine.RenderTargetCollector.Instance.DisposeRenderTargets();
            base.Draw(gameTime);
        }

        /// <summary>
        /// On exit it shuts down the Steam API, aborts the loading thread if a StageLoading scene
        /// is current, and stops controller vibration before the base handler runs.
        /// </summary>
        protected override void OnExiting(object sender, ExitingEventArgs args)
        {
            SteamManager.TurnOffAPI();
            if (SceneManager.current is StageLoading)
            {
                (SceneManager.current as StageLoading).loadThread.Abort();
            }
            Core.Controller.VibrateController(0);

            base.OnExiting(sender, args);
        }
    }

    /// <summary>
    /// One ContentManager per ContentGroup, all rooted at "Content", so each group's assets can be
    /// released without touching the others.
    /// </summary>
    static class Loader
    {
        public enum ContentGroup
        {
            LEVEL,
            HUD,
            MENU,
            PERSISTENT,
            STAGEJSON
        };
        /// <summary>
        /// Null until InitializeGroups runs, so every Load or Dispose call must come after it.
        /// </summary>
        private static Dictionary<ContentGroup, ContentManager> Contents;

        private static string cFolderName = "Content";

        public static void InitializeGroups()
        {
            Contents = new Dictionary<ContentGroup, ContentManager>();

            foreach (ContentGroup c in Enum.GetValues(typeof(ContentGroup)))
            {
                Contents.Add(c, new ContentManager(HeroGame.Self.Services, cFolderName));
            }
        }

        /// <summary>
        /// LEVEL is the default group when none is given.
        /// </summary>
        public static Texture2D LoadTexture(string path, ContentGroup cGroup = ContentGroup.LEVEL)
        {
            return Contents[cGroup].Load<Texture2D>(path);
        }
        public static Texture2D LoadLanguageDependentTexture(string path, ContentGroup cGroup = ContentGroup.LEVEL)
        {
            // The path is first passed through LanguageManager to get the file name for the
            // current language, then loaded like any texture.
            return Contents[cGroup].Load<Texture2D>(LanguageManager.GetLanguageDependentFileName(path));
        }
        public static T Load<T>(string path, ContentGroup cGroup = ContentGroup.LEVEL)
        {
            return Contents[cGroup].Load<T>(path);
        }
        /// <summary>
        /// Disposes the group's manager and replaces it with a fresh one, so later loads in that
        /// group still work and reload from disk.
        /// </summary>
        public static void Dispose(ContentGroup cGroup)
        {
            Contents[cGroup].Dispose();
            Contents[cGroup] = new ContentManager(HeroGame.Self.Services, cFolderName);
        }
    }

    /// <summary>
    /// Counts collected items in a save by testing the names of switches whose value is true.
    /// </summary>
    static class SwitchesValuesHelper
    {
        public static int CountMusicNotes(string regex, Save storedSave)
        {
            int count = 0;
            System.Text.RegularExpressions.Regex keyID = new System.Text.RegularExpressions.Regex(regex);
            // IsMatch is unanchored, so a pattern matches anywhere inside a switch name. Only
            // switches with a true value are counted.
            count = storedSave.saveInfo.globalSwitches.switchList.Count(x => x.Value.value && keyID.IsMatch(x.Key));
            return count;
        }

        public static int CountBaseGameMusicNotes(Save storedSave)
        {
            // "F3A2MN1" matches the first pattern and "F10A2MN1" the second. The first cannot
            // match an F10 name, because after "F1" comes "0", not "A", so nothing is counted
            // twice.
            string regex = @"F[1-8]A[1-3]MN[0-2]";
            string regex2 = @"F10A[1-3]MN[0-2]";
            
            int count = 0;
            int count2 = 0;

            System.Text.RegularExpressions.Regex keyID1 = new System.Text.RegularExpressions.Regex(regex);
            System.Text.RegularExpressions.Regex keyID2 = new System.Text.RegularExpressions.Regex(regex2);

            count = storedSave.saveInfo.globalSwitches.switchList.Count(x => x.Value.value && keyID1.IsMatch(x.Key));
            count2 = storedSave.saveInfo.globalSwitches.switchList.Count(x => x.Value.value && keyID2.IsMatch(x.Key));

            return count + count2;
        }

        public static int CountAllHeartPieces(Save storedSave)
        {
            // The same split applies to heart pieces: "F4A1_HeartPiece" counts through the first
            // pattern and "F10A3_HeartPiece" through the second. The three shop and village hearts
            // are added on top.
            string regex = @"F[1-8]A\d_HeartPiece";
            string regex2 = @"F10A\d_HeartPiece";

            int count = CountHeartPieces(regex, storedSave) + CountExtraHeartPieces(storedSave);
            int count2 = CountHeartPieces(regex2, storedSave);

            int totalCount = count + count2;
            return totalCount;
        }

        public static int CountHeartPieces(string regex, Save storedSave)
        {
            int count = 0;
            System.Text.RegularExpressions.Regex keyID = new System.Text.RegularExpressions.Regex(regex);
            count = storedSave.saveInfo.globalSwitches.switchList.Count(x => x.Value.value && keyID.IsMatch(x.Key));
            return count;
        }

        /// <summary>
        /// Adds one for each of the three named switches that is true, so the result ranges from 0
        /// to 3.
        /// </summary>
        public static int CountExtraHeartPieces(Save storedSave)
        {
            int count = 0;
            if (storedSave.saveInfo.globalSwitches.GetSwitch("Vila_HeartPiece").value)
            {
                count++;
            }
            if (storedSave.saveInfo.globalSwitches.GetSwitch("SHOP_HEART_1").value)
            {
                count++;
            }
            if (storedSave.saveInfo.globalSwitches.GetSwitch("SHOP_HEART_2").value)
            {
                count++;
            }

            return count;
        }

        public static int CountAllEnergyPieces(Save storedSave)
        {
            // As with hearts, F1 to F8 and F10 names are counted separately, and the two shop
            // energy pieces are added on top.
            string regex = @"F[1-8]A\d_EnergyPiece";
            string regex2 = @"F10A\d_EnergyPiece";

            int count = CountEnergyPieces(regex, storedSave) + CountExtraEnergyPieces(storedSave);
            int count2 = CountEnergyPieces(regex2, storedSave);

            int totalCount = count + count2;
            return totalCount;
        }

        public static int CountEnergyPieces(string regex, Save storedSave)
        {
            int count = 0;
            System.Text.RegularExpressions.Regex keyID = new System.Text.RegularExpressions.Regex(regex);
            count = storedSave.saveInfo.globalSwitches.switchList.Count(x => x.Value.value && keyID.IsMatch(x.Key));
            return count;
        }

        /// <summary>
        /// Adds one for each of the two shop energy switches that is true, giving 0 to 2.
        /// </summary>
        public static int CountExtraEnergyPieces(Save storedSave)
        {
            int count = 0;
            if (storedSave.saveInfo.globalSwitches.GetSwitch("SHOP_ENERGY_1").value)
            {
                count++;
            }
            if (storedSave.saveInfo.globalSwitches.GetSwitch("SHOP_ENERGY_2").value)
            {
                count++;
            }

            return count;
        }
    }
}
