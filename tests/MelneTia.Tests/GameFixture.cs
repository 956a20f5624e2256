using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Threading;
using MelneTia.Core.SceneManagement;
using MelneTia.HUD;
using MelneTia.Scenes;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace MelneTia.Tests
{
    // One game for all tests, started as Program starts it, with its files in a fresh folder.
    public sealed class GameFixture : IDisposable
    {
        public HeroGame Game { get; }
        public string ConfigHome { get; }

        public GameFixture()
        {
            ConfigHome = Path.Combine(Path.GetTempPath(), "melnetia-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(ConfigHome);
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", ConfigHome);
            Environment.SetEnvironmentVariable("HOME", ConfigHome);
            Game = new HeroGame(new string[0]);
            // one update a frame, however slow the machine, so that tests count updates
            Game.MaxElapsedTime = Game.TargetElapsedTime;
            Game.RunOneFrame();
        }

        public void Frames(int count)
        {
            for (int i = 0; i < count; i++)
                Frame();
        }

        // As the SDL loop does: a frame, then the GL work that other threads (the stage loader) queued
        static readonly MethodInfo runQueued = typeof(Game).Assembly.GetType("Microsoft.Xna.Framework.Threading").GetMethod("Run", BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Static);

        void Frame()
        {
            Game.RunOneFrame();
            runQueued.Invoke(null, null);
        }

        // Frames spent while the stage loader's thread works are not counted: that time is the machine's, up to two minutes
        public bool RunUntil(Func<bool> condition, int maxFrames)
        {
            Stopwatch clock = Stopwatch.StartNew();
            for (int i = 0; i < maxFrames && !condition(); i++)
            {
                Frame();
                if (SceneManager.current is StageLoading loading && loading.loadThread.IsAlive && clock.Elapsed.TotalMinutes < 2)
                {
                    Thread.Sleep(1);
                    i--;
                }
            }
            return condition();
        }

        // An act entered with a new save as the world map enters it (Map.SaveStuff, then StageLoading)
        internal Sandbox EnterAct(int world, int act, bool hasFireball = false, int checkPoint = 0)
        {
            Save.CreateEmptySave(2);
            File.Delete(Path.Combine(ConfigHome, "SongsForAHero", "nsave2.dat"));
            Save.CurrentSave.saveInfo.hasFireball = hasFireball;
            Save.StageSave = new Save(2);
            Save.StageSave.saveInfo = Save.CurrentSave.saveInfo.Clone();
            SceneManager.SetScene(new StageLoading(), true, true, world, act, checkPoint);
            Assert.True(RunUntil(() => SceneManager.current is Sandbox, 900));
            return Sandbox.Self;
        }

        // A stage still loading when a test ended (it failed there) ends its load before the next test: the loader's scene can't be left midway
        public void FinishLoading()
        {
            RunUntil(() => !(SceneManager.current is StageLoading), 600);
            // The menu shows its controls' tooltip, which the stage loader's thread rebuilds (its pause menu) while the main thread draws it: the game has it hidden before a stage
            ControllToolTip.Hide();
            typeof(ControllToolTip).GetField("globalAlpha", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, 0f);
        }

        static readonly MethodInfo setKeys = typeof(Keyboard).GetMethod("SetKeys", BindingFlags.NonPublic | BindingFlags.Static);

        public void Hold(params Keys[] keys)
        {
            setKeys.Invoke(null, new object[] { new List<Keys>(keys) });
        }

        public void Press(Keys key)
        {
            Hold(key);
            Frames(2);
            Hold();
            Frames(2);
        }

        public void Dispose()
        {
            Game.Dispose();
        }
    }

    [CollectionDefinition("Game")]
    public class GameCollection : ICollectionFixture<GameFixture>
    {
    }
}
