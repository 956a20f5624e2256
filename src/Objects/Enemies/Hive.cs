/*
 * A stationary, non-solid enemy that releases bees. After more than 900 idle updates, if fewer
 * than two of its bees are alive and its position is inside the camera bounds, it plays the spawn
 * clip and creates one bee. Update drops bees flagged for removal from the list, so the cap counts
 * only live bees.
 */
using MelneTia.Core;
using Microsoft.Xna.Framework;
using System;
using System.Collections.Generic;

namespace MelneTia.Objects.Enemies
{
	internal sealed class Hive : Enemy
	{
		private int spawnCounter;
		private int animCounter;
		private readonly List<Bee> spawnedBees = new List<Bee>();
		private int maxBees = 2;

		public Hive() : base(null, new Animation(Loader.LoadTexture("Levels/2/Objects/hive", Loader.ContentGroup.LEVEL)))
		{
			this.animation.AddAnimationC("idle", 64, 87, 9, 12, Animation.LoopType.InfiniteLoop, 0, 0, 0, 0, null);
			this.animation.AddAnimationC("spawn", 64, 87, 7, 2, Animation.LoopType.FixedLastFrame, 0, 87, 0, 0, null);
			this.isSolid = false;
			this.collidesWithSolid = false;
			this.ApplyGravity = false;
			this.AddState("spawn", UpdateSpawn);
			this.AddState("idle", UpdateIdle);
			this.ChangeState("idle", true);
			this.lowPriority = true;
			this.crossbowLock = false;
			SoundManager.CreateSound("Spawn abelha", "Content/Sound/Level 2/Spawn abelha.ogg", FMOD.MODE.LOOP_OFF | FMOD.MODE._2D);
		}

		public override void Update(GameTime gameTime)
		{
			base.Update(gameTime);
			// Iterates backwards so RemoveAt does not skip entries.
			for (var i = this.spawnedBees.Count - 1; i >= 0; i--)
			{
				if (this.spawnedBees[i].kill)
				{
					this.spawnedBees.RemoveAt(i);
				}
			}
		}

		private void UpdateSpawn()
		{
			this.animCounter++;
			// animCounter is reset when the spawn state starts, so only one bee comes from each
			// spawn cycle.
			if (this.animCounter == 1)
			{
				this.SpawnBee();
			}
			if (this.animation.currentAnimation.isFinished)
			{
				this.spawnCounter = 0;
				this.ChangeState("idle", true);
			}
		}

		private void UpdateIdle()
		{
			this.spawnCounter++;
			// spawnCounter keeps rising while these checks fail, so a spawn starts as soon as a
			// bee slot frees up and the hive is in view.
			if (this.spawnCounter > 900 && this.spawnedBees.Count < this.maxBees && Scenes.Sandbox.Self.camera.GetCameraBounds().Contains(this.Position.ToPoint()))
			{
				this.ChangeState("spawn", true);
				this.animCounter = 0;
			}
		}

		private void SpawnBee()
		{
			Bee bee = new Bee("", Position, 0f)
			{
				averageGoldDrop = 0f
			};
			this.spawnedBees.Add(bee);
			Scenes.Sandbox.Self.AddObject(bee);
			SoundManager.PlaySceneSoundFX("Spawn abelha", false).setVolume(0.6f);
		}
	}
}
