using System.IO;
using MelneTia.Core.SceneManagement;
using MelneTia.Scenes;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace MelneTia.Tests
{
    [Collection("Game")]
    public class StartTests
    {
        private readonly GameFixture game;

        public StartTests(GameFixture game)
        {
            this.game = game;
            game.FinishLoading();
        }

        [Fact]
        public void LogosThenLanguageThenIntroThenMenu()
        {
            SceneManager.SetScene(new Logos());
            Assert.True(game.RunUntil(() => SceneManager.current is LanguageSelection, 1200));

            game.Press(Keys.Enter);
            Assert.True(Save.CurrentOptions.languageSet);
            Assert.True(File.Exists(Path.Combine(game.ConfigHome, "SongsForAHero", "noptions.cfg")));
            Assert.True(game.RunUntil(() => SceneManager.current is Intro, 200));

            game.Frames(200);
            game.Press(Keys.Enter);
            Assert.IsType<Menu>(SceneManager.current);
        }
    }
}
