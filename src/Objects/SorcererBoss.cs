/*
 * Runs a boss as a state machine keyed by animation names. ChangeState swaps the per-update
 * delegate and plays the animation of the same name, and finish callbacks on those animations
 * choose the next state. After an intro chain the boss loops through idle, where OnFinishIdle
 * draws a random attack different from the last one, and each attack's update spawns missiles,
 * minions or lightning at fixed animation times. Hurt counts damage to force teleports, and at
 * zero HP VerifyDeath starts the pre-morte, ofegante and transforming sequence, whose end removes
 * the boss, releases drops and debris and adds the dragon boss.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.Collections.Generic;
using System.Threading;
using MelneTia.Core;
using OldSpriterImplementation.Monogame;
using System.Diagnostics;
using MelneTia.Scenes;
using MelneTia.HUD;
using MelneTia.Engine.Core.Particles;
using MelneTia.Engine.Core.Objects;
using MelneTia.Engine.Tilemap;
using MelneTia.Objects.Enemies;
using MelneTia.Objects.GameObjects;
using MelneTia.Engine.Utils;
using Penumbra;
using MelneTia.Objects.Bosses;
using MelneTia.Engine.Core;
using Microsoft.Xna.Framework.Audio;
using FMOD;

namespace MelneTia.Objects
{
	class SorcererBoss : Enemy, IHealthBar
	{
		#region Attributes
		/// <summary>
		/// OnFinishIdle draws among these four values with RandomFromEnum.
		/// </summary>
		private enum Attack
		{
			MAGIC_MISSILE,
			SUMMON,
			STORM,
			TELEPORT
		}

		public Object2D AttackTarget;

		private ShadedAnimator animation;

		private List<Effect> effectList = new List<Effect>();

		private int maxHP = 100;
		/// <summary>
		/// Damage summed since the last teleport; reaching 15 sets forceTeleport.
		/// </summary>
		private int damageTakenOnSpot = 0;
		private int summonedMinions = 0;
		private int summonedBolts = 0;
		/// <summary>
		/// Starts as TELEPORT, so the first attack after the intro can never be a teleport.
		/// </summary>
		private Attack lastAttack = Attack.TELEPORT;
		/// <summary>
		/// Number of idle finishes to skip before the next attack; each attack's finish sets it.
		/// </summary>
		private int waitCycles = 0;

		/// <summary>
		/// Guards the single goblet spawn during the intro.
		/// </summary>
		private bool whatIsAManSpawned = false;
		/// <summary>
		/// ResetBoltLocations refills this with nine candidate strike points before each storm.
		/// </summary>
		private List<Vector2> boltLocations = new List<Vector2>();
		private bool triggered = false;
		private bool isFlipped = false;
		private bool castMissile = false;
		private bool forceTeleport = false;
		/// <summary>
		/// Hurt and OnCollide do nothing until this is set.
		/// </summary>
		private bool finishedIntro = false;
		private bool hitGround = false;
		private bool cutsceneTriggered;
		private bool cutsceneFurfag;

		/// <summary>
		/// Vertical bob added only when drawing; UpdateIdle drives it and OnFinishIdle zeroes it.
		/// </summary>
		public float offsetY = 0f;
		private float offsetCounter = 0f;
		
		private Switch sorcererDefeated;
		private Switch canMorph;
		private Switch isDeadSwitch;

		private Channel bossMusic;

		/// <summary>
		/// Light-only objects placed on the animation points olhos_1 and olhos_2 in every Update.
		/// </summary>
		private DummyLightObject leftEye;
		private DummyLightObject rightEye;

		private DragonBoss _dragonBoss;
		private Thread _createDragonThread;
		
		/// <summary>
		/// When true, OnFinishIdle and VerifyFacing return at once, and a finished disappear goes
		/// to sumido instead of a random reappearance.
		/// </summary>
		private bool _controlledByCutscene = false;

		/// <summary>
		/// Update and Draw do nothing while this is false, unless Is103 holds.
		/// </summary>
		private Switch _heroOnArenaSwitch;

		public float GetAnimationScaleX
		{
			get { return animation.ScaleX; }
		}		
		
		#endregion

		/// <summary>
		/// All states are registered before the first ChangeState because ChangeState looks them up
		/// by name. Each name is also passed to animation.Play, so it must exist as an animation.
		/// </summary>
		public SorcererBoss(bool controlledByCutscene) : base(null, null)
		{
			animation = new ShadedAnimator("Content/Enemies/bossSorcerer/feiticeiro.scml", "Enemies/bossSorcerer");
			_controlledByCutscene = controlledByCutscene;
			_heroOnArenaSwitch = SwitchManager.local.GetSwitch("heroOnBossStage");
			ApplyGravity = false;
			collidesWithSolid = true;

			// All intro states share UpdateIntro, which branches on animation.Name.
			AddState("introducao_1",				UpdateIntro);
			AddState("introducao_abrindo_olhos",	UpdateIntro);
			AddState("introducao_sentado_idle",		UpdateIntro);
			AddState("introducao_levantando",		UpdateIntro);
			AddState("introducao_2",				UpdateIntro);
			AddState("introducao_3",				UpdateIntro);
			AddState("introducap_4",				UpdateIntro);
			AddState("introducao_5",				UpdateIntro);
			//delay depois da intro
			AddState("idle",				UpdateIdle);
			AddState("idleCut",             UpdateIdle);

			// States with empty updates only wait for their animation's finish callback.
			AddState("teleporte_sumindo",	delegate { });
			AddState("teleporte_aparecendo",delegate { });

			AddState("summon",				UpdateSummon);
			AddState("missel_magico",		UpdateMagicMissiles);
			AddState("raios",				UpdateStorm);
			AddState("pre-morte",			UpdateMorph);
			AddState("ofegante",			UpdateOfegante);
			AddState("transforming",		delegate { });
			AddState("morte",				UpdateDeath);
			
			//cutscene
			AddState("cutsceneOpenSecretPassage", delegate { });
			AddState("sumido",              delegate { });
			AddState("glitch",              delegate { });
			AddState("hurt",                delegate { });
			AddState("cutsceneLevantaPedra", delegate { });
			
			// An empty callback leaves the boss in that state when its animation ends.
			animation.AddFinishCallback("introducao_1", delegate
			{
			});
			animation.AddFinishCallback("introducao_abrindo_olhos", delegate
			{
				ChangeState("introducao_sentado_idle", true);
			});
			animation.AddFinishCallback("introducao_sentado_idle", delegate
			{
			});
			animation.AddFinishCallback("introducao_levantando", delegate
			{
				ChangeState("introducao_2", true);
			});
			animation.AddFinishCallback("introducao_2", delegate
			{
			});
			animation.AddFinishCallback("introducao_3", delegate
			{
				ChangeState("introducap_4", true);
			});
			animation.AddFinishCallback("introducap_4", delegate
			{
			});
			// Switches to idleCut, and then OnFinishIntro changes straight to idle, so idle is the
			// state that remains.
			animation.AddFinishCallback("introducao_5", delegate
			{
				ChangeState("idleCut", true);
				VerifyFacing();
				OnFinishIntro();
			});
			animation.AddFinishCallback("idle", OnFinishIdle);
			animation.AddFinishCallback("teleporte_sumindo", OnFinishDisappear);
			animation.AddFinishCallback("teleporte_aparecendo", OnFinishAppear);
			animation.AddFinishCallback("summon", OnFinishSummon);
			animation.AddFinishCallback("missel_magico", OnFinishMagicMissiles);
			animation.AddFinishCallback("pre-morte", delegate
			{
				ChangeState("ofegante", true);
			});
			animation.AddFinishCallback("raios", OnFinishStorm);
			animation.AddFinishCallback("transforming", OnFinishTransform);
			animation.AddFinishCallback("morte", OnFinishDeath);

			animation.AddFinishCallback("cutsceneOpenSecretPassage", delegate
			{
				ChangeState("idle", true);
			});
			animation.AddFinishCallback("cutsceneLevantaPedra", delegate
			{
				ChangeState("idle", true);
			});
			animation.AddFinishCallback("hurt", delegate
			{
				ChangeState("idle", true);
			});

			// Starts the intro sequence.
			ChangeState("introducao_1", true);

			canMorph = SwitchManager.local.GetSwitch("CanMorph");
			isDeadSwitch = SwitchManager.local.GetSwitch("BruxoIsDead");
			CreateDragonBoss();

			maxHP = 100;
			HP = 100;
			spriteLayer = 2;

			sorcererDefeated = SwitchManager.stage.GetSwitch("sorcerer_defeated");

			//just for lighting
			leftEye = new DummyLightObject();
			rightEye = new DummyLightObject();
			Sandbox.Self.AddObject(leftEye);
			Sandbox.Self.AddObject(rightEye);

			// Marks the hero as on the arena at once when the world is not 10 and the stage is not
			// 3.
			if (Sandbox.Self.currentWorld != 10 && Sandbox.Self.currentStage != 3)
			{
				_heroOnArenaSwitch.value = true;
			}

			NoDrop = true;
		}

		/// <summary>
		/// Puts the boss at a given spot in the morte state with gravity on, and clears kill so it
		/// stays in the scene.
		/// </summary>
		public void DyingBreath(Vector2 position)
		{
			Position = position;
			ChangeState("morte", true);
			kill = false;
			ApplyGravity = true;
			VerifyFacing();
		}

		/// <summary>
		/// Built once here, but added to the scene only at the end of OnFinishTransform.
		/// </summary>
		private void CreateDragonBoss()
		{
			_dragonBoss = new DragonBoss(bossMusic, this)
			{
				Position = new Vector2(488f, 1472f)
			};
		}

		/// <summary>
		/// Starts the boss theme on the first call only; later calls do nothing.
		/// </summary>
		public override void Trigger()
		{
			if (triggered == false)
			{
				bossMusic = SoundManager.PlaySceneSoundFX("bossTheme");
				triggered = true;
			}
		}
		
		private void UpdateIntro()
		{
			// Keeps invulTime positive for the whole intro, so Hurt rejects every hit.
			invulTime = 1;
			animation.Speed = 0.7f;
			// Past 150 ms into introducao_3, one Goblet spawns 8 units up and to the left of the
			// boss.
			if (animation.Time > 150f && !whatIsAManSpawned && animation.Name == "introducao_3")
			{
				whatIsAManSpawned = true;
				var goblet = new Goblet()
				{
					Position = Position + new Vector2(-8, -8)
				};
				Sandbox.Self.AddObject(goblet);
			}
			// Between 1650 and 2050 ms of introducao_5 the boss rises 4 units each update.
			if (animation.Time.Between(1650f, 2050f) && animation.Name == "introducao_5")
			{
				Position.Y -= 4f;
			}
		}
		/// <summary>
		/// Setting finishedIntro enables Hurt and OnCollide, and the health bar receives this boss
		/// as its IHealthBar source.
		/// </summary>
		private void OnFinishIntro()
		{
			finishedIntro = true;
			ChangeState("idle", true);
			VerifyFacing();
			Sandbox.Self.hud.hudParts.Add(new BossHealthBar(this)
			{
				Offset = new Vector2(0f, 2f)
			});
		}

		private void UpdateIdle()
		{
			offsetCounter += 0.1f;
			// Bobs between -4 and 4. With 0.1 added per update, one full cycle takes about 63
			// updates (2π / 0.1).
			offsetY = (float)(Math.Sin(offsetCounter) * 4f);
		}
		
		/// <summary>
		/// Runs at each end of the idle animation and settles the next action in this order:
		/// cutscene control, death, forced teleport, a live missile ring, pending wait cycles, then
		/// a random attack.
		/// </summary>
		private void OnFinishIdle()
		{
			if (_controlledByCutscene)
			{
				return;
			}
			
			offsetY = 0f;
			if (VerifyDeath())
			{
				return;
			}
			if (forceTeleport)
			{
				ChangeState("teleporte_sumindo", true);
				forceTeleport = false;
				damageTakenOnSpot = 0;
				VerifyFacing();
				return;
			}
			// No new attack starts while any MagicMissileRing is still in the scene.
			if (Sandbox.Self.GetObjects<MagicMissileRing>().Count > 0)
				return;
			if (waitCycles > 0)
			{
				waitCycles--;
				return;
			}
			// Draws again until the pick differs from lastAttack, so no attack is chosen twice in
			// a row.
			Attack newAttack;
			do
			{
				newAttack = RNG.RandomFromEnum<Attack>();
			} while (newAttack == lastAttack);
			switch (newAttack)
			{
				case Attack.MAGIC_MISSILE:
					castMissile = false;
					ChangeState("missel_magico", true);
					break;
				case Attack.SUMMON:
					// While wizards are alive the summon returns before lastAttack is updated, so
					// the next idle end draws again.
					if (Sandbox.Self.GetObjects<Wizard>().Count > 0) return;
					ChangeState("summon", true);
					summonedMinions = 0;
					break;
				case Attack.STORM:
					summonedBolts = 0;
					ResetBoltLocations();
					ChangeState("raios", true);

					break;
				case Attack.TELEPORT:
					ChangeState("teleporte_sumindo", true);
					damageTakenOnSpot = 0;
					break;
			}
			lastAttack = newAttack;
			VerifyFacing();
		}

		/// <summary>
		/// Outside cutscenes the boss reappears at a random point with x from 232 to 728 and y from
		/// 432 to 600.
		/// </summary>
		private void OnFinishDisappear()
		{
			if (_controlledByCutscene)
			{
				ChangeState("sumido", true);
				return;
			}
			
			var range = new Rectangle(232, 432, 496, 168);
			Position = RNG.NextVector2(range);
			ChangeState("teleporte_aparecendo", true);
			VerifyFacing();
		}
		private void OnFinishAppear()
		{
			ChangeState("idle", true);
			VerifyFacing();
		}
		private void UpdateSummon()
		{
			// Two minions: one past 600 ms and one past 1200 ms; summonedMinions stops repeats.
			if (animation.Time > 600f && summonedMinions == 0)
			{
				summonedMinions = 1;
				SummonMinion();
			}
			if (animation.Time > 1200f && summonedMinions == 1)
			{
				summonedMinions = 2;
				SummonMinion();
			}
		}
		private void OnFinishSummon()
		{
			ChangeState("idle", true);
			// After a summon, two idle ends pass before the next attack; missiles wait one and
			// storms none.
			waitCycles = 2;
		}

		private void UpdateMagicMissiles()
		{
			// The ring spawns once, 100 ms into the animation.
			if (castMissile == false && animation.Time > 100f)
			{
				Sandbox.Self.AddObject(new MagicMissileRing(this));
				castMissile = true;
			}
		}
		private void OnFinishMagicMissiles()
		{
			ChangeState("idle", true);
			waitCycles = 1;
		}

		private void UpdateStorm()
		{
			// The threshold grows by 400 per bolt: the first comes past 400 ms, the second past
			// 800 and the third past 1200, with at most one bolt per update.
			if (animation.Time > 400 + 400 * summonedBolts)
			{
				SummonBolt();
				summonedBolts++;
			}
		}
		private void OnFinishStorm()
		{
			ChangeState("idle", true);
			waitCycles = 0;
		}

		/// <summary>
		/// Triggers the cutscene once. Past 500 ms it turns gravity on; on landing it jumps the
		/// animation to 3000 ms, stops movement and moves the boss to layer 3.
		/// </summary>
		private void UpdateMorph()
		{
			if (!kill && !cutsceneFurfag)
			{
				cutsceneFurfag = true;
				CutSceneManager.TriggerCutscene("CutScene73TheFurfag", Rectangle.Empty);
			}
			if (animation.Time > 500f && hitGround == false)
			{
				ApplyGravity = true;
				if (OnGround)
				{
					hitGround = true;
					animation.Time = 3000f;
					Velocity = Vector2.Zero;
					Sandbox.Self.MoveObjectToLayer(this, 3);
				}
			}
		}

		private void UpdateOfegante()
		{
			// Polls the CanMorph switch each update; once it is set, the transformation starts
			// with a camera shake and a controller vibration.
			if (canMorph.value)
			{
				ChangeState("transforming", true);
				Sandbox.Self.cameraManager.ShakeCamera(600, 1f);
                Controller.VibrateController(500);
			}
		}
		/// <summary>
		/// Past 8000 ms, each call has a 15% chance to emit a glowing particle inside the collision
		/// bounds widened by 12 on each side and extended 60 up and 30 down. Bounds of (100, 200,
		/// 40, 80) become (88, 140, 64, 170).
		/// </summary>
		private void UpdateTransform()
		{
			//partiula
			if (animation.Time > 8000f && RNG.NextBool(0.15f))
			{
				var particleBounds = collisionBounds;
				particleBounds.Y -= 60;
				particleBounds.Height += 90;
				particleBounds.X -= 12;
				particleBounds.Width += 24;
				var particle = new SorcererParticle
					(
						Loader.LoadTexture("Enemies/bossSorcerer/fpart" + RNG.NextInt(1, 4),
						Loader.ContentGroup.LEVEL),
						RNG.NextVector2(particleBounds)
					)
				{
					velocity = { Y = RNG.NextFloat(-2f, -0.5f) },
					alphaDecay = 0.01f,
					rotation = RNG.NextFloat(-0.01f, 0.01f)
				};
				Sandbox.Self.particleLayers[4].AddIuminatedParticle(particle);
			}
		}
		/// <summary>
		/// Ends the fight. It removes the boss, flashes the screen, frees the hero and moves it
		/// down, scatters 12 health and 12 energy drops, spawns glowing and rubble particles, then
		/// sets sorcerer_defeated and adds the dragon boss.
		/// </summary>
		private void OnFinishTransform()
		{
			kill = true;
			Sandbox.Self.AddObject(new ScreenFlash(60, 0.1f));
            Sandbox.Self.hero.UnlockHero();
			Sandbox.Self.hero.Position.Y += 840f; //joga o matal no chão
			var rubbleUpRect = new Rectangle(232, 1330, 496, 120);
			var rubbleRect = new Rectangle(192, 700, 640, 1000);
			for (int i = 0; i < 12; i++) //partículas e drops caindo
			{
				var hP = new HealthDrop();
				hP.Position = RNG.NextVector2(rubbleUpRect);
				hP.Velocity = RNG.NextVector2(-1f, 1f, -7f, -3f);
				hP.durationCounter = 420;
				Sandbox.Self.AddObject(hP);

				var nRG = new EnergyDrop();
				nRG.Position = RNG.NextVector2(rubbleUpRect);
				nRG.Velocity = RNG.NextVector2(-1f, 1f, -7f, -3f);
				nRG.durationCounter = 420;
				Sandbox.Self.AddObject(nRG);
			}
            // Inflate grows the rectangle by 48 and by 162 on each side, so (232, 1330, 496, 120)
            // becomes (184, 1168, 592, 444).
            rubbleUpRect.Inflate(48, 162);
			for (int i = 0; i < 48; i++)
			{
				var particle = new SorcererParticle
					(
						Loader.LoadTexture("Enemies/bossSorcerer/fpart" + RNG.NextInt(1, 4),
						Loader.ContentGroup.LEVEL),
						RNG.NextVector2(rubbleUpRect)
					)
				{
					velocity = { Y = RNG.NextFloat(.2f, 1f) },
					alphaDecay = 0.002f,
					rotation = RNG.NextFloat(-0.01f, 0.01f)
				};
				Sandbox.Self.particleLayers[4].AddIuminatedParticle(particle);
			}
			for (int i = 0; i < 40; i++) //partículas de destroiço
			{
				var debris = new MelneTia.Engine.Core.Particles.Particle
					(
						Loader.LoadTexture("Levels/7/rubble " + RNG.NextInt(1, 4),
						Loader.ContentGroup.LEVEL),
						RNG.NextVector2(rubbleRect)
					)
				{
					velocity =
					{
						X = RNG.NextFloat(-1.5f, 1.5f),
						Y = RNG.NextFloat(-2.5f, 1f)
					},
					alphaDecay = 0f,
					rotation = RNG.NextFloat(-0.03f, 0.03f),
					acceleration = Physics.gravity * .24f
				};
				Sandbox.Self.particleLayers[RNG.NextInt(0, 4)].AddSimpleParticle(debris);
                // This runs once per debris piece, so the camera ends at the last piece's
                // position.
                Sandbox.Self.camera.HardsetPosition(debris.position);
			}

			sorcererDefeated.value = true;
			Sandbox.Self.AddObject(_dragonBoss);
		}

		private void UpdateDeath() 
		{
			ApplyGravity = true;
			isDeadSwitch.value = true;
			SwitchManager.local.SetSwitch("BruxoIsDead", true);
			// Clamps the animation at 7400 ms, holding that frame.
			if (animation.Time > 7400f)
				animation.Time = 7400f;
		}
		private void OnFinishDeath()
		{
			SwitchManager.local.SetSwitch("BruxoIsDead", true);
			MelneTia.Objects.GameObjects.AchievementSystem.Achieve(16);
		}

		private void ResetBoltLocations()
		{
			boltLocations.Clear();
			for (int i = 0; i < 9; i++)
			{
				// Nine points on y 688, at x 224, 288 and so on up to 736.
				boltLocations.Add(new Vector2(224 + 64 * i, 688));
			}
		}
		private void SummonBolt()
		{
			var bolt = new SorcererLightning(boltLocations.TakeRandomElement(RNG.rand), false);
			Sandbox.Self.AddObject(bolt);
		}

		/// <summary>
		/// Turns toward the hero only when the hero is fully outside the collision bounds; inside
		/// them the last facing is kept.
		/// </summary>
		public void VerifyFacing()
		{
			if (_controlledByCutscene)
			{
				return;
			}
			
			if (Sandbox.Self.hero.Position.X < collisionBounds.Left)
			{
				animation.ScaleX = -1f;
				isFlipped = true;
			}
			if (Sandbox.Self.hero.Position.X > collisionBounds.Right)
			{
				animation.ScaleX = 1f;
				isFlipped = false;
			}
		}

		/// <summary>
		/// Lets outside callers set facing. Only FlipHorizontally flips the boss; any other value
		/// faces it right.
		/// </summary>
		public void SetHorizontalFlip(SpriteEffects effects)
		{
			animation.ScaleX = effects == SpriteEffects.FlipHorizontally ? -1 : 1;
			isFlipped = effects == SpriteEffects.FlipHorizontally ? true : false;
		}

		private void SummonMinion()
		{
			var summonRange = new Rectangle(232, 482, 496, 120);
			var wizard = new Wizard(RNG.NextVector2(summonRange))
			{
				energyDropChance = 0.3f,
			};
			Sandbox.Self.AddObject(wizard);
		}

		/// <summary>
		/// Rejects damage during invulnerability, after death or before the intro ends. Otherwise
		/// it subtracts the damage, checks for death, adds to damageTakenOnSpot and sets tintTimer
		/// to 10 for Draw. For example, three hits of 5 reach 15 and force a teleport at the next
		/// idle end.
		/// </summary>
		public override bool Hurt(int damage, int invulTime = 0)
		{
			if (this.invulTime > 0 || this.HP <= 0 || !finishedIntro) return false;
			HP -= damage; 
			VerifyDeath();
			damageTakenOnSpot += damage;
			if (damageTakenOnSpot >= 15)
			{
				forceTeleport = true;
			}
			this.invulTime = invulTime;
			tintTimer = 10;
			return true;
		}
		/// <summary>
		/// At HP 0 or below it switches to pre-morte, sets the Transformando switch and clears the
		/// arena: wizards, bolts and rings are flagged for removal, and missiles are blown up.
		/// </summary>
		private bool VerifyDeath()
		{
			if (HP <= 0)
			{
				ChangeState("pre-morte", true);
				SwitchManager.local.SetSwitch("Transformando", true);
                AchievementSystem.Achieve(16);
				foreach (Wizard minion in Sandbox.Self.GetObjects<Wizard>())
				{
					minion.kill = true;
				}
				foreach (SorcererLightning bolt in Sandbox.Self.GetObjects<SorcererLightning>())
				{
					bolt.kill = true;
				}
				foreach (MagicMissile fireball in Sandbox.Self.GetObjects<MagicMissile>())
				{
					fireball.BlowUp();
				}
				foreach (MagicMissileRing ring in Sandbox.Self.GetObjects<MagicMissileRing>())
				{
					ring.kill = true;
				}
				return true;
			}
			return false;
		}

		public override void OnCollide(Object2D otherObject)
		{
			if (finishedIntro == false || HP <= 0) return;
			if (otherObject is Hero)
			{
				(otherObject as Hero).Hurt(2, collisionBounds);
			}
			base.OnCollide(otherObject);
		}

		/// <summary>
		/// Looks up the update delegate by name and, when asked, plays the animation of the same
		/// name; stateChanged is set in both cases.
		/// </summary>
		public override void ChangeState(string state, bool changeAnimation = true)
		{
			currentState = states[state];
			if (changeAnimation)
			{
				animation.Play(state);
			}
			stateChanged = true;
		}

		/// <summary>
		/// True only on world 10, stage 3.
		/// </summary>
		public bool Is103
		{
			get { return Sandbox.Self.currentWorld == 10 && Sandbox.Self.currentStage == 3; }
		}
		
		public override void Update(GameTime gameTime)
		{
			// Skips the whole update unless Is103 holds or the hero is on the arena.
			if(!Is103 && !_heroOnArenaSwitch.value) return;
			
			// Each eye is marked on only while the current animation exposes its point.
			if (animation.GetPoint("olhos_1") != null)
			{
				leftEye.Position = animation.GetPoint("olhos_1").Value;
				leftEye.isOn = true;
			}
			else
			{
				leftEye.isOn = false;
			}
			if (animation.GetPoint("olhos_2") != null)
			{
				rightEye.Position = animation.GetPoint("olhos_2").Value;
				rightEye.isOn = true;
			}
			else
			{
				rightEye.isOn = false;
			}
			base.Update(gameTime);
		}

		/// <summary>
		/// CharLocation is set first so the rectangle is read at the current Position. The bounds
		/// extend 48 upward with the bottom unchanged: top 100 and height 60 become top 52 and
		/// height 108. Without the rectangle, the old bounds stay.
		/// </summary>
		public override void CalculateCollisionBounds()
		{
			animation.CharLocation = Position;
			Rectangle? rect = animation.GetRectangle("collision_bounds");
			if (rect != null)
			{
				Rectangle pivotR = (Rectangle)rect;
				collisionBounds = new Rectangle(pivotR.Left, pivotR.Top - 48, pivotR.Width, pivotR.Height + 48);
			}
		}

		public override void Draw(SpriteBatch spriteBatch)
		{
			if(!Is103 && !_heroOnArenaSwitch.value) return;
			
			// offsetY affects drawing only, not the collision bounds; the location is then rebuilt
			// from intX and intY.
			animation.CharLocation = Position + new Vector2(0f, offsetY);
			animation.CharLocation = new Vector2(animation.CharLocation.intX(), animation.CharLocation.intY());

			// The list is cleared on every draw, so the white tint applies only while tintTimer is
			// positive.
			effectList.Clear();
			if (tintTimer > 0)
			{
				ShaderManager.tintEffect.Parameters["tintColor"].SetValue(Color.White.ToVector4());
				effectList.Add(ShaderManager.tintEffect);
			}

			animation.Draw(effectList, (float)(HeroGame.GameTime.ElapsedGameTime.TotalMilliseconds), spriteBatch);
		}

		public Texture2D LoadHealthBarTexture()
		{
			return Loader.LoadLanguageDependentTexture("Hud/HealthBar/HP_name_sorcerer", Loader.ContentGroup.LEVEL);
		}

		/// <summary>
		/// Divides by maxHP: 40 of 100 gives 0.4.
		/// </summary>
		public float GetHealthRatio()
		{
			return (float)HP / maxHP;
		}

		public bool IsDead()
		{
			return HP <= 0;
		}
	}
}
