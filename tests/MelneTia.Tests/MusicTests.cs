using FMOD;
using MelneTia.Core.SceneManagement;
using MelneTia.Engine.Core;
using MelneTia.Engine.Music;
using MelneTia.Objects.GameObjects;
using MelneTia.Scenes;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Steamworks;
using Xunit;

namespace MelneTia.Tests
{
    [Collection("Game")]
    public class MusicTests
    {
        private readonly GameFixture game;

        public MusicTests(GameFixture game)
        {
            this.game = game;
            game.FinishLoading();
        }

        private Sandbox StartStage(int world, int stage, int checkPoint = 0)
        {
            Save.StageSave = new Save(0);
            Save.StageSave.saveInfo = Save.CurrentSave.saveInfo.Clone();
            SceneManager.SetScene(new StageLoading(), true, true, world, stage, checkPoint);
            Assert.True(game.RunUntil(() => SceneManager.current is Sandbox && Sandbox.Self.FinishedLoading, 600));
            game.Frames(30);
            return Sandbox.Self;
        }

        private static bool Achieved(int id)
        {
            SteamUserStats.GetAchievement("NEW_ACHIEVEMENT_" + id, out bool achieved);
            return achieved;
        }

        [Fact]
        public void StageMusicStartsAndTheJumpMelodyPlaysOnItWhenTheHeroKeepsJumping()
        {
            MusicManager music = StartStage(2, 1, 1).musicManager;
            uint time = music.GetCurrentTime();
            game.Frames(5);
            Assert.NotEqual(time, music.GetCurrentTime());
            Assert.False(music.eventIsPlaying);

            for (int i = 0; i < 40 && !music.eventIsPlaying; i++)
            {
                game.Press(Keys.Up);
                game.RunUntil(() => music.eventIsPlaying, 16);
            }
            Assert.True(music.eventIsPlaying);
            Assert.Equal("GM Pulo", music.currentEvent.name);
            Assert.Equal("M5", music.nextHarmonyID);
            Assert.True(game.RunUntil(() => music.nextHarmonyID == "", 300));
            Assert.Equal("M5", music.currentHarmony.ID);
        }

        [Fact]
        public void EffectsPlayToTheirEndAndStopWhenTheSceneChanges()
        {
            SoundManager.CreateSceneFX("Ambiencia 32 dd");
            Channel once = SoundManager.PlaySceneSoundFX("Ambiencia 32 dd");
            Assert.False(once.ChannellStopped());
            Assert.True(game.RunUntil(() => once.ChannellStopped(), 120));

            Channel cut = SoundManager.PlaySceneSoundFX("Ambiencia 32 dd");
            SceneManager.SetScene(new Menu());
            Assert.True(cut.ChannellStopped());
            Assert.False(SoundManager.PlaySceneSoundFX("Ambiencia 32 dd").hasHandle());
        }

        [Fact]
        public void ContinuingASaveRecordsTheAchievementsItHasEarned()
        {
            SteamManager.ResetAchievements();
            Save.LoadGame(2);
            Save.CurrentSave.saveInfo.worldsUnlocked = 3;
            Save.CurrentSave.saveInfo.hasFireball = true;
            Save.CurrentSave.saveInfo.globalSwitches.SetSwitch("playedPrincesaNewGame", true);
            Save.SaveGame();

            SceneManager.SetScene(new Menu());
            game.Frames(60);
            game.Press(Keys.Enter);
            game.Frames(60);
            game.Press(Keys.Down);
            game.Press(Keys.Down);
            game.Press(Keys.Enter);

            Assert.True(Achieved(1) && Achieved(2) && Achieved(18));
            Assert.False(Achieved(3) || Achieved(19));
        }

        // Act 10-1 from checkpoint 1: the hero walks right to the check of CutScene101Mid (x 1280) and meets it as the music reaches the last 50 ms
        // of a bar, where the cutscene stops the act's current melody and plays the next; past checkpoint 0 the act's EventBlock plays the first one
        [Fact]
        public void CutsceneMetAtABarsEndFindsTheActsMelody()
        {
            Sandbox s = game.EnterAct(10, 1, checkPoint: 1);
            MusicManager music = s.musicManager;
            game.Hold(Keys.Right);
            Assert.True(game.RunUntil(() => s.hero.collisionBounds.Right > 1276, 600));
            game.Hold();
            uint barEnd = music.currentHarmony.entry_time + music.currentHarmony.duration;
            Assert.True(game.RunUntil(() => music.GetCurrentTime() >= barEnd - 50, 20000));
            Assert.False(CutSceneManager.onCutScene);
            uint met = 0;
            game.Hold(Keys.Right);
            for (int i = 0; i < 60 && !CutSceneManager.onCutScene; i++)
            {
                met = music.GetCurrentTime();
                game.Frames(1);
            }
            game.Hold();
            Assert.True(CutSceneManager.CurrentCutScene is CutScene101Mid);
            Assert.InRange(met, barEnd - 50, barEnd + 99);
            Assert.True(game.RunUntil(() => !CutSceneManager.onCutScene, 4000));
        }

        [Fact]
        public void DlcEndVideoPlaysThenTheVillageOpensAtItsCheckpoint()
        {
            Save.StageSave = new Save(0);
            Save.StageSave.saveInfo = Save.CurrentSave.saveInfo.Clone();
            VideoEndDLCMortos.staticVideo = MelneTia.Engine.Video.Create("Content/Levels/9/", "lightvilla");
            VideoEndDLCMortos.staticVideo.Play();
            VideoEndDLCMortos.staticVideo.Pause();
            SceneManager.SetScene(new VideoEndDLCMortos(), false, true);
            game.Frames(30);
            Assert.IsType<VideoEndDLCMortos>(SceneManager.current);
            Assert.True(game.RunUntil(() => SceneManager.current is StageLoading, 2000));
            Assert.True(game.RunUntil(() => SceneManager.current is Sandbox && Sandbox.Self.FinishedLoading, 600));
            Assert.Equal(0, Sandbox.Self.currentWorld);
            Assert.Equal(1, Sandbox.Self.checkPoint);
        }
        [Fact]
        public void VillageDoorLeadsIntoTheDlcOnlyWhileItIsAvailable()
        {
            Sandbox village = StartStage(0, 1);
            // no key yet, but act 9-1 beaten: the door hands the key over
            Save.CurrentSave.saveInfo.globalSwitches.SetSwitch("HeroiTemChaveDLCMortos", false);
            Save.CurrentSave.saveInfo.globalSwitches.SetSwitch("act91Beaten", true);
            Rectangle area = village.hero.collisionBounds;
            area.Inflate(32, 32);
            area.Y -= 32;
            village.AddObject(new CutsceneVillageDoor(area));

            SteamManager.ALendaDosMortosAvaiable = false;
            game.Press(Keys.Up);
            game.Frames(30);
            Assert.Empty(village.GetObjects<CustomFaseSumario>());

            SteamManager.ALendaDosMortosAvaiable = true;
            game.Press(Keys.Up);
            Assert.Single(village.GetObjects<CustomFaseSumario>());

            game.Frames(30);
            game.Press(Keys.Enter);
            Assert.True(game.RunUntil(() => SceneManager.current is Sandbox && Sandbox.Self.currentWorld == 9, 1500));
            Assert.Equal(1, Sandbox.Self.currentStage);
        }
    }
}
