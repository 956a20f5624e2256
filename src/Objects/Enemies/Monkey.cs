/*
 * A stationary enemy that, while its box is inside the camera view and the hero is within 300
 * units, plays a throw animation and launches a Poopy aimed to land near the hero. The idle, throw
 * and hurt states each have their own update method. idleCounter sets the wait between throws. A
 * glitched variant, rolled at construction from GlitchChance, uses another sprite sheet, throws
 * nothing and ignores damage.
 */
using MelneTia.Core;
using MelneTia.Engine.Tilemap;
using MelneTia.Objects;
using MelneTia.Objects.Projectiles;
using MelneTia.Scenes;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;

namespace MelneTia.Objects.Enemies
{
	internal class Monkey : Enemy
	{
		private int throwCounter;

		private Vector2 throwSpeed = Vector2.Zero;

		private bool ded;

		private int idleCounter;

		private bool _glitched;

		/// <summary>
		/// GetPrefix runs before the constructor body, so the sheet is chosen by
		/// Sandbox.Self.nextWorld at spawn time.
		/// </summary>
		public Monkey(float throwSpeedX, float throwSpeedY, Vector2 position, float GlitchChance = 0f) : base(null, new Animation(Loader.LoadTexture(GetPrefix() + "monkey", Loader.ContentGroup.LEVEL)))
		{
			HP = 2;
			Position = position;
			Position.X += 16f;
			throwSpeed = new Vector2(throwSpeedX, throwSpeedY);
			// A glitched monkey also draws on sprite layer 3.
			if (RNG.NextBool(GlitchChance))
			{
				base.animation.spriteSheet = Loader.LoadTexture("Enemies/Glitch_monkey", Loader.ContentGroup.LEVEL);
				this._glitched = true;
				this.spriteLayer = 3;
			}
			// The idle loop plays frames 0–11, then 0–5 again, then 12–17, so the extra frames
			// show on every other pass.
			base.animation.AddAnimationC("idle", 48, 36, new int[]
			{
				0,
				1,
				2,
				3,
				4,
				5,
				6,
				7,
				8,
				9,
				10,
				11,
				0,
				1,
				2,
				3,
				4,
				5,
				12,
				13,
				14,
				15,
				16,
				17
			}, 6, Animation.LoopType.InfiniteLoop, 0, 0, 0, 0, null);
			base.animation.AddAnimationC("throw", 48, 36, 7, 6, Animation.LoopType.FixedLastFrame, 0, 36, 0, 0, null);
			base.animation.AddAnimationC("hurt", 48, 36, 1, 32, Animation.LoopType.FixedLastFrame, 0, 72, 0, 0, null);
			base.AddState("idle", new Action(this.UpdateIdle));
			base.AddState("throw", new Action(this.UpdateThrow));
			base.AddState("hurt", new Action(this.UpdateHurt));
			// Facing starts from the sign of throwSpeedX; UpdateThrow later sets it from the
			// hero's side.
			animation.flip = ((throwSpeedX > 0f) ? SpriteEffects.FlipHorizontally : SpriteEffects.None);
			base.ChangeState("idle", true);
			this.collidesWithSolid = true;
			base.averageGoldDrop = 5f;
			SoundManager.CreateSound("Macaco ataque", "Content/Sound/Level 2/Macaco ataque.ogg", FMOD.MODE.LOOP_OFF | FMOD.MODE._2D);
			SoundManager.CreateSound("Macaco morte", "Content/Sound/Level 2/Macaco morte.ogg", FMOD.MODE.LOOP_OFF | FMOD.MODE._2D);
		}

		private static string GetPrefix()
		{
			if (Sandbox.Self.nextWorld == 11)
			{
				return "Enemies/beach_";
			}
			return "Enemies/";
		}

		private void UpdateIdle()
		{
			// The cooldown counts down even off screen, so a monkey that comes into view with it
			// spent throws at once.
			idleCounter--;
			if (!Sandbox.Self.camera.GetCameraBounds().Intersects(collisionBounds))
			{
				return;
			}
			if (Vector2.Distance(Sandbox.Self.hero.Position, Position) < 300f && idleCounter <= 0)
			{
				// The next throw waits a random 180 to 300 ticks.
				idleCounter = RNG.NextInt(180, 300);
				throwCounter = 0;
				ChangeState("throw");
				SoundManager.PlaySceneSoundFX("Macaco ataque").setVolume(0.5f);
			}
		}

		private void UpdateThrow()
		{
			// Horizontal speed is the distance to the hero divided by 2|vy|/g, the time a shot
			// launched upward at |vy| takes to fall back to launch height. For a distance of 100
			// it is 100g/6 when throwSpeed.Y is 3. The result is clamped to ±5.
			throwSpeed.X = (Sandbox.Self.hero.collisionBounds.Center.X - Position.X) / (2f * Math.Abs(throwSpeed.Y) / Physics.gravity.Y);
			throwSpeed.X = MathHelper.Clamp(throwSpeed.X, -5f, 5f);
			animation.flip = ((throwSpeed.X > 0f) ? SpriteEffects.FlipHorizontally : SpriteEffects.None);
			throwCounter++;
			// The projectile leaves on tick 18 of the throw.
			if (throwCounter == 18)
			{
				float num;
				// It lobs higher (-3) when the hero is above, otherwise -1, each scaled by a
				// random 1 to 1.25.
				if (Sandbox.Self.hero.Position.Y < Position.Y)
				{
					num = -3f;
				}
				else
				{
					num = -1f;
				}
				num *= RNG.NextFloat(1f, 1.25f);
				if (!_glitched)
				{
					Sandbox.Self.AddObject(new Poopy(new Vector2(throwSpeed.X, num))
					{
						Position = Position
					});
				}
			}
			if (animation.currentAnimation.isFinished)
			{
				ChangeState("idle");
			}
		}

		private void UpdateHurt()
		{
			// Landing stops the knockback slide.
			if (OnGround)
			{
				Velocity = Vector2.Zero;
			}
			if (animation.currentAnimation.isFinished)
			{
				if (HP > 0)
				{
					ChangeState("idle");
					return;
				}
				// ded makes the death effect spawn only once.
				if (!ded)
				{
					ded = true;
					Sandbox.Self.AddObject(new DeathAnimation(Position)
					{
						lowPriority = false
					});
					kill = true;
				}
				animation.alpha -= 0.1f;
				if (alpha <= 0f)
				{
					kill = true;
				}
			}
		}

		public override bool Hurt(int damage, int invulTime = 0)
		{
			if (_glitched)
			{
				return false;
			}
			// A hit counts only while alive and not invulnerable.
			if (HP > 0 && this.invulTime <= 0 && HP > 0)
			{
				HP -= damage;
				this.invulTime = invulTime;
				tintTimer = 10;
				// The knockback goes against the facing direction, but a monkey that survives
				// keeps only the upward hop.
				Velocity = new Vector2((animation.flip == SpriteEffects.FlipHorizontally) ? -1 : 1, -2);
				if (HP > 0)
				{
					Velocity.X = 0f;
				}
				if (HP <= 0)
				{
					SoundManager.PlaySceneSoundFX("Macaco morte").setVolume(0.65f);
				}
				ChangeState("hurt");
				return true;
			}
			return false;
		}

		public override void OnCollide(Object2D otherObject)
		{
			base.OnCollide(otherObject);
		}

		public override void CalculateCollisionBounds()
		{
			// The 16x24 box sits left of Position and mostly below it.
			this.collisionBounds = new Rectangle(Position.intX() - 14, Position.intY() - 6, 16, 24);
		}
	}
}
