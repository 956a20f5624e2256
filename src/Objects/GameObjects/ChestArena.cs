/*
 * An arena that starts when the hero's bounds touch its rectangle and then runs three waves in
 * order. Initialize places four spawn points around the arena centre and builds every wave's
 * objects up front. Arena index 0 uses mushrooms, bees and monkeys, followed by two gold chests
 * and a heart piece chest; any other index uses scorpions, snakes and mimics, followed by an
 * energy piece chest. Within a wave, each object appears 20 updates after its spawn glitch, 25
 * updates after the previous one. A wave ends when every object in it has its kill flag set, and
 * the next wave begins on the following update.
 */
using System.Collections.Generic;
using MelneTia.Objects.Enemies;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace MelneTia.Objects.GameObjects
{
	class ChestArena : Object2D
	{
		private Vector2 spawnPoint1;
		private Vector2 spawnPoint2;
		private Vector2 spawnPoint3;
		private Vector2 spawnPoint4;
        private bool started;
        private bool killedAllEnemies;
        /// <summary>
        /// Each list holds one wave's objects. Wave 3 holds the chests and mimics, and they count
        /// toward finishing the wave like enemies.
        /// </summary>
        private List<Object2D> wave1Enemies = new List<Object2D>() ;
        private List<Object2D> wave2Enemies = new List<Object2D>();
        private List<Object2D> wave3Enemies = new List<Object2D>();

        /// <summary>
        /// This stays 0 until the arena starts, then goes from 1 to maxWave.
        /// </summary>
        private int currentWave;

        private bool spawnedAllEnemies;

        private Hero _hero;

        private int _arenaIndex;

        private bool ended;

        private int spawnCounter;
        private int maxWave = 3 ;
        /// <summary>
        /// This is the number of updates between the spawn glitches of consecutive objects in a
        /// wave.
        /// </summary>
        private int counterBetweenSpawns = 25;

        //world 8 enemies
        private MelneTia.Objects.Enemies.Monkey monkey1;
        private MelneTia.Objects.Enemies.Monkey monkey2;
        private MelneTia.Objects.Enemies.Shroom shroom1;
        private MelneTia.Objects.Enemies.Shroom shroom2;
        private MelneTia.Objects.Enemies.Bee bee1;
        private MelneTia.Objects.Enemies.Bee bee2;

        //world 9 enemies
        private MelneTia.Objects.Enemies.Scorpion scorpion1;
        private MelneTia.Objects.Enemies.Scorpion scorpion2;
        private MelneTia.Objects.Enemies.ZombieSnake aztecSnake1;
        private MelneTia.Objects.Enemies.ZombieSnake aztecSnake2;
        private MelneTia.Objects.Enemies.Mimic mimic1;
        private MelneTia.Objects.Enemies.Mimic mimic2;
        private MelneTia.Objects.Enemies.Snaky snaky1;
        private MelneTia.Objects.Enemies.Snaky snaky2;

        private SpecialChest specialChest;
        private TreasureChest treasureChest1;
        private TreasureChest treasureChest2;
		/// <summary>
		/// There is no texture. The given area becomes the arena's bounds and trigger rectangle.
		/// </summary>
		public ChestArena(Rectangle area, int arenaIndex) : base(null)
		{
            collisionBounds = area;
			collidesWithSolid = false;
            _arenaIndex = arenaIndex;
            // Starting as true makes the first update after the start move straight to wave 1.
            killedAllEnemies = true;
            started = false;
            currentWave = 0;
			ignoresCollision = true;
		}

		public override void Initialize()
		{
            _hero = Scenes.Sandbox.Self.hero;
			// The spawn points sit 100 and 150 pixels to either side of the arena centre, at the
			// arena's Y. They must be set before InitializeWaveEnemies, which copies them into the
			// enemies.
			spawnPoint1 = new Vector2(collisionBounds.Center.X - 100, Position.Y);
			spawnPoint2 = new Vector2(collisionBounds.Center.X + 100, Position.Y);
			spawnPoint3 = new Vector2(collisionBounds.Center.X - 150, Position.Y);
			spawnPoint4 = new Vector2(collisionBounds.Center.X + 150, Position.Y);
            InitializeWaveEnemies();

			base.Initialize();
		}

        void InitializeWaveEnemies() 
        {
            // The main chest sits 60 pixels left of and 95 pixels above the arena centre. The
            // other chests are placed relative to it.
            Vector2 mainChestPosition = new Vector2(collisionBounds.Center.X - 60, collisionBounds.Center.Y - 95);
            
            if (_arenaIndex == 0)
            {
                shroom1 = new MelneTia.Objects.Enemies.Shroom(0);
                shroom1.Position = spawnPoint1;
                wave1Enemies.Add(shroom1);
                shroom2 = new MelneTia.Objects.Enemies.Shroom(0);
                shroom2.Position = spawnPoint2;
                wave1Enemies.Add(shroom2);
                bee1 = new MelneTia.Objects.Enemies.Bee("", spawnPoint1,0);
                bee1.Position = spawnPoint1;
                wave2Enemies.Add(bee1);
                bee2 = new MelneTia.Objects.Enemies.Bee("", spawnPoint2,0);
                bee2.Position = spawnPoint2;
                wave2Enemies.Add(bee2);
                monkey1 = new MelneTia.Objects.Enemies.Monkey(-3, -3, spawnPoint3,0);
                monkey1.Position = spawnPoint3;
                wave2Enemies.Add(monkey1);
                monkey2 = new MelneTia.Objects.Enemies.Monkey(-3, -3, spawnPoint4,0);
                monkey2.Position = spawnPoint4;
                wave2Enemies.Add(monkey2);

                treasureChest1 = new TreasureChest(true, "gold", 20, mainChestPosition, "F10A3_CHEST_01");
                // The two side chests sit 72 pixels below the main chest, 60 to its left and 120
                // to its right.
                treasureChest1.Position.Y = mainChestPosition.Y + 72;
                treasureChest1.Position.X = mainChestPosition.X - 60;
                wave3Enemies.Add(treasureChest1);
                treasureChest2 = new TreasureChest(false, "gold", 20, mainChestPosition, "F10A3_CHEST_02");
                treasureChest2.Position.Y = mainChestPosition.Y + 72;
                treasureChest2.Position.X = mainChestPosition.X + 120;
                wave3Enemies.Add(treasureChest2);

                specialChest = new SpecialChest(false, "heartPiece", mainChestPosition, "F10A3_HeartPiece", 0, false);
                specialChest.Position = mainChestPosition;
                wave3Enemies.Add(specialChest);
            }
            else 
            {
                scorpion1 = new MelneTia.Objects.Enemies.Scorpion(false, false, false);
                scorpion1.Position = spawnPoint1;
                wave1Enemies.Add(scorpion1);
                scorpion2 = new MelneTia.Objects.Enemies.Scorpion(false, false, false);
                scorpion2.Position = spawnPoint2;
                wave1Enemies.Add(scorpion2);
                aztecSnake1 = new MelneTia.Objects.Enemies.ZombieSnake("", true);
                aztecSnake1.Position = spawnPoint1;
                wave2Enemies.Add(aztecSnake1);
                aztecSnake2 = new MelneTia.Objects.Enemies.ZombieSnake("", true);
                aztecSnake2.Position = spawnPoint2;
                wave2Enemies.Add(aztecSnake2);
                snaky1 = new MelneTia.Objects.Enemies.Snaky(false);
                snaky1.Position = spawnPoint3;
                wave2Enemies.Add(snaky1);
                snaky2 = new MelneTia.Objects.Enemies.Snaky(false);
                snaky2.Position = spawnPoint4;
                wave2Enemies.Add(snaky2);

                // The mimics use the same side slots as the gold chests, but 70 pixels below the
                // main chest.
                Vector2 pos1 = new Vector2(mainChestPosition.X - 60, mainChestPosition.Y + 70);
                Vector2 pos2 = new Vector2(mainChestPosition.X + 120, mainChestPosition.Y + 70);
                mimic1 = new MelneTia.Objects.Enemies.Mimic(pos1, true);
                wave3Enemies.Add(mimic1);
                mimic2 = new MelneTia.Objects.Enemies.Mimic(pos2, false);
                wave3Enemies.Add(mimic2);

                specialChest = new SpecialChest(false, "energyPiece", mainChestPosition, "F10A3_EnergyPiece", 0, false);
                specialChest.Position = mainChestPosition;
                wave3Enemies.Add(specialChest);
            }
            


        }

		/// <summary>
		/// The empty override leaves collisionBounds as the area set in the constructor.
		/// </summary>
		public override void CalculateCollisionBounds()
		{
		}

        /// <summary>
        /// Before the start, each update only tests the hero against the arena. After it, each
        /// update either advances the wave or spawns and checks the current one. Once ended,
        /// nothing more happens.
        /// </summary>
        public override void Update(GameTime gameTime)
        {
            if (ended == false)
            {
                if (started == true)
                {
                    //Checks if all enemies have been killed of current wave
                    if (killedAllEnemies)
                    {
                        //checks if it is the final wave, if not then go to next wave
                        if (currentWave == maxWave)
                        {
                            ended = true;
                        }
                        else
                        {
                            // Moving to a new wave restarts the spawn timing from zero.
                            currentWave += 1;
                            spawnCounter = 0;
                            killedAllEnemies = false;
                            spawnedAllEnemies = false;
                        }
                    }
                    else
                    {
                        //Initialization of enemies into the game world
                        if (!spawnedAllEnemies)
                        {
                            // This runs on every update of a live wave. spawnCounter only grows,
                            // so each timing check inside matches exactly once.
                            SpawnEnewmies(currentWave);
                        }
                        // Objects not yet added keep kill false, so a wave cannot end before all
                        // of its objects have appeared and been killed.
                        bool killedAll = true;
                        //Checks if every enemy of the current wave is dead
                        switch (currentWave)
                        {
                            case 1:
                                for (int i = 0; i < wave1Enemies.Count; i++)
                                {
                                    if (wave1Enemies[i].kill == false)
                                    {
                                        killedAll = false;
                                    }
                                }
                                break;
                            case 2:
                                for (int i = 0; i < wave2Enemies.Count; i++)
                                {
                                    if (wave2Enemies[i].kill == false)
                                    {
                                        killedAll = false;
                                    }
                                }
                                break;
                            case 3:
                                for (int i = 0; i < wave3Enemies.Count; i++)
                                {
                                    if (wave3Enemies[i].kill == false)
                                    {
                                        killedAll = false;
                                    }
                                }
                                break;
                        }
                        killedAllEnemies = killedAll;


                    }


                }
                else
                {
                    // _hero is set in Initialize, so Initialize must run before the first Update.
                    if (this.collisionBounds.Intersects(_hero.collisionBounds))
                    {
                        started = true;
                    }
                }
            }

			base.Update(gameTime);
        }

        /// <summary>
        /// Object i gets its glitch when spawnCounter equals 25·i and is added at 25·i + 20. For
        /// the four objects of wave 2, the glitches come at 0, 25, 50 and 75 and the objects at 20,
        /// 45, 70 and 95.
        /// </summary>
        private void SpawnEnewmies(int currentWave)
        {
                switch (currentWave)
                {
                    case 1:
                        for (int i = 0; i < wave1Enemies.Count; i++)
                        {
                            if (spawnCounter == i * counterBetweenSpawns)
                            {
                                Objects.Enemies.SpawnGlitch glitch = new Objects.Enemies.SpawnGlitch(wave1Enemies[i].Position, 1, false);
                                Scenes.Sandbox.Self.AddObject(glitch);
                            }
                            if (spawnCounter == i * counterBetweenSpawns + 20)
                            {
                                Scenes.Sandbox.Self.AddObject(wave1Enemies[i]);
                            }
                        }
                        if (spawnCounter == (wave1Enemies.Count - 1) * counterBetweenSpawns)
                        {
                            this.spawnedAllEnemies = false;
                        }
                        break;
                    case 2:
                        for (int i = 0; i < wave2Enemies.Count; i++)
                        {
                            if (spawnCounter == i * counterBetweenSpawns)
                            {
                                Objects.Enemies.SpawnGlitch glitch = new Objects.Enemies.SpawnGlitch(wave2Enemies[i].Position, 1, false);
                                Scenes.Sandbox.Self.AddObject(glitch);
                            }
                            if (spawnCounter == i * counterBetweenSpawns + 20)
                            {
                                Scenes.Sandbox.Self.AddObject(wave2Enemies[i]);
                            }
                        }
                        if (spawnCounter == (wave2Enemies.Count - 1) * counterBetweenSpawns)
                        {
                            this.spawnedAllEnemies = false;
                        }
                        break;
                    case 3:
                        for (int i = 0; i < wave3Enemies.Count; i++)
                        {
                            if (spawnCounter == i * counterBetweenSpawns)
                            {
                                Objects.Enemies.SpawnGlitch glitch;
                                if (wave3Enemies[i] is SpecialChest)
                                {
                                    // The special chest's glitch is shifted 65 pixels right and
                                    // down from its position.
                                    glitch = new Objects.Enemies.SpawnGlitch(new Vector2(wave3Enemies[i].Position.X + 65, wave3Enemies[i].Position.Y + 65), 1, false);
                                }
                                else
                                {
                                    glitch = new Objects.Enemies.SpawnGlitch(wave3Enemies[i].Position, 1, false);
                                }
                                Scenes.Sandbox.Self.AddObject(glitch);
                            }
                            if (spawnCounter == i * counterBetweenSpawns + 20)
                            {
                                Scenes.Sandbox.Self.AddObject(wave3Enemies[i]);
                                // Only wave 3 objects are initialized right after being added.
                                wave3Enemies[i].Initialize();
                            }
                        }
                    if (spawnCounter == (wave3Enemies.Count - 1) * counterBetweenSpawns)
                        {
                            this.spawnedAllEnemies = false;
                        }
                        break;

                }
                // The counter grows after the checks, so the first call matches the slot for
                // spawnCounter 0.
                spawnCounter += 1;
            
        }
        /// <summary>
        /// Only arena 0 initializes its special chest here.
        /// </summary>
        private void SpawnChest()
        {
            if (_arenaIndex == 0)
            {
                specialChest.Initialize();
            }
        }
	}
}
