using System;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using MelneTia.Core;
using MelneTia.Core.SceneManagement;
using MelneTia.Engine;
using MelneTia.Scenes;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace MelneTia.Tests
{
    [Collection("Game")]
    public class MenuTests
    {
        private readonly GameFixture game;

        public MenuTests(GameFixture game)
        {
            this.game = game;
            game.FinishLoading();
        }

        string SaveFolder => Path.Combine(game.ConfigHome, "SongsForAHero");

        // The main menu, with the cursor on its first entry
        void OpenMenu()
        {
            SceneManager.SetScene(new Menu());
            game.Frames(10);
        }

        // Presses the keys one after another, then lets a sub-menu transition end
        void Walk(params Keys[] keys)
        {
            foreach (Keys key in keys)
                game.Press(key);
            game.Frames(60);
        }

        [Fact]
        public void NewGameThenContinueThenDeleteSlot()
        {
            File.Delete(Path.Combine(SaveFolder, "nsave1.dat"));
            OpenMenu();
            Walk(Keys.Enter);
            Walk(Keys.Down, Keys.Enter);
            Assert.True(game.RunUntil(() => SceneManager.current is Sandbox, 900));
            Save.LoadGame(1);
            Assert.True(Save.CurrentSave.saveInfo.globalSwitches.GetSwitchValue("playedPrincesaNewGame"));

            OpenMenu();
            Walk(Keys.Enter);
            Walk(Keys.Down, Keys.Enter);
            Assert.True(game.RunUntil(() => SceneManager.current is Map, 300));
            Assert.Equal(1, Save.CurrentSave.saveSlot);

            OpenMenu();
            Walk(Keys.Enter);
            Walk(Keys.Down, Keys.Down, Keys.Down, Keys.Right, Keys.Enter, Keys.Up, Keys.Up, Keys.Enter, Keys.Left, Keys.Enter);
            Save.LoadGame(1);
            Assert.False(Save.CurrentSave.saveInfo.globalSwitches.GetSwitchValue("playedPrincesaNewGame"));
            Walk(Keys.Escape);
        }

        [Fact]
        public void SaveKeepsPotionsAndABrokenSaveIsBackedUpAndRenewed()
        {
            Save.CreateEmptySave(2);
            Save.CurrentSave.saveInfo.itemSlot1 = new Objects.Consumables.SmallHealthPot();
            Save.CurrentSave.saveInfo.gold = 120;
            Save.SaveGame();
            Save.LoadGame(2);
            Assert.IsType<Objects.Consumables.SmallHealthPot>(Save.CurrentSave.saveInfo.itemSlot1);
            Assert.Equal(120, Save.CurrentSave.saveInfo.gold);

            // A save of the game's earlier folder is moved in on a first start, before the save folder is made
            string oldFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "my games", "LDHOJ");
            Directory.CreateDirectory(oldFolder);
            File.Copy(Path.Combine(SaveFolder, "nsave2.dat"), Path.Combine(oldFolder, "save2.dat"));
            Directory.Move(SaveFolder, SaveFolder + "Kept");
            Save.LoadGame(2);
            Assert.Equal(120, Save.CurrentSave.saveInfo.gold);
            Directory.Delete(SaveFolder, true);
            Directory.Delete(Path.GetDirectoryName(oldFolder), true);
            Directory.Move(SaveFolder + "Kept", SaveFolder);

            foreach (string backup in Directory.GetFiles(SaveFolder, "BACKUPsave*"))
                File.Delete(backup);
            File.WriteAllText(Path.Combine(SaveFolder, "nsave2.dat"), "<Save");
            Save.LoadGame(2);
            Assert.Equal(3, Save.CurrentSave.saveInfo.lives);
            Assert.Single(Directory.GetFiles(SaveFolder, "BACKUPsave*"));
            Assert.Contains("saveInfo", File.ReadAllText(Path.Combine(SaveFolder, "nsave2.dat")));
        }

        [Fact]
        public void OptionsChangedAndAppliedAreReadAtNextStart()
        {
            string optionsFile = Path.Combine(SaveFolder, "noptions.cfg");
            string before = File.ReadAllText(optionsFile);
            string language = Save.CurrentOptions.Language;
            try
            {
                Save.CurrentOptions.ScreenWidth = 1280;
                Save.CurrentOptions.ScreenHeight = 720;
                OpenMenu();
                Walk(Keys.Down, Keys.Enter);
                Walk(Keys.Left, Keys.Down, Keys.Down, Keys.Down, Keys.Right, Keys.Down, Keys.Down, Keys.Left,
                    Keys.Down, Keys.Down, Keys.Down, Keys.Down, Keys.Down, Keys.Enter);

                Save.LoadOptions();
                Assert.NotEqual(language, Save.CurrentOptions.Language);
                Assert.Equal(Save.CurrentOptions.Language, LanguageManager.GetCurrentLanguage());
                Assert.InRange(Save.CurrentOptions.masterVolume, 0.35f, 0.99f);
                Assert.NotEqual((1280, 720), (Save.CurrentOptions.ScreenWidth, Save.CurrentOptions.ScreenHeight));
                Assert.Equal(Save.CurrentOptions.ScreenWidth, HeroGame.Self.Graphics.PreferredBackBufferWidth);
            }
            finally
            {
                File.WriteAllText(optionsFile, before);
                Save.LoadOptions();
                LanguageManager.SetActualLanguage(Save.CurrentOptions.Language);
                Save.ApplyOptions();
            }
        }

        [DllImport("libSDL2-2.0.so.0")] static extern int SDL_JoystickAttachVirtual(int type, int naxes, int nbuttons, int nhats);
        [DllImport("libSDL2-2.0.so.0")] static extern IntPtr SDL_JoystickOpen(int index);
        [DllImport("libSDL2-2.0.so.0")] static extern int SDL_JoystickSetVirtualButton(IntPtr joystick, int button, byte value);
        [DllImport("libSDL2-2.0.so.0")] static extern void SDL_JoystickUpdate();
        static IntPtr pad;

        // A virtual SDL game controller joined to MonoGame's GamePad, its button held for two frames
        void PressPad(int sdlButton)
        {
            if (pad == IntPtr.Zero)
            {
                int index = SDL_JoystickAttachVirtual(1, 6, 15, 0);
                pad = SDL_JoystickOpen(index);
                typeof(GamePad).GetMethod("AddDevice", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new object[] { index });
            }
            foreach (byte value in new byte[] { 1, 0 })
            {
                SDL_JoystickSetVirtualButton(pad, sdlButton, value);
                SDL_JoystickUpdate();
                game.Frames(2);
            }
        }

        [Fact]
        public void RemappedControlsAreAppliedAndReadBack()
        {
            try
            {
                OpenMenu();
                Walk(Keys.Down, Keys.Enter);
                Walk(Keys.Down, Keys.Down, Keys.Down, Keys.Down, Keys.Down, Keys.Down, Keys.Down, Keys.Down, Keys.Down, Keys.Enter);
                Walk(Keys.Down, Keys.Down, Keys.Down, Keys.Down, Keys.Down, Keys.Down, Keys.Down, Keys.Down, Keys.Down, Keys.Down,
                    Keys.Enter, Keys.Q, Keys.Right, Keys.Enter);
                PressPad(11);
                Walk(Keys.Down, Keys.Down, Keys.Down, Keys.Enter);
                Assert.Equal(Keys.Q, Controller.actions[KeyAction.Command.HOOKSHOT].keyAction.assignedKey);

                Save.LoadControls();
                Assert.Equal(Keys.Q, Controller.actions[KeyAction.Command.HOOKSHOT].keyAction.assignedKey);
                Assert.Equal(GamePadAction.GamePadInputs.DPAD_UP, Controller.actions[KeyAction.Command.HOOKSHOT].gamePadAction.assignedInput);
            }
            finally
            {
                Save.ResetControls();
            }
        }

        [Fact]
        public void ArmorySkinIsKeptWithTheOptions()
        {
            Skin hero = SkinManager.GetDefaultSkin();
            Save.CurrentOptions.skin = hero;
            try
            {
                OpenMenu();
                Walk(Keys.Down, Keys.Down, Keys.Enter);
                Walk(Keys.Down, Keys.Enter, Keys.Left, Keys.Enter);
                Assert.Same(SkinManager.GetSkin(1), SkinManager.GetCurrentSkin());

                Save.LoadOptions();
                Assert.Equal(SkinManager.GetSkin(1).name, Save.CurrentOptions.skin.name);
                Assert.Same(SkinManager.GetSkin(1), SkinManager.GetCurrentSkin());
            }
            finally
            {
                Save.CurrentOptions.skin = hero;
                SkinManager.SetCurrentSkin(hero);
                Save.SaveOptions();
            }
        }
    }
}
