using System.IO;
using System.Linq;
using MelneTia.Core.SceneManagement;
using MelneTia.Objects;
using MelneTia.Objects.Bosses;
using MelneTia.Objects.Consumables;
using MelneTia.Objects.Consumables.Buffs;
using MelneTia.Objects.Enemies;
using MelneTia.Objects.GameObjects;
using MelneTia.Scenes;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace MelneTia.Tests
{
    [Collection("Game")]
    public class ObjectTests
    {
        private readonly GameFixture game;

        public ObjectTests(GameFixture game)
        {
            this.game = game;
            game.FinishLoading();
        }

        private void LeaveStage()
        {
            game.Hold();
            SceneManager.SetScene(new Menu());
        }

        // Levels/99/map1, the tests' own map, holds one object of each kind
        [Fact]
        public void MapObjectsOfEachKindAreCreatedAndRun()
        {
            Sandbox stage = game.EnterAct(99, 1);
            string[] kinds = stage.objList.Select(o => o.GetType().Name).ToArray();
            Assert.Subset(kinds.ToHashSet(), new[] { "Slime", "GunDroneBoss", "FallingPlatform", "Lever", "CustomDoor", "TreasureChest",
                "Spring", "DashScroll", "ConsumableItem", "RubbleMaker", "MinecartFireball", "PointLight", "Villager", "Checkpoint",
                "TriggerMelodyEvent" }.ToHashSet());
            Assert.NotNull(stage.lighting);
            game.Frames(300);

            Save.StageSave.saveInfo.itemSlot1 = new ArmorPot();
            game.Press(Keys.D);
            Assert.IsType<ArmorBuff>(stage.hero.buffList.Single());
            game.Frames(60);
            Assert.Same(stage, SceneManager.current);
            LeaveStage();
        }

        [Fact]
        public void SlimeHurtsTheHeroAndDiesToTheSword()
        {
            Sandbox stage = game.EnterAct(99, 1);
            Hero hero = stage.hero;
            Slime slime = stage.GetObjects<Slime>().Single();

            game.Hold(Keys.Right);
            Assert.True(game.RunUntil(() => hero.currentHP < hero.maxHP, 400));

            for (int i = 0; i < 40 && !slime.kill; i++)
            {
                game.Hold(Keys.Right);
                game.RunUntil(() => slime.collisionBounds.Left - hero.collisionBounds.Right < 12, 60);
                game.Press(Keys.Z);
                game.Frames(10);
            }
            Assert.True(slime.kill);
            Assert.True(Save.StageSave.saveInfo.enemiesKilled > 0);
            LeaveStage();
        }

        // The sword reaches as low as the hero's feet, and an enemy that reacts to the sword is struck by it too
        [Fact]
        public void TheSwordHitsALowEnemyAndChargesASwordableOne()
        {
            Sandbox stage = game.EnterAct(99, 1);
            Hero hero = stage.hero;
            game.Frames(30);
            Snaky snaky = new Snaky(false) { Position = hero.Position + new Vector2(36, 0) };
            stage.AddObject(snaky);
            stage.AddObject(new CrystalPedestal(hero.Position + new Vector2(13, -1), ""));
            PedestalCrystal crystal = stage.GetObjects<PedestalCrystal>().Single();

            game.Hold(Keys.Right);
            game.Frames(1);
            game.Press(Keys.Z);
            Assert.True(game.RunUntil(() => crystal.animation.Is("brilha"), 30));
            Assert.True(snaky.HP <= 0);
            LeaveStage();
        }
    }
}
