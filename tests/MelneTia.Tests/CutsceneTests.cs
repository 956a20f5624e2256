using System;
using System.IO;
using System.Linq;
using System.Text;
using MelneTia.Core;
using MelneTia.Core.SceneManagement;
using MelneTia.Engine.Core;
using MelneTia.Objects;
using MelneTia.Objects.Consumables;
using MelneTia.Objects.NPCs;
using MelneTia.Scenes;
using MelneTia.src.Engine;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace MelneTia.Tests
{
    [Collection("Game")]
    public class CutsceneTests : IDisposable
    {
        private readonly GameFixture game;

        public CutsceneTests(GameFixture game)
        {
            this.game = game;
            game.FinishLoading();
        }

        public void Dispose()
        {
            game.Hold();
            SceneManager.SetScene(new Menu());
        }

        // Act 1-1, once its opening cutscene has walked the hero in
        private Sandbox StartStage()
        {
            Sandbox stage = game.EnterAct(1, 1);
            Assert.True(game.RunUntil(() => SwitchManager.local.GetSwitchValue("CutScene11BegginingHappened") && !CutSceneManager.onCutScene, 900));
            return stage;
        }

        // A map object made as Tilemap.ParseObjects makes it: its type by name, its constructor filled from area and properties; then initialized as the stage's start does
        private static Object2D MapObject(string type, Rectangle area, string name = "", string text = "")
        {
            Type t = TypeCache.Instance.GetType(type);
            var p = TypeCache.Instance.GetParemeterInfo(t);
            object[] args = p.Select(i => i.ParameterType == typeof(Rectangle) ? area : i.ParameterType == typeof(Vector2) ? new Vector2(area.X, area.Y)
                : i.ParameterType == typeof(string) ? text : Activator.CreateInstance(i.ParameterType)).ToArray();
            Object2D obj = (Object2D)Activator.CreateInstance(t, args);
            if (!p.Any(i => i.ParameterType == typeof(Vector2)))
                obj.Position = new Vector2(area.X, area.Y);
            obj.name = name;
            Sandbox.Self.AddObject(obj);
            obj.Initialize();
            return obj;
        }

        // Act 1-1 opens with CutScene11Beggining, whose check stands at checkpoint 0: it walks the hero in and opens "Wall2" (x 560) ahead of him
        [Fact]
        public void AnActsOpeningCutsceneWalksTheHeroInAndOpensItsWall()
        {
            Sandbox stage = game.EnterAct(1, 1);
            Hero hero = stage.hero;
            var wall = stage.GetObjectByName<InvisibleWall>("Wall2");
            Assert.True(game.RunUntil(() => CutSceneManager.onCutScene, 60));
            Assert.IsType<CutScene11Beggining>(CutSceneManager.CurrentCutScene);
            Assert.False(CutSceneManager.TriggerCutscene("Cutscene13End", Rectangle.Empty));
            Assert.True(wall.Active);
            float x = hero.Position.X;

            Assert.True(game.RunUntil(() => !CutSceneManager.onCutScene, 600));
            Assert.True(hero.Position.X > x + 300);
            Assert.False(wall.Active);
            Assert.True(SwitchManager.local.GetSwitchValue("CutScene11BegginingHappened"));
            game.Hold(Keys.Right);
            Assert.True(game.RunUntil(() => hero.Position.X > 600, 300));
        }

        // The village's first cutscene on a new save (its check at x 2200) leaves the hero in a pose; he walks again once it ends
        [Fact]
        public void VillagesFirstCutsceneEndsWithTheHeroWalkingAgain()
        {
            Hero hero = game.EnterAct(0, 1).hero;
            game.Hold(Keys.Right);
            Assert.True(game.RunUntil(() => CutSceneManager.CurrentCutScene is CutSceneVilaNpcs, 1200));
            game.Hold();
            Assert.True(game.RunUntil(() => !CutSceneManager.onCutScene, 9600));
            float x = hero.Position.X;
            game.Hold(Keys.Left);
            Assert.True(game.RunUntil(() => hero.Position.X < x - 100, 200));
        }

        [Fact]
        public void LookupsFindTheGamesClassesByMapName()
        {
            Assert.Equal(typeof(Blacksmith), TypeCache.Instance.GetType("Blacksmith"));
            Assert.Null(TypeCache.Instance.GetType("NoSuchObject"));
            byte[] dll = File.ReadAllBytes(typeof(Sandbox).Assembly.Location);
            foreach (Encoding e in new[] { Encoding.UTF8, Encoding.Unicode })
                Assert.True(dll.AsSpan().IndexOf(e.GetBytes("DumaLegend")) < 0);
        }

        [Fact]
        public void NpcTextboxOpensAndClosesOnSelect()
        {
            Hero hero = StartStage().hero;
            var npc = (Blacksmith)MapObject("Blacksmith", new Rectangle(hero.Position.intX(), hero.Position.intY(), 64, 64));
            game.Frames(5);
            game.Press(Keys.Enter);
            var textbox = npc.t;
            Assert.NotNull(textbox);
            Assert.Contains(textbox, Sandbox.Self.objList);
            Assert.True(game.RunUntil(() => textbox.ScrollEnded, 600));
            Assert.True(Walked(hero) == 0);

            game.Press(Keys.Enter);
            Assert.True(game.RunUntil(() => npc.t == null, 200));
            Assert.DoesNotContain(textbox, Sandbox.Self.objList);
            Assert.True(Walked(hero) > 0);
        }

        private float Walked(Hero hero)
        {
            float x = hero.Position.X;
            game.Hold(Keys.Right);
            game.Frames(10);
            game.Hold();
            return hero.Position.X - x;
        }

        // Shop 0: heart, fireball, energy piece / small potion, energy potion, armour / life, -, exit
        private Shop OpenShop(int gold)
        {
            Hero hero = StartStage().hero;
            MapObject("Shopkeeper", new Rectangle(hero.Position.intX() - 32, hero.Position.intY() - 32, 64, 64));
            Save.StageSave.saveInfo.gold = gold;
            game.Frames(5);
            game.Press(Keys.Enter);
            Shop shop = Sandbox.Self.GetObjects<Shop>().Single();
            Assert.True(game.RunUntil(() => shop.isActive, 120));
            return shop;
        }

        private void Buy()
        {
            game.Press(Keys.Enter);
            game.Frames(8);
            game.Press(Keys.Up);
            game.Press(Keys.Enter);
        }

        [Fact]
        public void ShopBuysAnItemWithCoinsAndCloses()
        {
            Shop shop = OpenShop(100);
            game.Press(Keys.Down);
            Buy();
            Assert.Equal(25, Save.StageSave.saveInfo.gold);
            Assert.IsType<SmallHealthPot>(Save.StageSave.saveInfo.itemSlot1);

            game.Press(Keys.X);
            game.Press(Keys.Enter);
            Assert.False(shop.isActive);
            Assert.Equal("idle", Sandbox.Self.hero.currentState.name);
        }

        [Fact]
        public void ShopKeepsTheCoinsWhenTooFewOrInventoryFull()
        {
            OpenShop(100);
            Buy();
            Assert.Equal(100, Save.StageSave.saveInfo.gold);

            Save.StageSave.saveInfo.itemSlot1 = new EnergyPot();
            Save.StageSave.saveInfo.itemSlot2 = new EnergyPot();
            game.Press(Keys.Down);
            Buy();
            Assert.Equal(100, Save.StageSave.saveInfo.gold);
            Assert.IsType<EnergyPot>(Save.StageSave.saveInfo.itemSlot2);
        }
    }
}
