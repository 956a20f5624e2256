using System;
using System.Linq;
using System.Reflection;
using MelneTia.Core.SceneManagement;
using MelneTia.Engine.Core;
using MelneTia.Engine.Tilemap;
using MelneTia.HUD;
using MelneTia.Objects;
using MelneTia.Objects.Bosses;
using MelneTia.Objects.Enemies;
using MelneTia.Objects.Events;
using MelneTia.Objects.GameObjects;
using MelneTia.Objects.Projectiles;
using MelneTia.Scenes;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace MelneTia.Tests
{
    // The placeholder stage 1-1: floor top at y 400, checkpoint 0 (x 432) with the check of its opening cutscene and the wall it opens (x 560),
    // a ladder at x 880-896, a water pit at x 1360-1520, checkpoint 1 (x 1800), the checks of CutScene11Arrows (x 2700) and CutScene11CidBarbudo (x 3000),
    // the act's end at x 4160
    [Collection("Game")]
    public class StageTests
    {
        private readonly GameFixture game;

        public StageTests(GameFixture game)
        {
            this.game = game;
            game.FinishLoading();
        }

        // A new save; on the world map the first world's summary, its first act, whose opening cutscene walks the hero in
        private Sandbox EnterFirstStage()
        {
            Save.CreateEmptySave(2);
            SceneManager.SetScene(new Map());
            game.Frames(30);
            game.Press(Keys.Enter);
            game.Press(Keys.Enter);
            Assert.True(game.RunUntil(() => SceneManager.current is Sandbox, 900));
            Assert.True(game.RunUntil(() => SwitchManager.local.GetSwitchValue("CutScene11BegginingHappened") && !CutSceneManager.onCutScene, 900));
            return Sandbox.Self;
        }

        [Fact]
        public void MapEntersStageWithHeroAndObjectsOnTheFloor()
        {
            Sandbox s = EnterFirstStage();
            game.Frames(150);
            Tilemap map = s.tilemap;
            Assert.Equal(new[] { 1, 1, 0 }, new[] { s.currentWorld, s.currentStage, s.checkPoint });
            Assert.Single(map.layerList);
            Assert.Single(map.backgrounds);
            Assert.Equal(5, s.GetObjects<Coin>().Count);
            Assert.Single(s.GetObjects<ChangeStageTrigger>());
            Assert.True(map.collisionMatrix[35, 25].solid);
            Assert.False(map.collisionMatrix[35, 24].solid);
            Assert.True(map.collisionMatrix[53, 18].semiSolid);

            Coin falling = s.GetObjects<Coin>().Single(c => c.ApplyGravity);
            Assert.Equal(400, falling.collisionBounds.Bottom);
            Assert.Equal(400, s.hero.collisionBounds.Bottom);
            Assert.True(s.hero.OnGround);
            game.Frames(30);
            Assert.Equal(400, falling.collisionBounds.Bottom);
            Assert.Equal("idle", s.hero.currentState.name);
        }

        [Fact]
        public void HeroWalksCollectsCoinsJumpsAttacksClimbsAndSwims()
        {
            Sandbox s = EnterFirstStage();
            Hero hero = s.hero;

            game.Hold(Keys.Right);
            Assert.True(game.RunUntil(() => hero.Position.X > 700, 200));
            Assert.Equal("walk", hero.currentState.name);
            Assert.Equal(3, Save.StageSave.saveInfo.gold);

            game.Hold(Keys.Up);
            Assert.True(game.RunUntil(() => hero.collisionBounds.Bottom < 390, 10));
            Assert.Equal("jump", hero.currentState.name);
            game.Hold();
            Assert.True(game.RunUntil(() => hero.currentState.name == "idle", 120));

            game.Press(Keys.Z);
            Assert.Equal("attack", hero.currentState.name);

            game.Hold(Keys.Right, Keys.Up);
            Assert.True(game.RunUntil(() => hero.currentState.name == "stairs_move", 200));
            Assert.Equal(888, hero.Position.X);
            game.Hold(Keys.Up);
            Assert.True(game.RunUntil(() => hero.collisionBounds.Bottom < 360, 60));
            game.Hold(Keys.Down);
            Assert.True(game.RunUntil(() => hero.currentState.name == "idle", 120));

            game.Hold(Keys.Right);
            Assert.True(game.RunUntil(() => hero.currentState.name == "swimming", 400));
            Assert.True(hero.OnWater);
            game.Hold();
        }

        [Fact]
        public void HurtThenDeathRestartsAtCheckpointThenGameOver()
        {
            Sandbox s = EnterFirstStage();
            Hero hero = s.hero;
            int hp = hero.currentHP;
            Assert.True(hero.Hurt(2, Rectangle.Empty));
            Assert.False(hero.Hurt(2, Rectangle.Empty));
            game.Frames(1);
            Assert.Equal(hp - 2, hero.currentHP);
            Assert.Equal("hurt", hero.currentState.name);

            hero.Position = new Vector2(1770, 380);
            game.Hold(Keys.Right);
            Assert.True(game.RunUntil(() => s.checkPoint == 1, 60));
            game.Hold();

            Save.StageSave.saveInfo.lives = 1;
            hero.Hurt(100, Rectangle.Empty, ignoreInvul: true);
            Assert.True(game.RunUntil(() => Sandbox.Self != null && Sandbox.Self != s && SceneManager.current is Sandbox, 900));
            s = Sandbox.Self;
            Assert.Equal(1, s.checkPoint);
            Assert.Equal(0, Save.StageSave.saveInfo.lives);
            game.Frames(10);
            Assert.InRange(s.hero.Position.X, 1800, 1832);

            s.hero.Hurt(100, Rectangle.Empty, ignoreInvul: true);
            Assert.True(game.RunUntil(() => SceneManager.current is GameOver, 600));
            Assert.True(game.RunUntil(() => SceneManager.current is Map, 600));
            Assert.Equal(3, Save.CurrentSave.saveInfo.lives);
        }

        // The world's summary on the map: an act is chosen after the one before it is beaten, the boss act after the three acts
        private Sandbox ChooseInSummary(int rights)
        {
            Assert.True(game.RunUntil(() => SceneManager.current is Map && !((Map)SceneManager.current).transitioningIn, 900));
            game.Frames(30);
            game.Press(Keys.Enter);
            for (int i = 0; i < rights; i++)
                game.Press(Keys.Right);
            game.Press(Keys.Enter);
            Assert.True(game.RunUntil(() => SceneManager.current is Sandbox, 900));
            return Sandbox.Self;
        }

        [Fact]
        public void ReachingTheActsEndOpensTheNextActThenTheBossAct()
        {
            // the act walked from its start with the keys: a jump out of the water pit, then through its cutscenes
            Sandbox s = EnterFirstStage();
            Hero hero = s.hero;
            for (int i = 0; i < 6000 && !Save.CurrentSave.saveInfo.globalSwitches.GetSwitchValue("act11Beaten"); i++)
            {
                game.Hold(hero.OnWater && i % 20 < 10 ? new[] { Keys.Right, Keys.Up } : new[] { Keys.Right });
                game.Frames(1);
            }
            game.Hold();
            Assert.True(Save.CurrentSave.saveInfo.globalSwitches.GetSwitchValue("act11Beaten"));
            Assert.True(Save.CurrentSave.saveInfo.globalSwitches.GetSwitchValue("11_Cid"));
            Assert.NotNull(s.musicManager.currentEvent); // CutScene11CidBarbudo restarts the current melody at a bar's end
            game.Frames(70);
            game.Press(Keys.Enter);

            Assert.Equal(2, ChooseInSummary(3).currentStage);
            Save.CurrentSave.saveInfo.globalSwitches.SetSwitch("act12Beaten", true);
            Save.CurrentSave.saveInfo.globalSwitches.SetSwitch("act13Beaten", true);
            SceneManager.SetScene(new Map());
            s = ChooseInSummary(3);
            Assert.Equal((1, 4), (s.currentWorld, s.currentStage));
            Assert.Single(s.GetObjects<SnakeBoss>());
        }

        // The boss act 1-4; the serpent, shortened to one hit, swallows a charged fireball while her mouth is open
        // and is struck with the sword while weak; her death's cutscene walks the hero to the act's end
        [Fact]
        public void SnakeBossBeatenInItsActEndsTheWorld()
        {
            Sandbox s = game.EnterAct(1, 4, hasFireball: true);
            Hero hero = s.hero;
            SnakeBoss boss = s.GetObjects<SnakeBoss>().Single();
            FieldInfo state = typeof(Enemy).GetField("currentState", BindingFlags.NonPublic | BindingFlags.Instance);
            Func<string> bossState = () => (string)state.FieldType.GetField("name").GetValue(state.GetValue(boss));
            boss.SetHP(40);
            game.Hold(Keys.Right);
            Assert.True(game.RunUntil(() => hero.Position.X > 1100, 600));

            for (int i = 0; i < 3000 && !boss.IsDead(); i++)
            {
                hero.currentHP = hero.maxHP;
                hero.energy = hero.maxEnergy;
                bool left = boss.Position.X < 1000;
                if (bossState() == "boca aberta")
                {
                    hero.Position.X = boss.Position.X + (left ? 200 : -200);
                    game.Hold(hero.currentState.name == "fire_charge" ? new Keys[0] : new[] { left ? Keys.Left : Keys.Right, Keys.Z });
                }
                else if (bossState() == "fraqueza")
                {
                    hero.Position.X = left ? boss.collisionBounds.Right + 14 : boss.collisionBounds.Left - 14;
                    game.Hold(left ? Keys.Left : Keys.Right);
                    game.Frames(1);
                    game.Press(Keys.Z);
                }
                else
                    game.Hold();
                game.Frames(1);
            }
            game.Hold();
            Assert.True(boss.IsDead());
            Assert.True(game.RunUntil(() => SceneManager.current is PrincesaEntreFases, 3000));
            Assert.True(Save.CurrentSave.saveInfo.globalSwitches.GetSwitchValue("world1Beaten"));
        }

        // The mecha gorilla of act 10-2 from its arena's checkpoint, shortened and beaten at the arena's left wall: it hops to the right,
        // where its death's cutscene starts, and the cutscenes after it take the hero through the act's door into 10-3
        [Fact]
        public void MechaGorillaBeatenAtTheLeftWallHopsRightAndItsActEndsThroughTheDoor()
        {
            Sandbox s = game.EnterAct(10, 2, checkPoint: 2);
            Hero hero = s.hero;
            GorillaBoss boss = s.GetObjects<GorillaBoss>().Single();
            game.Hold(Keys.Right);
            Assert.True(game.RunUntil(() => SwitchManager.local.GetSwitchValue("10e2gorila"), 900));
            boss.Position.X = 3700;
            boss.HP = 20;

            for (int i = 0; i < 1500 && !(CutSceneManager.CurrentCutScene is CutScene102GorilaDeath); i++)
            {
                hero.currentHP = hero.maxHP;
                float dx = boss.Position.X - hero.Position.X;
                game.Hold(Math.Abs(dx) > 40 ? new[] { dx < 0 ? Keys.Left : Keys.Right } : i % 16 < 8 ? new[] { Keys.Z } : new Keys[0]);
                game.Frames(1);
            }
            game.Hold();
            Assert.True(CutSceneManager.CurrentCutScene is CutScene102GorilaDeath);
            Assert.True(boss.Position.X > 3900);
            Assert.True(game.RunUntil(() => s.hud.hudParts.Any(x => x is Scoreboard) && !CutSceneManager.onCutScene, 9000));
            game.Press(Keys.Enter);
            Assert.True(game.RunUntil(() => Sandbox.Self != s && SceneManager.current is Sandbox, 900));
            Assert.Equal((10, 3), (Sandbox.Self.currentWorld, Sandbox.Self.currentStage));
        }

        // Act 10-2 walked from its start: the rock that CutScene102BolaGigante releases from under the platform rolls right, turns at the pillar
        // over the hero's hiding place and rolls back left, short of the arena, so the mecha gorilla is met with its HP whole
        [Fact]
        public void RollingRockTurnsAtThePillarAndLeavesTheMechaGorillaWhole()
        {
            Sandbox s = game.EnterAct(10, 2);
            AztecRollingRock rock = s.GetObjectByName<AztecRollingRock>("ROCK");
            GorillaBoss boss = s.GetObjects<GorillaBoss>().Single();
            game.Hold(Keys.Right);
            Assert.True(game.RunUntil(() => CutSceneManager.CurrentCutScene is Cutscene102AvoidingStone, 6000));
            Assert.True(game.RunUntil(() => !CutSceneManager.onCutScene, 600));
            Assert.True(rock.FramesAfterTurn > 0);
            Assert.True(game.RunUntil(() => SwitchManager.local.GetSwitchValue("heroOnBossStage"), 6000));
            game.Hold();
            Assert.True(rock.collisionBounds.Right < s.GetObjectByName<CustomMarker>("Arena").area.Left);
            Assert.Equal(1150, boss.HP);
        }

        // Act 10-4 from its start: WiFurious dashes from the right end of its range to the left end, and back
        [Fact]
        public void WiFuriousDashesToBothEndsOfItsRange()
        {
            Sandbox s = game.EnterAct(10, 4);
            Hero hero = s.hero;
            WiFuriousBoss boss = s.GetObjects<WiFuriousBoss>().Single();
            FieldInfo state = typeof(Enemy).GetField("currentState", BindingFlags.NonPublic | BindingFlags.Instance);
            Func<Enemy, string> stateOf = e => (string)state.FieldType.GetField("name").GetValue(state.GetValue(e));
            Assert.True(game.RunUntil(() => CutSceneManager.CurrentCutScene is CutScene104Beggining, 60));
            Assert.True(game.RunUntil(() => !CutSceneManager.onCutScene, 3000));
            foreach (int end in new[] { 320, 1180 })
            {
                boss.SetupAction(WiFuriousBoss.WifiActions.Dash);
                Assert.True(game.RunUntil(() => { hero.currentHP = hero.maxHP; return stateOf(boss) == "DashEnd"; }, 600));
                Assert.Equal(end, boss.Position.X);
            }
        }

        // The miniboss act 1-6 as its portal enters it; the fight shortened to its last hit point
        [Fact]
        public void MinibossBeatenSendsTheHeroBackOutOfItsPortal()
        {
            Sandbox s = game.EnterAct(1, 6);
            Hero hero = s.hero;
            ReiCobraBoss boss = s.GetObjects<ReiCobraBoss>().Single();
            boss.SetHP(2);

            for (int i = 0; i < 200 && boss.HP > 0; i++)
            {
                hero.currentHP = hero.maxHP;
                hero.Position.X = boss.Position.X + (hero.Position.X < boss.Position.X ? -28 : 28);
                game.Hold(hero.Position.X < boss.Position.X ? Keys.Right : Keys.Left);
                game.Frames(1);
                game.Press(Keys.Z);
                game.Frames(8);
            }
            game.Hold();
            Assert.True(boss.HP <= 0);
            Assert.True(game.RunUntil(() => Sandbox.Self != s && SceneManager.current is Sandbox, 1500));
            Assert.Equal((1, 3, 2), (Sandbox.Self.currentWorld, Sandbox.Self.currentStage, Sandbox.Self.checkPoint));
            Assert.True(Save.CurrentSave.saveInfo.globalSwitches.GetSwitchValue("Miniboss1Beaten"));
        }

        // The puffer fish of act 3-6, inflated on the dry floor while the water is down: held where the rising water covers it, it stays dry
        // for its whole time in the water, counted again after it was knocked out of the water and fell back in, before it is IdleBig
        [Fact]
        public void DryPufferFishKnockedOutOfTheWaterCountsItsTimeInTheWaterAgain()
        {
            Sandbox s = game.EnterAct(3, 6);
            BaiacuBoss fish = s.GetObjects<BaiacuBoss>().Single();
            MovableWaterArea water = s.GetObjects<MovableWaterArea>().Single();
            FieldInfo area = typeof(WaterArea).GetField("Area", BindingFlags.NonPublic | BindingFlags.Instance);
            FieldInfo state = typeof(Enemy).GetField("currentState", BindingFlags.NonPublic | BindingFlags.Instance);
            Func<bool> dry = () => (string)state.FieldType.GetField("name").GetValue(state.GetValue(fish)) == "IdleBigDry";
            Func<float, Func<bool>, int, int> holdAt = (y, until, max) =>
            {
                int frames = 0;
                for (; frames < max && !until(); frames++)
                {
                    fish.Position = new Vector2(480, y);
                    fish.Velocity = Vector2.Zero;
                    game.Frames(1);
                }
                return frames;
            };
            Assert.True(game.RunUntil(() => ((Rectangle)area.GetValue(water)).Y == 400, 600));
            fish.ChangeState("IdleBigDry");
            holdAt(350, () => ((Rectangle)area.GetValue(water)).Y < 330, 900);
            Assert.Equal(20, holdAt(350, () => !dry(), 20));
            holdAt(200, () => false, 5);
            Assert.InRange(holdAt(350, () => !dry(), 100), 40, 99);
        }

        // The trap room miniboss (act 4-6) as the portal of 4-3 enters it, fought from x 300: the boomerang thrown up at the mask until it breaks,
        // then the crystal that comes out hooked down and struck; its fight shortened to two hit points, one a round
        [Fact]
        public void TrapRoomCrystalIsGoneAfterTheBossRecoversAndItsFightEndsBackInAct43()
        {
            Sandbox s = game.EnterAct(4, 6);
            Hero hero = s.hero;
            hero.isBoomerangAvaible = hero.isHookshotAvaible = true;
            SalaArmadilhaBoss boss = s.GetObjects<SalaArmadilhaBoss>().Single();
            SalaArmadilhaHead head = s.GetObjects<SalaArmadilhaHead>().Single();
            FieldInfo hp = typeof(SalaArmadilhaBoss).GetField("_HP", BindingFlags.NonPublic | BindingFlags.Instance);
            hp.SetValue(boss, 2);

            void Round()
            {
                int before = (int)hp.GetValue(boss);
                for (int i = 0; i < 400 && (int)hp.GetValue(boss) == before; i++)
                {
                    hero.currentHP = hero.maxHP;
                    hero.Position.X = 300;
                    game.Hold(Keys.Right);
                    game.Frames(1);
                    bool crystalOut = s.GetObjects<SalaArmadilhaHeadCrystal>().Any();
                    game.Hold(Keys.Up, crystalOut ? Keys.A : Keys.S);
                    game.Frames(2);
                    game.Hold();
                    game.RunUntil(() => hero.HookshotInstance == null, 30);
                    game.Press(Keys.Z);
                    game.Frames(6);
                }
                Assert.Equal(before - 1, (int)hp.GetValue(boss));
            }

            // boomerangs thrown at the head while its mask is off pass it: the head's Recover still ends the boss's, which goes back to TwoHandsIdle
            FieldInfo machine = typeof(SalaArmadilhaBoss).GetField("_stateMachine", BindingFlags.NonPublic | BindingFlags.Instance);
            FieldInfo current = machine.FieldType.GetField("CurrentState");
            Func<string> bossState = () => current.FieldType.GetField("ID").GetValue(current.GetValue(machine.GetValue(boss))).ToString();
            Round();
            bool recovered = false;
            for (int i = 0; i < 1800 && !(recovered && bossState() == "TwoHandsIdle"); i++)
            {
                hero.currentHP = hero.maxHP;
                hero.Position.X = 300;
                recovered |= head.animation.Name == "Recover";
                game.Hold(i % 8 < 2 ? new[] { Keys.Up, Keys.S } : new Keys[0]);
                game.Frames(1);
            }
            game.Hold();
            Assert.True(recovered);
            Assert.Equal("TwoHandsIdle", bossState());
            Assert.DoesNotContain(s.GetObjects<SalaArmadilhaHeadCrystal>(), c => !c.kill);

            Round();
            Assert.True(game.RunUntil(() => Sandbox.Self != s && SceneManager.current is Sandbox, 1500));
            Assert.Equal((4, 3, 2), (Sandbox.Self.currentWorld, Sandbox.Self.currentStage, Sandbox.Self.checkPoint));
            Assert.True(Save.CurrentSave.saveInfo.globalSwitches.GetSwitchValue("Miniboss4Beaten"));
        }

        // Act 7-3 from its start with the keys (the double jump of the level select's Buff): the opening cutscene, the sorcerer, shortened
        // to one hit, struck in a double jump; CutScene73TheFurfag and the music event that turns CanMorph on, his transformation and the fall
        // to the dragon's floor; the dragon, its crystals shortened to one fireball each (it breaks one a round), fought from its floor, where
        // the hero stays, until its morte brings back the dying sorcerer, whose music event starts Cutscene73SwordAndSorcery; that ends the
        // world and the act on the world map
        [Fact]
        public void DragonBeatenFromTheActsStartEndsTheWorldOnTheMap()
        {
            Sandbox s = game.EnterAct(7, 3, hasFireball: true);
            Hero hero = s.hero;
            hero.isDoubleJumpAvaible = true;
            SorcererBoss sorcerer = s.GetObjects<SorcererBoss>().Single();
            FieldInfo state = typeof(Enemy).GetField("currentState", BindingFlags.NonPublic | BindingFlags.Instance);
            Func<Enemy, string> stateOf = e => (string)state.FieldType.GetField("name").GetValue(state.GetValue(e));
            Assert.True(game.RunUntil(() => CutSceneManager.CurrentCutScene is CutScene73Beggining, 60));
            Assert.True(game.RunUntil(() => !CutSceneManager.onCutScene && stateOf(sorcerer) == "idle", 2400));
            sorcerer.HP = 2;

            for (int i = 0, phase = 0; i < 9000 && sorcerer.HP > 0; i++)
            {
                hero.currentHP = hero.maxHP;
                float dx = Math.Clamp(sorcerer.Position.X - 40, 215, 800) - hero.Position.X;
                string attack = stateOf(sorcerer);
                Keys[] keys = new Keys[0];
                if (phase == 0 && Math.Abs(dx) > 3)
                    keys = new[] { dx < 0 ? Keys.Left : Keys.Right };
                else if (phase == 0 && hero.OnGround && sorcerer.collisionBounds.Bottom > 526 && (attack == "idle" || attack == "missel_magico" || attack == "summon" || attack == "raios"))
                {
                    keys = new[] { Keys.Right, Keys.Up };
                    phase = 1;
                }
                else if (phase == 1 || phase == 3) // up to the top of a jump, then the double jump; the sword at the top of the second
                {
                    keys = new[] { Keys.Up };
                    if (hero.Velocity.Y > -0.5f)
                    {
                        keys = phase == 1 ? new Keys[0] : new[] { Keys.Up, Keys.Z };
                        phase++;
                    }
                }
                else if (phase == 2)
                {
                    keys = new[] { Keys.Up };
                    phase = 3;
                }
                else if (phase == 4 && hero.OnGround)
                    phase = 0;
                game.Hold(keys);
                game.Frames(1);
            }
            game.Hold();
            Assert.True(sorcerer.HP <= 0);
            Assert.True(game.RunUntil(() => CutSceneManager.CurrentCutScene is CutScene73TheFurfag, 60));
            Assert.True(game.RunUntil(() => SwitchManager.local.GetSwitchValue("CanMorph"), 600));
            Assert.True(game.RunUntil(() => s.GetObjects<DragonBoss>().Count == 1, 900));
            DragonBoss dragon = s.GetObjects<DragonBoss>().Single();
            Assert.True(game.RunUntil(() => hero.OnGround && hero.collisionBounds.Bottom == 1536, 60));

            // while the dragon rises for its first bolts, an ice block as its winter orbs drop (they drop one at x 472) falls on the hero:
            // it pushes him into the floor, out of which he comes by the floor's top, squeezed out of the block, not through the floor
            game.Hold(Keys.Right);
            Assert.True(game.RunUntil(() => hero.Position.X > 472, 300));
            game.Hold();
            PushableIceBox block = new PushableIceBox(true, new Vector2(hero.Position.X, 1256)) { noRespawn = true, isHookable = false };
            block.texture = Loader.LoadTexture("Enemies/bossDragon/icebox", Loader.ContentGroup.LEVEL);
            block.CalculateSource();
            block.setOrigin(0.5f, 0.5f);
            s.AddObject(block);
            int lowest = 0;
            for (int i = 0; i < 90; i++)
            {
                hero.currentHP = hero.maxHP;
                game.Frames(1);
                lowest = Math.Max(lowest, hero.collisionBounds.Bottom);
            }
            Assert.Equal(1536, block.collisionBounds.Bottom);
            Assert.False(block.collisionBounds.Intersects(hero.collisionBounds));
            Assert.True(hero.OnGround);
            Assert.InRange(lowest, 1536, 1536 + 38); // pushed into the floor at most until his top meets the floor's top, where the block rests
            Assert.Equal(1536, hero.collisionBounds.Bottom);
            block.kill = true;
            foreach (string crystal in new[] { "redDamaged", "greenDamaged", "blueDamaged" })
                typeof(DragonBoss).GetField(crystal, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(dragon, true);

            // 70 px from the crystal, on the side away from the wall; a fireball charged and shot while the dragon is down on its floor
            lowest = 0;
            for (int i = 0, charge = 0; i < 6000 && !dragon.IsDead(); i++)
            {
                hero.currentHP = hero.maxHP;
                hero.energy = hero.maxEnergy;
                lowest = Math.Max(lowest, hero.collisionBounds.Bottom);
                int side = hero.Position.X < dragon.Position.X ? -1 : 1;
                if (dragon.Position.X + side * 70 < 215)
                    side = 1;
                float dx = dragon.Position.X + side * 70 - hero.Position.X;
                bool down = dragon.Position.Y > 1300;
                Keys[] keys = new Keys[0];
                if (charge > 0)
                {
                    keys = charge < 50 ? new[] { Keys.Z } : new Keys[0];
                    charge = charge > 56 ? 0 : charge + 1;
                }
                else if (down && Math.Abs(dx) > 6)
                    keys = new[] { dx < 0 ? Keys.Left : Keys.Right };
                else if (down && hero.OnGround)
                {
                    keys = new[] { side < 0 ? Keys.Right : Keys.Left };
                    charge = 1;
                }
                game.Hold(keys);
                game.Frames(1);
            }
            game.Hold();
            Assert.True(dragon.IsDead());
            Assert.Equal(0, s.checkPoint); // no checkpoint on the dragon's floor: a death in its fight restarts the act where the sorcerer and his dragon start
            Assert.True(game.RunUntil(() => stateOf(dragon) == "morte", 300));
            Assert.InRange(lowest, 1536, 1536 + 38);

            Assert.True(game.RunUntil(() => dragon.kill && stateOf(sorcerer) == "morte" && !sorcerer.kill, 600));
            Assert.True(game.RunUntil(() => CutSceneManager.CurrentCutScene is Cutscene73SwordAndSorcery, 600));
            Assert.True(SwitchManager.local.GetSwitchValue("BruxoIsDead"));
            Assert.True(game.RunUntil(() => SceneManager.current is Map, 6000));
            Assert.True(Save.CurrentSave.saveInfo.globalSwitches.GetSwitchValue("world7Beaten"));
            Assert.Equal(8, Save.CurrentSave.saveInfo.worldsUnlocked);
        }

        // Act 8-3 from its start with the keys (the boomerang of the level select's Buff): CutScene83ThatThing, the alien's waves of drones,
        // its first form struck with the sword until its first death, CutScene83Mid, then its third form: the shooting drone, which flies
        // above the sword's reach, and the alien itself brought down by the boomerang, the hammer drone by the sword when it lands. Their HP
        // are lowered. The alien's morte_inicio, CutScene83DiEnd and the end of the game follow
        [Fact]
        public void AlienBeatenFromTheActsStartEndsTheGame()
        {
            Sandbox s = game.EnterAct(8, 3);
            Hero hero = s.hero;
            hero.isBoomerangAvaible = true;
            AlienBoss alien = s.GetObjects<AlienBoss>().Single();
            FieldInfo hp = typeof(AlienBoss).GetField("HP", BindingFlags.NonPublic | BindingFlags.Instance);
            FieldInfo state = typeof(Enemy).GetField("currentState", BindingFlags.NonPublic | BindingFlags.Instance);
            Func<Enemy, string> stateOf = e => (string)state.FieldType.GetField("name").GetValue(state.GetValue(e));
            game.Hold(Keys.Right);
            Assert.True(game.RunUntil(() => CutSceneManager.CurrentCutScene is CutScene83ThatThing, 300));
            game.Hold();
            Assert.True(game.RunUntil(() => !CutSceneManager.onCutScene, 3000));

            GunDroneBoss gunDrone = null;
            for (int i = 0; i < 20000 && !alien.IsDead(); i++)
            {
                hero.currentHP = hero.maxHP;
                string form = stateOf(alien);
                bool third = form == "idle_2" || form == "laser_do_olho";
                if (form.StartsWith("idle_1") && (float)hp.GetValue(alien) > 330)
                    hp.SetValue(alien, 330f);
                if (third && gunDrone == null)
                {
                    gunDrone = s.GetObjects<GunDroneBoss>().Single();
                    gunDrone.HP = 24;
                    s.GetObjects<HammerDroneBoss>().Single().HP = 10;
                    hp.SetValue(alien, 12f);
                }
                Enemy target = s.GetObjects<Enemy>().Where(e => !e.kill && e.HP > 0 && e.Position.X > 16 && e.Position.X < 944
                    && (third ? e is GunDroneBoss || e is HammerDroneBoss : e is GroundDrone || e is FlyingDrone) && !form.StartsWith("idle_1") && !form.StartsWith("apanhando"))
                    .OrderBy(e => Math.Abs(e.Position.X - hero.Position.X)).FirstOrDefault();
                bool high = target != null && target.collisionBounds.Bottom < hero.collisionBounds.Top;
                float dx = target != null ? target.Position.X - hero.Position.X : (third ? 380 : 440) - hero.Position.X;
                Keys[] keys = new Keys[0];
                if (Math.Abs(dx) > (target == null ? 4 : high ? 60 : 30))
                    keys = new[] { dx < 0 ? Keys.Left : Keys.Right };
                else if (high || (target == null && third))
                    keys = s.GetObjects<BoomerangProjectile>().Count == 0 && i % 4 == 0 ? new[] { high ? Keys.Up : Keys.Right, Keys.S } : new Keys[0];
                else if (i % 8 < 2)
                    keys = new[] { dx < 0 ? Keys.Left : Keys.Right, Keys.Z };
                game.Hold(keys);
                game.Frames(1);
            }
            game.Hold();
            Assert.True(alien.IsDead());
            Assert.True(gunDrone.HP <= 0);
            Assert.True(game.RunUntil(() => stateOf(alien) == "morte_inicio", 600));
            Assert.True(game.RunUntil(() => CutSceneManager.CurrentCutScene is CutScene83DiEnd, 1200));
            Assert.True(game.RunUntil(() => SceneManager.current is EndGame, 3000));
            Assert.True(Save.CurrentSave.saveInfo.globalSwitches.GetSwitchValue("world8Beaten"));
        }
    }
}
