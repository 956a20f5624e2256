/*
 * Runs a three-wave enemy arena inside a trigger rectangle. When the hero's bounds first intersect
 * the area, it sets the target switch and starts. Each wave's enemies are built in advance at
 * named spawn markers, then added to the scene one after another, each preceded by a spawn glitch
 * effect. When every enemy of the current wave reports kill, the arena advances. After the third
 * wave it sets the arenaDoor switch, clears the target switch and stops. Per-wave switches, plus
 * one for both gorillas dying, record progress.
 */
using MelneTia.Engine;
using MelneTia.Objects.Enemies;
using MelneTia.Scenes;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.Collections.Generic;

namespace MelneTia.Objects.GameObjects
{
    class WaveArena : Object2D
    {
		Hero _hero;
		private bool killedAllEnemies;
		private bool spawnedAllEnemies;

		Vector2 spawnPoint1;
		Vector2 spawnPoint2;
		Vector2 spawnPoint3;
		Vector2 spawnPoint4;
		Vector2 spawnPoint5;
		Vector2 spawnPoint6;
		Vector2 spawnPoint7;
		Vector2 spawnPoint8;
		Vector2 spawnPoint9;

		private bool started = false;
		/// <summary>
		/// 0 means no wave has started yet; waves run from 1 to maxWave.
		/// </summary>
		int currentWave = 0;
		int maxWave = 3;
		int spawnCounter = 0;
		/// <summary>
		/// Updates between the spawn schedules of consecutive enemies in a wave.
		/// </summary>
		int counterBetweenSpawns = 25;
		//wave1
		Snake armoredSnake1;
		BarrelSnake snakeBarrel1;
		BarrelSnake snakeBarrel2;
		//wave2
		Orc orc1;
		Orc orc2;
		Wizard wizard1;
		Wizard wizard2;
		//wave3
		Yeti yeti1;
		Yeti yeti2;
		Gorilla gorilla1;
		Gorilla gorilla2;
		Eagle eagle1;
		Eagle eagle2;

		Switch _targetSwitch;
		Switch wave1Switch;
		Switch wave2Switch;
		Switch wave3Switch;
		Switch killedGorillas;

		bool ended = false;

		List<Enemy> wave1Enemies = new List<Enemy>();
		List<Enemy> wave2Enemies = new List<Enemy>();
		List<Enemy> wave3Enemies = new List<Enemy>();

		public WaveArena(Rectangle area, string targetSwitch) : base(null)
		{
			collisionBounds = area;
			collidesWithSolid = false;
			// Starting true makes the first started update take the advance branch and move from
			// wave 0 to wave 1.
			killedAllEnemies = true;
			started = false;
			currentWave = 0;
			ignoresCollision = true;
			_targetSwitch = SwitchManager.local.GetSwitch(targetSwitch);
		}

		public override void Initialize()
		{
			_hero = Sandbox.Self.hero;
			// The scene must contain markers EnemySpawn1 to EnemySpawn9 by the time Initialize
			// runs.
			spawnPoint1 = Sandbox.Self.GetObjectByName<CustomMarker>("EnemySpawn1").Position;
			spawnPoint2 = Sandbox.Self.GetObjectByName<CustomMarker>("EnemySpawn2").Position;
			spawnPoint3 = Sandbox.Self.GetObjectByName<CustomMarker>("EnemySpawn3").Position;
			spawnPoint4 = Sandbox.Self.GetObjectByName<CustomMarker>("EnemySpawn4").Position;
			spawnPoint5 = Sandbox.Self.GetObjectByName<CustomMarker>("EnemySpawn5").Position;
			spawnPoint6 = Sandbox.Self.GetObjectByName<CustomMarker>("EnemySpawn6").Position;
			spawnPoint7 = Sandbox.Self.GetObjectByName<CustomMarker>("EnemySpawn7").Position;
			spawnPoint8 = Sandbox.Self.GetObjectByName<CustomMarker>("EnemySpawn8").Position;
			spawnPoint9 = Sandbox.Self.GetObjectByName<CustomMarker>("EnemySpawn9").Position;
			// This must follow the marker lookups, because the enemies are placed at those
			// positions.
			InitializeWaveEnemies();
			InitializeSwitches();
			base.Initialize();
		}

		private void InitializeSwitches()
		{
			wave1Switch = SwitchManager.local.GetSwitch("Wave1");
			wave2Switch = SwitchManager.local.GetSwitch("Wave2");
			wave3Switch = SwitchManager.local.GetSwitch("Wave3");
			killedGorillas = SwitchManager.local.GetSwitch("KongKiller");
		}

		private void InitializeWaveEnemies()
		{
			//wave1
			armoredSnake1 = new Snake((int)spawnPoint3.X-30,(int)spawnPoint3.X+30,"","",true);
			armoredSnake1.Position = spawnPoint3;
			wave1Enemies.Add(armoredSnake1);

			snakeBarrel1 = new BarrelSnake(spawnPoint4, false, 90, "", "", false);
			wave1Enemies.Add(snakeBarrel1);

			snakeBarrel2 = new BarrelSnake(spawnPoint5, true, 90, "", "", false);
			wave1Enemies.Add(snakeBarrel2);

			//wave2
			orc1 = new Orc();
			orc1.Position = spawnPoint8;
			wave2Enemies.Add(orc1);

			orc2 = new Orc();
			orc2.Position = spawnPoint9;
			wave2Enemies.Add(orc2);

			wizard1 = new Wizard(spawnPoint1, false);
			wizard1.GetTeleportArea();
			wave2Enemies.Add(wizard1);

			wizard2 = new Wizard(spawnPoint2, false);
			wizard2.GetTeleportArea();
			wave2Enemies.Add(wizard2);

			//wave3
			yeti1 = new Yeti(false);
			yeti1.animation.flip = SpriteEffects.FlipHorizontally;
			yeti1.Position = spawnPoint6;
			wave3Enemies.Add(yeti1);

			yeti2 = new Yeti(false);
			yeti2.Position = spawnPoint7;
			wave3Enemies.Add(yeti2);

			gorilla1 = new Gorilla("");
			gorilla1.Position = spawnPoint5;
			wave3Enemies.Add(gorilla1);

			gorilla2 = new Gorilla("");
			gorilla2.Position = spawnPoint4;
			wave3Enemies.Add(gorilla2);

			eagle1 = new Eagle(false);
			eagle1.Position = spawnPoint1;
			wave3Enemies.Add(eagle1);

			eagle2 = new Eagle(false);
			eagle2.Position = spawnPoint2;
			wave3Enemies.Add(eagle2);
		}

		public override void CalculateCollisionBounds()
		{
		}

		public override void Update(GameTime gameTime)
		{
			if (!ended)
			{
				if (started)
				{
					if(killedAllEnemies == true)
					{
						//go to next wave or finish the arena
						if(currentWave == maxWave) //got to wave 3
						{
							// Reached only after the wave-3 kill check passes. Setting ended stops
							// all further arena logic.
							SwitchManager.local.SetSwitch("arenaDoor", true);
							_targetSwitch.value = false;
							ended = true;
						}
						else
						{
							// Resetting the counter starts the new wave's spawn schedule from
							// zero.
							currentWave++;
							spawnCounter = 0;
							killedAllEnemies = false;
							spawnedAllEnemies = false;
						}
					}
					else
					{
						if(spawnedAllEnemies == false)
						{
							// Runs on every update of the wave and advances spawnCounter each
							// time.
							SpawnEnewmies(currentWave);
						}

						// Recomputed from scratch each update; a single enemy without kill set
						// keeps the wave running.
						bool killedAllEnemiesCheck = true;
						switch (currentWave)
						{
							case 1:
								for (int i = 0; i < wave1Enemies.Count; i++)
								{
									if (wave1Enemies[i].kill == false)
									{
										killedAllEnemiesCheck = false;
									}
								}
								// Wave switches are set on every update of a wave, and each later
								// wave clears the previous wave's switch.
								wave1Switch._value = true;
								break;
							case 2:
								for (int i = 0; i < wave2Enemies.Count; i++)
								{
									if (wave2Enemies[i].kill == false)
									{
										killedAllEnemiesCheck = false;
									}
								}
								wave1Switch._value = false;
								wave2Switch._value = true;
								break;
							case 3:
								for (int i = 0; i < wave3Enemies.Count; i++)
								{
									if (wave3Enemies[i].kill == false)
									{
										killedAllEnemiesCheck = false;
									}
								}
								// killedGorillas is set as soon as both gorillas are killed, even
								// while other wave-3 enemies remain.
								if(gorilla1.kill && gorilla2.kill)
								{
									killedGorillas._value = true;
								}
								wave2Switch._value = false;
								wave3Switch._value = true;
								break;
						}
						killedAllEnemies = killedAllEnemiesCheck;
					}
				}
				else
				{
					// Before starting, the arena only watches for the hero entering its bounds.
					if (collisionBounds.Intersects(_hero.collisionBounds))
					{
						started = true;
						_targetSwitch.value = true;
					}
				}
			}
			base.Update(gameTime);
		}
		/// <summary>
		/// Enemy i gets a glitch effect at spawnCounter i*25 and is added to the scene at i*25+20.
		/// For example, wave 2 has four enemies, with glitches at 0, 25, 50 and 75 and enemies
		/// added at 20, 45, 70 and 95.
		/// </summary>
		private void SpawnEnewmies(int currentWave)
		{
			switch (currentWave)
			{
				case 1:
					for (int i = 0; i < wave1Enemies.Count; i++)
					{
						if (spawnCounter == i* counterBetweenSpawns)
						{
							SpawnGlitch glitch = new SpawnGlitch(wave1Enemies[i].Position);
							Sandbox.Self.AddObject(glitch);
						}

						if (spawnCounter == i * counterBetweenSpawns + 20)
						{
							Sandbox.Self.AddObject(wave1Enemies[i]);
						}
					}
					if (spawnCounter == (wave1Enemies.Count-1) * counterBetweenSpawns)
					{
						spawnedAllEnemies = false;
					}
					break;
				case 2:
					for (int i = 0; i < wave2Enemies.Count; i++)
					{
						if (spawnCounter == i * counterBetweenSpawns)
						{
							SpawnGlitch glitch = new SpawnGlitch(wave2Enemies[i].Position);
							Sandbox.Self.AddObject(glitch);
						}

						if (spawnCounter == i * counterBetweenSpawns + 20)
						{
							Sandbox.Self.AddObject(wave2Enemies[i]);
						}
					}
					if (spawnCounter == (wave2Enemies.Count - 1) * counterBetweenSpawns)
					{
						spawnedAllEnemies = false;
					}
					break;
				case 3:
					for (int i = 0; i < wave3Enemies.Count; i++)
					{
						if (spawnCounter == i * counterBetweenSpawns)
						{
							SpawnGlitch glitch = new SpawnGlitch(wave3Enemies[i].Position);
							Sandbox.Self.AddObject(glitch);
						}

						if (spawnCounter == i * counterBetweenSpawns + 20)
						{
							Sandbox.Self.AddObject(wave3Enemies[i]);
							// Only wave-3 enemies have Initialize called right after being added.
							wave3Enemies[i].Initialize();
						}
					}
					if (spawnCounter == (wave3Enemies.Count - 1) * counterBetweenSpawns)
					{
						spawnedAllEnemies = false;
					}
					break;
			}
		
			// The counter increases on every call, so each exact-match test above fires at most
			// once per wave.
			spawnCounter++;
		}
	}
}
