/*
 * Builds the options screen, reached from the main menu or from a pause, and a timed game-over
 * screen. InGameOptions holds a vertical list of OptionClass rows: resolution, fullscreen,
 * subtitles, language, vibration, four volume sliders, a controls button, apply and cancel. Each
 * frame it moves a selection index with up and down, updates only the selected row, and places an
 * animated sword cursor at that row's selectionPosition. Rows write their choices straight into
 * Save.CurrentOptions, and sliders also push every volume to the mixer. Opening the controls page
 * hands input and fading to an InGameControlls instance, while a shared globalAlpha fades the
 * page's elements in or out. Whether a Pause was passed decides the layout, the backdrop, whether
 * the language can change and how the controls page is shown.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MelneTia.HUD;
using MelneTia.Core;
using MelneTia.Engine;
using MelneTia.Objects.NPCs;
using Microsoft.Xna.Framework.Input;
using BmFont;
using System.Collections.Generic;
using static MelneTia.src.FMOD.VolumeMixer;
using System.Linq;
using System.IO;
using MelneTia.Core.SceneManagement;
using MelneTia.Scenes.Controls;
using Steamworks;

namespace MelneTia.Scenes
{
    /// <summary>
    /// Game-over screen: shows a language-dependent image on black for a fixed number of updates,
    /// then writes gold and lives back into the save and returns to the map.
    /// </summary>
    class GameOver : SceneBase
    {
        private Texture2D texture;
        private Texture2D pixel;
        /// <summary>
        /// Updates left before leaving; set to 500 in Start.
        /// </summary>
        private int counter = 0;
        
        public override void Start(params int[] parameters)
        {
            pixel = Loader.LoadTexture("pixel", Loader.ContentGroup.LEVEL);
            texture = Loader.LoadLanguageDependentTexture("gameOver", Loader.ContentGroup.LEVEL);
            counter = 500;

        }

        public override void Update(GameTime gameTime)
        {
            // Post-decrement compares the old value, so starting from 500 the branch first runs on
            // the 502nd update, when counter was -1.
            if (counter-- < 0)
            {
                // Gold and lives are assigned after the reload, so the load cannot replace them
                // before SaveGame writes the slot; gold is taken from StageSave and lives reset to
                // 3.
                Save.LoadGame(Save.CurrentSave.saveSlot);
                Save.CurrentSave.saveInfo.gold = Save.StageSave.saveInfo.gold;
                Save.CurrentSave.saveInfo.lives = 3;
                Save.SaveGame();

                SceneManager.SetScene(new Map(), false, true, new int[0]);
            }
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            // Draws into the HUD render target, cleared to black, then a black 853x360 rectangle
            // and the image centred on the layout; texture.Width / 2 is integer division.
            HeroGame.Self.GraphicsDevice.SetRenderTarget(HeroGame.Self.HudRenderTarget);
            HeroGame.Self.GraphicsDevice.Clear(Color.Black);
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp, null, null);
            spriteBatch.Draw(pixel, new Rectangle(0, 0, 853, 360), Color.Black);
            spriteBatch.Draw(texture, new Vector2(Layout.FullSize.WidthHalf - (texture.Width / 2), Layout.FullSize.CenterY - (texture.Height / 2)), Color.White);
            spriteBatch.End();
        }

        public override void Terminate(bool releaseSounds, SceneBase nextScene)
        {
            base.Terminate(releaseSounds, nextScene);
        }
    }

    /// <summary>
    /// Options scene; pause is null when opened from the menu and set when opened during play.
    /// </summary>
    class InGameOptions : SceneBase
    {
        /// <summary>
        /// InOptions: this scene reads input and moves between rows. InControles: Update forwards
        /// to the controls page instead.
        /// </summary>
        public enum OptionsState
        {
            InOptions,
            InControles
        }
        #region variables
        #region life and UI
        public Object2D bg, header;
        /// <summary>
        /// Shared fade level for every element, eased each Draw toward a value just past 1 or just
        /// past 0 depending on appearing.
        /// </summary>
        public float globalAlpha;
        /// <summary>
        /// True while this page should fade in; Draw clears it when the controls page takes over.
        /// </summary>
        public bool appearing = false;
        public OptionsState optionState = OptionsState.InOptions;
        
        private Pause pause;
        #endregion

        #region optionsList
        /// <summary>
        /// Rows in navigation order; optionIndex selects one and is wrapped in Update. Index 0 must
        /// stay the ResolutionChanger because the fullscreen callbacks cast optionList[0].
        /// </summary>
        List<OptionClass> optionList;
        int optionIndex;
        #endregion

        #region visual stuff
        private Texture2D pageBG;
        private Color cor;
        private Animation sword;
        private Vector2 swordPosition;
        private Vector2 swordOffset;
        private Texture2D fakeFundo;
        /// <summary>
        /// Left half of fakeFundo, used as a source rectangle when drawing the menu backdrop.
        /// </summary>
        private Rectangle fakeFundoDrawRect;
        private Texture2D vilaFundo;
        private Vector2 vilaFundoPos;

        private Handyman handyman;
        #endregion
        #endregion
        InGameControlls _inGameControlls;
        /// <summary>
        /// Menu constructor: pause stays null, so the controls page is later shown through Menu
        /// rather than in place.
        /// </summary>
        public InGameOptions()
        {
            _inGameControlls = new InGameControlls(this);
            _inGameControlls.Start();
            optionState = OptionsState.InOptions;
        }
        /// <summary>
        /// Pause constructor: the same Pause goes to the controls page and, in Start, to the apply
        /// and cancel rows.
        /// </summary>
        public InGameOptions(Pause pause)
        {
            this.pause = pause;
            _inGameControlls = new InGameControlls(this.pause, this);
            _inGameControlls.Start();
            optionState = OptionsState.InOptions;
        }
        /// <summary>
        /// Loads art, lays everything out relative to bg.Position, builds the rows and the cursor,
        /// registers HUD sounds and starts the fade-in. UpdateOptionsDisplayText runs last because
        /// it needs header and every row to exist.
        /// </summary>
        public override void Start(params int[] parameters)
        {
            cor = new Color(67, 34, 35);

            

            bg = new Object2D(Loader.LoadTexture("Menu/Options/bg", Loader.ContentGroup.LEVEL));
            
            // From the menu bg's position is the horizontal centre at y 20; from a pause it is
            // moved left by half its width, rounded to a whole pixel, at y 42.
            if(pause == null)
                bg.Position = new Vector2(Layout.FullSize.CenterX, 20);
            else
                bg.Position = new Vector2((int)(Layout.FullSize.CenterX - bg.Width / 2f), 42);
            bg.setOrigin(0, 0);
            optionState = OptionsState.InOptions;
            pageBG = Loader.LoadTexture("Menu/bgsubMenu", Loader.ContentGroup.LEVEL);
            header = new Object2D(Loader.LoadTexture(LanguageManager.GetLanguageDependentFileName("Menu/Options/op_head"), Loader.ContentGroup.LEVEL));
            header.Position = bg.Position + new Vector2(40, 16);
            header.setOrigin(0, 0);
            fakeFundo = Loader.LoadTexture("Menu/bgmainMenu", Loader.ContentGroup.LEVEL);
            
            fakeFundoDrawRect = new Rectangle(0, 0, fakeFundo.Width / 2, fakeFundo.Height);

            vilaFundo = Loader.LoadTexture("Menu/optionsfundo", Loader.ContentGroup.LEVEL);
            vilaFundoPos = new Vector2(128, 22);
            handyman = new Handyman(true);
            handyman.Position = new Vector2(297, 163);
            handyman.ApplyGravity = false;

            globalAlpha = 0;

            optionIndex = 0;

            // Rows sit 15 pixels apart from y 57 to 177 below bg, with the controls button at 195;
            // the apply and cancel rows share y 233. Resolution is disabled while fullscreen is
            // on, and language is enabled only when no Pause was given.
            optionList = new List<OptionClass>()
            {
               new ResolutionChanger()
               {
                   Position = bg.Position + new Vector2(130,57),
                   enable = !Save.CurrentOptions.isFullscreen
               },
               new Checkbox(Save.CurrentOptions.isFullscreen, "Tela Cheia")
               {
                   Position = bg.Position + new Vector2(130,72),
                   onCheck = OnCheckFullscreen,
                   onUncheck = OnUncheckFullscreen
               },
               new Checkbox(Save.CurrentOptions.usesSubtitles, "Legendas")
               {
                   Position = bg.Position + new Vector2(130,87),
                   onCheck = OnCheckLegendas,
                   onUncheck = OnUncheckLegendas
               },
               new LanguageChanger()
               {
                   Position = bg.Position + new Vector2(130,102),
                   OnLanguageChange = UpdateOptionsDisplayText,
                   enable = pause == null
               },
               new Checkbox(Save.CurrentOptions.usesVibration, "Vibracao")
               {
                   Position = bg.Position + new Vector2(130, 117),
                   onCheck = OnCheckVibration,
                   onUncheck = OnUncheckVibration
               },
               new Slider("master")
               {
                   Position = bg.Position + new Vector2(130, 132)
               },
               new Slider("music")
               {
                   Position = bg.Position + new Vector2(130, 147)
               },
               new Slider("voice")
               {
                   Position = bg.Position + new Vector2(130, 162)
               },
               new Slider("fx")
               {
                   Position = bg.Position + new Vector2(130, 177)
               },
               new Button("Menu/Options/controles",bg.Position + new Vector2(130,195))
               {
                   OnCheck = ToControles
               },
               new ApplyButton(pause)
               {
                   Position = bg.Position + new Vector2(130, 233)
               },
               new CancelButton(pause)
               {
                   Position = bg.Position + new Vector2(130, 233)
               }
            };

            sword = new Animation(Loader.LoadTexture("Mapa/cursor", Loader.ContentGroup.LEVEL));
            // The cursor sheet holds six frames side by side; idle repeats frame 0 five times
            // before playing frames 1 to 5, and enfiando holds frame 0.
            sword.AddAnimationC("idle", sword.spriteSheet.Width / 6, sword.spriteSheet.Height, new int[] { 0, 0, 0, 0, 0, 1, 2, 3, 4, 5 }, 6, Animation.LoopType.InfiniteLoop);
            sword.AddAnimationC("enfiando", sword.spriteSheet.Width / 6, sword.spriteSheet.Height, new int[] { 0 }, 6, Animation.LoopType.InfiniteLoop);
            sword.SetAnimation("idle", false);
            swordPosition = optionList[0].selectionPosition;
            // The sword is turned -90 degrees and drawn at swordOffset (-38, 8) from the selected
            // row's selectionPosition.
            sword.rotation = MathHelper.ToRadians(-90f);
            swordOffset = new Vector2(-38, 8);


            // Registered by name so that PlaySound("Selection") in this scene and its rows can
            // find them.
            SoundManager.CreateSound("Selection", "Content/Sound/Hud/Selection.ogg", FMOD.MODE.LOOP_OFF | FMOD.MODE._2D);
            SoundManager.CreateSound("Confirm 2", "Content/Sound/Hud/Confirm 2.ogg", FMOD.MODE.LOOP_OFF | FMOD.MODE._2D);
            SoundManager.CreateSound("Cancel", "Content/Sound/Hud/Cancel.ogg", FMOD.MODE.LOOP_OFF | FMOD.MODE._2D);
            appearing = true;

            UpdateOptionsDisplayText();
        }
        /// <summary>
        /// Refreshes every row's localized label and the header image, stores the active language
        /// in the options and rebuilds the controller tooltips. Called from Start and by
        /// LanguageChanger through OnLanguageChange.
        /// </summary>
        void UpdateOptionsDisplayText()
        {
            foreach (var item in optionList)
            {
                item.UpdateDisplayText();
            }
            header.texture = Loader.LoadTexture(LanguageManager.GetLanguageDependentFileName("Menu/Options/op_head"), Loader.ContentGroup.LEVEL);
            Save.CurrentOptions.Language = LanguageManager.GetCurrentLanguage();
            ControllToolTip.Initialize();
            ControllToolTip.ReInitializeButtons();
        }
            
        void OnCheckVibration()
        {
            Controller.VibrateController(0f);
            Save.CurrentOptions.usesVibration = true;
        }
        void OnUncheckVibration()
        {
            Controller.VibrateController(0f);
            Save.CurrentOptions.usesVibration = false;
        }

        /// <summary>
        /// The fullscreen callbacks also toggle the resolution row, which only writes a size to the
        /// options in windowed mode.
        /// </summary>
        void OnCheckFullscreen()
        {
            Save.CurrentOptions.isFullscreen = true;
            ((ResolutionChanger)optionList[0]).enable = false;
        }

        void OnUncheckFullscreen()
        {
            Save.CurrentOptions.isFullscreen = false;
            ((ResolutionChanger)optionList[0]).enable = true;
        }

        void OnCheckLegendas()
        {
            Save.CurrentOptions.usesSubtitles = true;
        }

        void OnUncheckLegendas()
        {
            Save.CurrentOptions.usesSubtitles = false;
        }

        /// <summary>
        /// Both paths switch to InControles, after which Update forwards to _inGameControlls. From
        /// a pause the controls page restarts inside this scene; from the menu it is handed to
        /// Menu, which switches its sub-menu.
        /// </summary>
        void ToControles()
        {
            if (pause != null)
            {
                optionState = OptionsState.InControles;
                _inGameControlls.Start();
            }
            else
            {
                optionState = OptionsState.InControles;
                Menu.SetInGameControllsOnControllSubScene(_inGameControlls);
                Menu.SetSubMenu(Menu.SubMenu.Controlls);
            }
            _inGameControlls.appearing = true;
        }

        public override void Update(GameTime gameTime)
        {
            // The cursor animates in both states.
            sword.Update();
            if (optionState == OptionsState.InOptions)
            {
                // Up and down step one row per press; back jumps straight to the last row.
                if (Controller.KeyPressed(KeyAction.Command.DOWN))
                {
                    optionIndex++;
                    SoundManager.PlaySound("Selection", false, ChannelGroupManager.GlobalSound).setVolume(0.45f);
                }
                else if (Controller.KeyPressed(KeyAction.Command.UP))
                {
                    optionIndex--;
                    SoundManager.PlaySound("Selection", false, ChannelGroupManager.GlobalSound).setVolume(0.45f);
                }
                else if (Controller.IsBackPressed())
                {
                    if (optionIndex != optionList.Count - 1)
                        optionIndex = optionList.Count - 1;
                }
                // Wraps the index: with 12 rows, 12 % 12 gives 0 after moving down from the last
                // row, while -1 % 12 stays -1 in C#, so the check below sends it to 11.
                optionIndex = optionIndex % optionList.Count();
                if (optionIndex < 0)
                    optionIndex = optionList.Count() - 1;

                // Only the selected row gets Update, so left and right act on that row alone. Its
                // selectionPosition is read after Update, so the cursor uses the freshly computed
                // value.
                optionList[optionIndex].Update(gameTime);

                swordPosition = optionList[optionIndex].selectionPosition;
            }
            else
            {
                _inGameControlls.Update(gameTime);
            }
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            // Keeps the two pages' fades in step. While this page is in front the controls page
            // fades out; once InControles is entered, appearing is dropped here and set on the
            // controls page, so one fades out as the other fades in.
            if (appearing && optionState == OptionsState.InOptions)
            {
                _inGameControlls.appearing = false;
            }
            else if (appearing && optionState == OptionsState.InControles)
            {
                appearing = false;
                _inGameControlls.appearing = true;
            }
            else if (!appearing && optionState != OptionsState.InControles)
            {
                _inGameControlls.appearing = false;
            }

            // The controls page is drawn first, so this page's elements land over it. No Begin is
            // called here, so the caller must have begun the batch.
            _inGameControlls.Draw(spriteBatch);
            if(appearing)
            {
                // Each call moves 10% of the way toward 1.1 or -0.1. Aiming past the range lets
                // the value cross 1 or 0 in a finite number of steps: from 0 it passes 1 on the
                // 23rd Draw, where a target of exactly 1 would never be reached.
                globalAlpha = MathHelper.Lerp(globalAlpha, 1.1f, 0.10f);
            }
            else
            {
                globalAlpha = MathHelper.Lerp(globalAlpha, -0.1f, 0.1f);
            }

            // Menu-only backdrop: the full page, then the village picture and the handyman faded
            // with the page, then the left half of the page at half strength with the left half of
            // the main-menu image on top. The handyman is updated here with HeroGame.GameTime,
            // since Update never touches it.
            if (pause == null)
            {
                spriteBatch.Draw(pageBG, Vector2.Zero, Color.White);
                spriteBatch.Draw(vilaFundo, vilaFundoPos, Color.White * globalAlpha);
                handyman.animation.alpha = globalAlpha;
                handyman.Update(HeroGame.GameTime);
                handyman.Draw(spriteBatch);
                spriteBatch.Draw(pageBG, Vector2.Zero, fakeFundoDrawRect, Color.White * 0.5f);
                spriteBatch.Draw(fakeFundo, Vector2.Zero, fakeFundoDrawRect, Color.White);
            }

            bg.alpha = globalAlpha;
            header.alpha = globalAlpha;
            sword.alpha = globalAlpha;

            bg.Draw(spriteBatch);
            header.Draw(spriteBatch);
            sword.Draw(spriteBatch, (swordPosition + swordOffset));

            // Every row is drawn with the shared alpha, not just the selected one.
            for (int i = 0; i < optionList.Count(); i++)
            {
                optionList[i].Draw(spriteBatch, globalAlpha);
            }
        }

        public override void Terminate(bool releaseSounds, SceneBase nextScene)
        {
            base.Terminate(releaseSounds, nextScene);
        }
    }

    /// <summary>
    /// Base for one row of the options list. Its texture comes from the subclass, selectionPosition
    /// is where the cursor points at the row, and enable lets a row ignore input and draw dimmed.
    /// </summary>
    abstract class OptionClass : Object2D
    {
        protected string OptionDisplayText;
        public Vector2 selectionPosition;

        public bool enable = true;

        public OptionClass(Texture2D texture) : base(texture)
        {
            
        }

        /// <summary>
        /// Draws with the page's fade level; the base draws nothing, so each row provides its own
        /// drawing.
        /// </summary>
        public virtual void Draw(SpriteBatch sb, float alpha)
        {
            
        }

        /// <summary>
        /// Looks up the localized label through the subclass key; the label stays unset until this
        /// runs.
        /// </summary>
        public virtual void UpdateDisplayText()
        {
            OptionDisplayText = LanguageManager.GetHUDString(GetStringIndex());
        }

        public abstract string GetStringIndex();
    }

    /// <summary>
    /// Volume row bound to one of four option fields, chosen by volumeVariable ("master", "music",
    /// "voice" or "fx"). Any other key leaves value at 0 and makes GetStringIndex return
    /// "null_entry".
    /// </summary>
    class Slider : OptionClass
    {
        private Object2D handle;
        private string volumeVariable;
        private float value;
        private FontRenderer font;
        private Color cor;

        public Slider(string volumeVariable) : base(Loader.LoadTexture("Menu/Options/slider", Loader.ContentGroup.LEVEL))
        {
            handle = new Object2D(Loader.LoadTexture("Menu/Options/sliderHandle", Loader.ContentGroup.LEVEL));
            this.volumeVariable = volumeVariable;
            setOrigin(0, 0.5f);
            value = 0;
            font = new FontRenderer(FontLoader.Load(new StreamReader("Content/Fonts/c64_8.fnt").BaseStream), Loader.LoadTexture("Fonts/c64_8_0", Loader.ContentGroup.LEVEL));
            cor = new Color(67, 34, 35);
            // Loads the starting value and sets the base name for the chosen channel.
            switch (volumeVariable)
            {
                case "master":
                    value = Save.CurrentOptions.masterVolume;
                    name = "Master";
                    break;
                case "voice":
                    value = Save.CurrentOptions.voiceVolume;
                    name = "Voz";
                    break;
                case "fx":
                    value = Save.CurrentOptions.fxVolume;
                    name = "SoundFx";
                    break;
                case "music":
                    value = Save.CurrentOptions.musicVolume;
                    name = "Music";
                    break;
            }

            // Position is still unset here, because the list's object initializer assigns it after
            // the constructor; Update recomputes selectionPosition from the final position.
            selectionPosition = Position + new Vector2(-98, 0);
        }

        public override void Update(GameTime gameTime)
        {
            // Re-reads the option each frame, so the slider shows the stored value even if
            // something else changed it.
            switch (volumeVariable)
            {
                case "master":
                    value = Save.CurrentOptions.masterVolume;
                    break;
                case "voice":
                    value = Save.CurrentOptions.voiceVolume;
                    break;
                case "fx":
                    value = Save.CurrentOptions.fxVolume;
                    break;
                case "music":
                    value = Save.CurrentOptions.musicVolume;
                    break;
            }

            // KeyDown repeats while held, adding 0.01 per frame, so going from 0 to 1 takes 100
            // frames; the clamp stops the value at either end.
            if (Controller.KeyDown(KeyAction.Command.RIGHT))
            {
                value += 0.01f;
            }
            if (Controller.KeyDown(KeyAction.Command.LEFT))
            {
                value -= 0.01f;
            }

            value = MathHelper.Clamp(value, 0, 1);

            // Provisional handle position; Draw recomputes it with a 4-pixel inset.
            handle.Position = new Vector2(Position.X + (value * Width), Position.Y);

            switch (volumeVariable)
            {
                case "master":
                    Save.CurrentOptions.masterVolume = value;
                    break;
                case "voice":
                    Save.CurrentOptions.voiceVolume = value;
                    break;
                case "fx":
                    Save.CurrentOptions.fxVolume = value;
                    break;
                case "music":
                    Save.CurrentOptions.musicVolume = value;
                    break;
            }

            // All four volumes go to the mixer on every frame the slider is selected, not just the
            // one being edited.
            var args = new MixerSet()
            {
                Enabled = true,
                EffectsVolume = Save.CurrentOptions.fxVolume,
                MusicVolume = Save.CurrentOptions.musicVolume,
                MasterVolume = Save.CurrentOptions.masterVolume,
                VoiceVolume = Save.CurrentOptions.voiceVolume,
            };
            HeroGame.Self.VolumeMixer.SetBaseMixer(args);

            selectionPosition = Position + new Vector2(-98, 0);
            base.Update(gameTime);
        }

        public override void Draw(SpriteBatch spriteBatch, float alpha)
        {
            font.DrawText(spriteBatch, Position + new Vector2(-90, -4), OptionDisplayText, cor*alpha, FontRenderer.TextAlignment.Left);
            
            // The handle runs from Position.X + 4 at 0 to Position.X + Width - 4 at 1; on a
            // 100-pixel track, 0.5 puts it at X + 50.
            handle.Position = new Vector2(Position.X + (value * (Width - 8)) + 4, Position.Y);

            this.alpha = alpha;
            handle.alpha = alpha;
            base.Draw(spriteBatch);
            handle.Draw(spriteBatch);
        }

        public override string GetStringIndex()
        {
            switch (volumeVariable)
            {
                case "master":
                    return "options_master_volume";
                case "voice":
                    return "options_voice_volume";
                case "fx":
                    return "options_soundfx_volume";
                case "music":
                    return "options_music_volume";
            }
            return "null_entry";
        }
    }

    /// <summary>
    /// Resolution row: builds a sorted list of the adapter's modes plus two fixed sizes and, when
    /// windowed, writes the chosen size into the options.
    /// </summary>
    class ResolutionChanger : OptionClass
    {
        List<string> displayModes;
        int selectedResolution;
        struct PossibleResolution
        {
            public int Width;
            public int Height;
        }
        const Single kFloatFudgeFactor = 0.0001F;

        private FontRenderer font;
        private Color cor;

        List<PossibleResolution> list;

        public int SelectedResolution
        {
            get
            {
                return selectedResolution;
            }
            set
            {
                selectedResolution = value;
            }
        }

        public ResolutionChanger() : base(Loader.LoadTexture("Menu/Options/setas", Loader.ContentGroup.LEVEL))
        {
            Initialize();
        }


        void Initialize()
        {
            displayModes = new List<string>();
            setOrigin(0, 0.5f);
            foreach (DisplayMode item in GraphicsAdapter.DefaultAdapter.SupportedDisplayModes)
            {
                displayModes.Add(item.Width + "x" + item.Height);
            }

            font = new FontRenderer(FontLoader.Load(new StreamReader("Content/Fonts/c64_8.fnt").BaseStream), Loader.LoadTexture("Fonts/c64_8_0", Loader.ContentGroup.LEVEL));
            cor = new Color(67, 34, 35);
            list = new List<PossibleResolution>();
            // Modes at or above 2048 pixels (Reach profile) or 4096 (other profiles) in either
            // dimension are left out.
            var max = HeroGame.Self.GraphicsDevice.GraphicsProfile == GraphicsProfile.Reach ? 2048 : 4096;
            for (int i = 0; i < GraphicsAdapter.DefaultAdapter.SupportedDisplayModes.Count(); i++)
            {
                DisplayMode item = GraphicsAdapter.DefaultAdapter.SupportedDisplayModes.ElementAt(i);
                if (item.Width < max && item.Height < max)
                {
                    list.Add(new PossibleResolution()
                    {
                        Width = GraphicsAdapter.DefaultAdapter.SupportedDisplayModes.ElementAt(i).Width,
                        Height = GraphicsAdapter.DefaultAdapter.SupportedDisplayModes.ElementAt(i).Height
                    });
                }
            }
            // 640x360 and 1280x720 are always offered; if the adapter also reports them, they
            // appear twice.
            list.Add(new PossibleResolution()
            {
                Width = 640,
                Height = 360
            });
            list.Add(new PossibleResolution()
            {
                Width = 1280,
                Height = 720
            });
            // Sorted by width only; OrderBy is stable, so entries of equal width keep the
            // adapter's order.
            list = list.OrderBy(x => x.Width).ToList();

            // Starts on the saved size or, if it is not listed, the nearest entry.
            selectedResolution = FindResolutionIndex(Save.CurrentOptions.ScreenWidth, Save.CurrentOptions.ScreenHeight);
            selectedResolution.Loop(list.Count - 1);
            selectionPosition = Position + new Vector2(-98, 0);
        }

        /// <summary>
        /// Returns the index of an exact match, or else the entry nearest by straight-line distance
        /// in width-height space. An exact match at index 0 falls through to the search, which
        /// still returns 0 because its distance is 0. For 1366x768 with 1280x720 and 1920x1080
        /// listed, the distances are about 98.5 and 635.8, so 1280x720 wins. An empty list gives
        /// -1; here the two added sizes keep the list non-empty.
        /// </summary>
        public int FindResolutionIndex(int width, int height)
        {
            int selectedIndex = list.FindIndex(x => x.Width == width && x.Height == height);
            if (selectedIndex > 0 && selectedIndex < list.Count)
            {
                return selectedIndex;
            }
            else
            {
                float minDist = float.PositiveInfinity;
                int bestIndex = -1;
                // Strict less-than keeps the first of equally near entries.
                for (int i = 0; i < list.Count; i++)
                {
                    var res = list[i];
                    float dist = Vector2.Distance(new Vector2(res.Width, res.Height), new Vector2(width, height));
                    if (dist < minDist)
                    {
                        minDist = dist;
                        bestIndex = i;
                    }
                }
                return bestIndex;
            }
        }

        public override void Update(GameTime gameTime)
        {
            // Updated before the enable check, so the cursor still follows the row while it is
            // disabled.
            selectionPosition = Position + new Vector2(-98, 0);

            if (!enable)
                return;

            // KeyPressed steps one entry per press, unlike the slider's held keys.
            if (Controller.KeyPressed(KeyAction.Command.RIGHT))
            {
                selectedResolution++;
                SoundManager.PlaySound("Selection", false, ChannelGroupManager.GlobalSound).setVolume(0.45f);
            }
            if (Controller.KeyPressed(KeyAction.Command.LEFT))
            {
                selectedResolution--;
                SoundManager.PlaySound("Selection", false, ChannelGroupManager.GlobalSound).setVolume(0.45f);
            }

            selectedResolution = selectedResolution.Loop(list.Count - 1);

            // In fullscreen the saved size is left unchanged; only windowed mode takes the chosen
            // entry.
            if (!Save.CurrentOptions.isFullscreen)
            {
                Save.CurrentOptions.ScreenWidth = list[selectedResolution].Width;
                Save.CurrentOptions.ScreenHeight = list[selectedResolution].Height;
            }

            base.Update(gameTime);
        }
        public override void Draw(SpriteBatch spriteBatch, float alpha)
        {
            // Disabled rows draw at 60% of the page alpha.
            if (!enable)
                alpha *= 0.6f;
            font.DrawText(spriteBatch, Position + new Vector2(-90, -4), OptionDisplayText, cor * alpha, FontRenderer.TextAlignment.Left);

            // In fullscreen the adapter's current mode is shown instead of the list entry.
            string text= Save.CurrentOptions.isFullscreen ? string.Format("{0}x{1}", GraphicsAdapter.DefaultAdapter.CurrentDisplayMode.Width, GraphicsAdapter.DefaultAdapter.CurrentDisplayMode.Height) : string.Format("{0}x{1}", this.list[selectedResolution].Width, this.list[selectedResolution].Height);
            this.alpha = alpha;
            base.Draw(spriteBatch);
            // The value text is centred at Width / 2 - 4 from the row's position.
            font.DrawText(spriteBatch, (Position + new Vector2((Width / 2) + 4 - 8, -4)), text, cor * alpha, FontRenderer.TextAlignment.Center);
        }

        public override string GetStringIndex()
        {
            return "options_resolution";
        }
    }

    /// <summary>
    /// Language row: cycles through the registered language names, applies each choice at once,
    /// then calls OnLanguageChange so the page can refresh its texts.
    /// </summary>
    class LanguageChanger : OptionClass
    {
        public Action OnLanguageChange;

        int _selectedLanguage;
        FontRenderer _font;
        Color _cor;
        List<string> possibleLanguages;

        public LanguageChanger() : 
            base (Loader.LoadTexture("Menu/Options/setas", Loader.ContentGroup.LEVEL))
        {
            setOrigin(0, 0.5f);

            possibleLanguages = LanguageManager.GetRegisteredLanguageNames();
            string current = Save.CurrentOptions.Language;
            // If the saved language is not registered, the index keeps its default of 0, the first
            // name.
            if(possibleLanguages.Contains(current))
            {
                 _selectedLanguage = possibleLanguages.IndexOf(current);
            }

            _font = new FontRenderer(FontLoader.Load(new StreamReader("Content/Fonts/c64_8.fnt").BaseStream), Loader.LoadTexture("Fonts/c64_8_0", Loader.ContentGroup.LEVEL));
            _cor = new Color(67, 34, 35);

            selectionPosition = Position + new Vector2(-98, 0);
        }

        public override void Update(GameTime gameTime)
        {
            selectionPosition = Position + new Vector2(-98, 0);
            if (!enable)
                return;

            // Each press applies the new language immediately through ChangeLanguage.
            if (Controller.KeyPressed(KeyAction.Command.RIGHT))
            {
                _selectedLanguage++;
                _selectedLanguage = _selectedLanguage.Loop(possibleLanguages.Count - 1);
                ChangeLanguage();
                SoundManager.PlaySound("Selection", false, ChannelGroupManager.GlobalSound).setVolume(0.45f);
            }
            if (Controller.KeyPressed(KeyAction.Command.LEFT))
            {
                _selectedLanguage--;
                _selectedLanguage = _selectedLanguage.Loop(possibleLanguages.Count - 1);
                ChangeLanguage();
                SoundManager.PlaySound("Selection", false, ChannelGroupManager.GlobalSound).setVolume(0.45f);
            }
            
            base.Update(gameTime);
        }

        void ChangeLanguage()
        {
            LanguageManager.SetActualLanguage(possibleLanguages[_selectedLanguage]);
            // The callback is optional; InGameOptions sets it to UpdateOptionsDisplayText.
            if (OnLanguageChange != null)
                OnLanguageChange();
        }

        public override void Draw(SpriteBatch spriteBatch, float alpha)
        {            
            if (!enable)
                alpha *= 0.6f;

            _font.DrawText(spriteBatch, Position + new Vector2(-90, -4), OptionDisplayText, _cor * alpha, FontRenderer.TextAlignment.Left);

            string lang = possibleLanguages[_selectedLanguage];
            // The registered name has no accent; only the displayed text gets one.
            if (lang == "Portugues") lang = "Português";

            this.alpha = alpha;
            base.Draw(spriteBatch);
            _font.DrawText(spriteBatch, (Position + new Vector2((Width / 2) + 4 - 8, -4)), lang, _cor * alpha, FontRenderer.TextAlignment.Center);
        }

        public override string GetStringIndex()
        {
            return "options_language";
        }
    }
}
