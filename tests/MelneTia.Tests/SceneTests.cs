using System;
using System.Diagnostics;
using System.IO;
using MelneTia.Core.SceneManagement;
using MelneTia.Engine.Core;
using MelneTia.Objects;
using MelneTia.Scenes;
using MelneTia.Scenes.SubMenus;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace MelneTia.Tests
{
    [Collection("Game")]
    public class SceneTests
    {
        private readonly GameFixture game;

        public SceneTests(GameFixture game)
        {
            this.game = game;
            game.FinishLoading();
        }

        private static readonly string GameDll = "\"" + Path.Combine(AppContext.BaseDirectory, "MelneTia.dll") + "\"";

        // The game itself, as its own process, started in a folder
        private static Process RunGame(string folder, string file, string args)
        {
            var info = new ProcessStartInfo(file, args) { WorkingDirectory = folder, RedirectStandardOutput = true, RedirectStandardError = true };
            info.Environment["XDG_CONFIG_HOME"] = folder;
            Process p = Process.Start(info);
            p.StandardOutput.ReadToEnd();
            p.StandardError.ReadToEnd();
            Assert.True(p.WaitForExit(60000));
            return p;
        }

        // A stage started as the level select starts it
        private Sandbox StartStage(int world, int stage)
        {
            Save.StageSave = new Save(0);
            Save.StageSave.saveInfo = Save.CurrentSave.saveInfo.Clone();
            SceneManager.SetScene(new StageLoading(), true, true, world, stage, 0);
            Assert.True(game.RunUntil(() => SceneManager.current is Sandbox && !Sandbox.Self.transitioningIn, 900));
            return Sandbox.Self;
        }

        private void PressAll(params Keys[] keys)
        {
            foreach (Keys key in keys)
                game.Press(key);
        }

        [Fact]
        public void PauseResumesOpensOptionsAndControlsAndQuitsToMap()
        {
            Sandbox stage = StartStage(1, 1);
            Assert.True(game.RunUntil(() => !CutSceneManager.onCutScene, 600));
            game.Press(Keys.Escape);
            Assert.True(stage.paused);
            Assert.True(game.RunUntil(() => stage.pause.currentState == Pause.State.Open, 200));
            game.Press(Keys.Enter);
            Assert.True(game.RunUntil(() => !stage.paused, 200));

            game.Press(Keys.Escape);
            Assert.True(game.RunUntil(() => stage.pause.currentState == Pause.State.Open, 200));
            PressAll(Keys.Down, Keys.Down, Keys.Enter);
            Assert.Equal(Pause.State.Options, stage.pause.currentState);
            var options = (InGameOptions)typeof(Pause).GetField("options", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(stage.pause);
            PressAll(Keys.Up, Keys.Up, Keys.Up, Keys.Enter);
            Assert.Equal(InGameOptions.OptionsState.InControles, options.optionState);
            PressAll(Keys.Escape, Keys.Enter);
            Assert.Equal(InGameOptions.OptionsState.InOptions, options.optionState);
            PressAll(Keys.Escape, Keys.Enter);
            Assert.True(game.RunUntil(() => stage.pause.currentState == Pause.State.Open, 200));

            PressAll(Keys.Down, Keys.Enter);
            Assert.Equal(Pause.State.ConfirmExit, stage.pause.currentState);
            PressAll(Keys.Left, Keys.Enter);
            Assert.True(game.RunUntil(() => SceneManager.current is Map, 200));
        }

        [Fact]
        public void EndingPlaysItsVideoThenCreditsThenNewAdventure()
        {
            Creditos.trueEnding = false;
            Save.CurrentSave.saveInfo.globalSwitches.SetSwitch("watchedWorld10Prologue", false);
            SceneManager.SetScene(new EndGame(), false, false);
            Assert.True(game.RunUntil(() => SceneManager.current is Creditos, 400));

            game.Press(Keys.Escape);
            Assert.True(game.RunUntil(() => SceneManager.current is PostEndGame, 300));
        }

        [Fact]
        public void TrueEndingCreditsRollToTheirLastLineThenLogos()
        {
            SceneManager.SetScene(new TrueEndGame(), false, false);
            Assert.True(game.RunUntil(() => SceneManager.current is Creditos, 700));
            Assert.True(Creditos.trueEnding);
            Assert.True(game.RunUntil(() => SceneManager.current is Logos, 2000));
        }

        [Fact]
        public void DemoEndShowsItsScreensThenAKeyStartsTheFirstStage()
        {
            Save current = Save.CurrentSave;
            Save.StageSave = new Save(0);
            Save.StageSave.saveInfo = Save.CurrentSave.saveInfo.Clone();
            SceneManager.SetScene(new FimDemo(), false, false);
            Assert.True(game.RunUntil(() => SceneManager.current is InicioDemo, 600));

            game.Press(Keys.A);
            Assert.IsType<Sandbox>(SceneManager.current);
            Assert.Equal((1, 1), (Sandbox.Self.currentWorld, Sandbox.Self.currentStage));
            Save.CurrentSave = current;
        }

        [Fact]
        public void ThanksForPlayingIsSavedThenLogos()
        {
            SceneManager.SetScene(new ThanksForPlaying(), false, true);
            Assert.True(game.RunUntil(() => SceneManager.current is Logos, 600));
            Save.LoadGame(Save.CurrentSave.saveSlot);
            Assert.True(Save.CurrentSave.saveInfo.globalSwitches.GetSwitchValue("thanksForPlaying"));
            Save.CurrentSave.saveInfo.globalSwitches.SetSwitch("thanksForPlaying", false);
            Save.SaveGame();
        }

        [Fact]
        public void PrincessVideoBetweenWorldsPlaysThenWorldMap()
        {
            var video = new PrincesaEntreFases();
            video.SetAutomatic(3);
            SceneManager.SetScene(video, false, true, 35);
            Assert.True(game.RunUntil(() => SceneManager.current is Map, 900));
        }

        [Fact]
        public void DecompileTexturesWritesEachListedTextureAsPng()
        {
            string folder = Path.Combine(Path.GetTempPath(), "melnetia-decompile-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            string first = Path.Combine(folder, "pixel.png"), last = Path.Combine(folder, "thanks.png");

            Process p = RunGame(AppContext.BaseDirectory, "dotnet", GameDll + " DECOMPILE_TEXTURES pixel " + first + " missing " + folder + "/missing.png Objects/thanks " + last);

            Assert.Equal(0, p.ExitCode);
            Assert.False(File.Exists(Path.Combine(folder, "missing.png")));
            Texture2D expected = Loader.LoadTexture("Objects/thanks", Loader.ContentGroup.PERSISTENT);
            using (Texture2D written = Texture2D.FromFile(game.Game.GraphicsDevice, last))
                Assert.Equal(expected.Bounds, written.Bounds);
            Assert.True(new FileInfo(first).Length > 0);
            Directory.Delete(folder, true);
        }

        // Without its Content folder the game fails at start; no network is reachable from this run, so the
        // crash report mail fails without leaving the machine.
        [Fact]
        public void UnhandledExceptionIsWrittenToLogsAndKept()
        {
            string folder = Path.Combine(Path.GetTempPath(), "melnetia-crash-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);

            Process p = RunGame(folder, "unshare", "-rn dotnet " + GameDll);

            Assert.NotEqual(0, p.ExitCode);
            string[] kept = Directory.GetFiles(Path.Combine(folder, "Logs"), "consoleTrace *.log");
            Assert.Single(kept);
            Assert.Contains("Unhadled domain exception", File.ReadAllText(kept[0]));
            Directory.Delete(folder, true);
        }

        // The level select's entry at this point of its 853x360 screen, chosen as its fake mouse chooses; a number key held picks the checkpoint
        private void ChooseInLevelSelect(int x, int y, Keys held = Keys.None)
        {
            Vector2 at = Vector2.Transform(new Vector2(x, y), IndependentResolutionRendering.Resolution.GetTransformationMatrix());
            Mouse.SetPosition((int)at.X + game.Game.GraphicsDevice.Viewport.X, (int)at.Y + game.Game.GraphicsDevice.Viewport.Y);
            game.Frames(2);
            game.Hold(held, Keys.Enter);
            game.Frames(2);
            game.Hold();
            game.Frames(2);
        }

        [Fact]
        public void LevelSelectEntersAnActOfTheLastWorld()
        {
            SceneManager.SetScene(new LameLevelSelect());
            game.Frames(2);
            ChooseInLevelSelect(80, 306, Keys.D1);
            Assert.True(game.RunUntil(() => SceneManager.current is Sandbox && !Sandbox.Self.transitioningIn, 900));
            Assert.Equal((10, 2, 1), (Sandbox.Self.currentWorld, Sandbox.Self.currentStage, Sandbox.Self.checkPoint));
            Assert.Single(Sandbox.Self.GetObjects<GorillaBoss>());
            SceneManager.SetScene(new Menu());
        }

        [Fact]
        public void DebugModeKeysOpenLevelSelectAndItsEndingEntry()
        {
            HeroGame.DebugMode = true;
            try
            {
                game.Press(Keys.F2);
                Assert.IsType<LameLevelSelect>(SceneManager.current);
                game.Press(Keys.F3);
                Assert.True(HeroGame.DrawDebug);

                ChooseInLevelSelect(320, 260);
                Assert.IsType<EndGame>(SceneManager.current);

                game.Press(Keys.F7);
                Assert.IsType<Creditos>(SceneManager.current);
            }
            finally
            {
                HeroGame.DebugMode = false;
                HeroGame.DrawDebug = false;
            }
        }
    }
}
