/*
 * An enemy that hides in "superIdle" until the hero comes within 80 units, shakes, then bites in
 * "attack", chases in "idle" and is removed after "dead". Each state name is tied by AddState to
 * an update method, and ChangeState picks which one runs. The chase direction (isHeroToTheRight,
 * set by verifyMovementDirection) is shared by the attack and idle updates, and the bite box is
 * shared by UpdateAttack and Draw. Hurt sets the countdowns that the hurt and dead states then run
 * down.
 */
using MelneTia.Core;
using MelneTia.Engine.Tilemap;
using MelneTia.Objects;
using MelneTia.Objects.GameObjects;
using MelneTia.Scenes;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;

namespace MelneTia.Objects.Enemies
{
	internal class Mimic : Enemy
	{
		private int counterBeginTransform;

		private bool transforming;

		private bool boolShaking;

		private bool isHeroToTheRight;

		private Rectangle hitBox;

		private int counterBackIdle;

		private int counterDead;

		public Mimic(Vector2 position, bool direita) : base(Loader.LoadTexture("Enemies/mimic", Loader.ContentGroup.LEVEL), null)
		{
			base.Position = position;
			// The 32x32 box from CalculateCollisionBounds is centred on Position, so this offset
			// moves that box 16 units right of the spawn point.
			base.Position.X += 16f;
			this.animation = new Animation(this.texture);
			// The sheet is cut into 17 columns and 3 rows, but "idle" below uses a fixed width of
			// 70 rather than num.
			int num = this.texture.Width / 17;
			int num2 = this.texture.Height / 3;
			// "superIdle" and "attack" start at the same vertical offset num2, and "hurt" and
			// "dead" both read from num2 * 2.
			this.animation.AddAnimationC("superIdle", num, num2, 1, 10, Animation.LoopType.FixedLastFrame, 0, num2, 0, -16, null);
			this.animation.AddAnimationC("attack", num, num2, 16, 4, Animation.LoopType.FixedLastFrame, 0, num2, 0, -16, null);
			this.animation.AddAnimationC("idle", 70, num2, 6, 5, Animation.LoopType.InfiniteLoop, 0, 0, 0, -16, null);
			this.animation.AddAnimationC("hurt", num, num2, 1, 5, Animation.LoopType.FixedLastFrame, 0, num2 * 2, 0, -16, null);
			this.animation.AddAnimationC("dead", num, num2, 1, 5, Animation.LoopType.FixedLastFrame, 0, num2 * 2, 0, -16, null);
			base.AddState("superIdle", new Action(this.UpdateSuperIdle));
			base.AddState("attack", new Action(this.UpdateAttack));
			base.AddState("idle", new Action(this.UpdateIdle));
			// "hurt" reuses UpdateIdle, which reads currentState.name to run the recovery
			// countdown, so a hurt mimic keeps chasing.
			base.AddState("hurt", new Action(this.UpdateIdle));
			base.AddState("dead", new Action(this.UpdateDead));
			base.ChangeState("superIdle", true);
			SoundManager.CreateSound("Mimic andando", "Content/Sound/Level 4/Mimic andando.ogg", FMOD.MODE.LOOP_OFF | FMOD.MODE._2D);
			SoundManager.CreateSound("Mimic mordida", "Content/Sound/Level 4/Mimic mordida.ogg", FMOD.MODE.LOOP_OFF | FMOD.MODE._2D);
			this.HP = 7;
			this.damageTint = Color.GhostWhite;
			// This sets only the starting facing; verifyDirection overwrites it once the attack
			// begins.
			if (direita)
			{
				this.animation.flip = SpriteEffects.FlipHorizontally;
			}
		}

		public override void CalculateCollisionBounds()
		{
			this.collisionBounds = new Rectangle(Position.intX() - 16, Position.intY() - 16, 32, 32);
		}

		private void UpdateSuperIdle()
		{
			// Nothing in this class clears transforming, so once the hero comes close the sequence
			// runs to the end even if the hero leaves.
			if (Vector2.Distance(Sandbox.Self.hero.Position, Position) < 80f)
			{
				transforming = true;
			}
			if (transforming)
			{
				// The post-increment compares the old count: it shakes while that count is 21 to
				// 48, waits, then attacks once the count passes 65.
				if (counterBeginTransform++ > 20 && counterBeginTransform < 50)
				{
					if (counterBeginTransform % 3 == 0)
					{
						// Flipping boolShaking each time makes the position swing back and forth
						// by one unit instead of drifting.
						Position.X += (boolShaking ? 1 : -1);
						boolShaking = !boolShaking;
					}
				}
				else if (counterBeginTransform > 65)
				{
					ChangeState("attack");
					verifyDirection();
				}
			}
		}

		private void UpdateAttack()
		{
			// The bite sound plays only on the tick where timeCounter is exactly 2.
			if (animation.timeCounter == 2f && onScreen)
			{
				SoundManager.PlaySceneSoundFX("Mimic mordida").setVolume(0.7f);
			}
			// On frames 0 to 3 the mimic keeps turning to the hero. After that, without flinch
			// armour, only speed beyond 1.5 toward the hero is eased down (3 becomes 2.85 in one
			// tick). With armour it always eases toward ±1.5.
			if (animation.currentFrame > 3)
			{
				if (flinchInvulTime <= 0)
				{
					if (isHeroToTheRight && Velocity.X > 1.5f)
					{
						Velocity.X = MathHelper.Lerp(Velocity.X, 1.5f, 0.1f);
					}
					else if (!isHeroToTheRight && Velocity.X < -1.5f)
					{
						Velocity.X = MathHelper.Lerp(Velocity.X, -1.5f, 0.1f);
					}
				}
				else
				{
					Velocity.X = MathHelper.Lerp(Velocity.X, (isHeroToTheRight ? 1.5f : -1.5f), 0.1f);
				}
			}
			else
			{
				verifyMovementDirection();
				verifyDirection();
			}
			// The bite lands on frames 8 to 12: a 46x20 box reaching 32 units ahead and 14 behind,
			// on the side the sprite faces.
			if (animation.currentFrame >= 8 && animation.currentFrame < 13)
			{
				hitBox = new Rectangle(Position.intX() - ((animation.flip == SpriteEffects.FlipHorizontally) ? 14 : 32), Position.intY() - 22, 46, 20);
				if (hitBox.Intersects(Sandbox.Self.hero.collisionBounds))
				{
					Sandbox.Self.hero.Hurt(4, hitBox);
				}
			}
			if (animation.animationEnded)
			{
				// The chase direction is refreshed here because "idle" re-reads it only at high
				// speed.
				verifyMovementDirection();
				ChangeState("idle");
			}
		}

		private void UpdateIdle()
		{
			if (animation.timeCounter == 9f && onScreen)
			{
				SoundManager.PlaySceneSoundFX("Mimic andando");
			}
			// counterBackIdle is set to 10 by Hurt, so the hurt state lasts 10 ticks and then
			// returns to idle.
			if (currentState.name == "hurt")
			{
				if (counterBackIdle > 0)
				{
					counterBackIdle--;
				}
				else
				{
					ChangeState("idle");
				}
			}
			// The chase direction is re-read only above 2.4, so the mimic finishes a turn before
			// judging again. The lerp then takes it from 0 to 0.25, 0.475, and so on toward 2.5.
			if (Math.Abs(Velocity.X) > 2.4f)
			{
				verifyMovementDirection();
			}
			Velocity.X = MathHelper.Lerp(Velocity.X, (isHeroToTheRight ? 2.5f : -2.5f), 0.1f);
			verifyDirection();
			float num = Vector2.Distance(Sandbox.Self.hero.Position, Position);
			if (num < 56f)
			{
				ChangeState("attack");
			}
			// On frame 1 while on the ground it probes 5 units past its leading edge. A solid tile
			// there makes it jump and skips the rest of the tick. Otherwise, if the hero is over
			// 80 units above, it jumps about nine times in ten.
			if (animation.currentFrame == 1 && base.OnGround)
			{
				Point point;
				if (Velocity.X > 0f)
				{
					point = new Point(collisionBounds.Right + 5, collisionBounds.Center.Y);
				}
				else
				{
					point = new Point(collisionBounds.Left - 5, collisionBounds.Center.Y);
				}
				if (Sandbox.Self.PointCastSolid(point))
				{
					Velocity.Y = -4f;
					return;
				}
				if (Position.Y - Sandbox.Self.hero.Position.Y > 80f && RNG.NextFloat() > 0.1f)
				{
					Velocity.Y = -4f;
				}
			}
			if (num > 2000f)
			{
				ChangeState("superIdle");
			}
		}

		private void UpdateDead()
		{
			// Hurt sets counterDead to 15, so removal and the death effect come 15 ticks after
			// entering "dead".
			if (counterDead > 0)
			{
				counterDead--;
				return;
			}
			kill = true;
			Sandbox.Self.AddObject(new DeathAnimation(Position));
		}

		private void verifyMovementDirection()
		{
			isHeroToTheRight = (Sandbox.Self.hero.Position.X > Position.X);
		}

		private void verifyDirection()
		{
			// Below speed 1 the sprite faces the hero; faster, it faces along its movement.
			// Unflipped art faces left.
			if (Math.Abs(Velocity.X) < 1f)
			{
				if (Sandbox.Self.hero.Position.X < Position.X)
				{
					animation.flip = SpriteEffects.None;
					return;
				}
				animation.flip = SpriteEffects.FlipHorizontally;
				return;
			}
			else
			{
				if (Velocity.X > 0f)
				{
					animation.flip = SpriteEffects.FlipHorizontally;
					return;
				}
				animation.flip = SpriteEffects.None;
				return;
			}
		}

		public override void OnCollide(Object2D otherObject)
		{
			// While hidden, contacts are ignored, so touching the hero does nothing.
			if (currentState.name == "dying" || currentState.name == "superIdle")
			{
				return;
			}
			base.OnCollide(otherObject);
		}

		public override bool Hurt(int damage, int invulTime = 0)
		{
			// While hidden it takes no damage.
			if (currentState.name == "superIdle")
			{
				return false;
			}
			Rectangle heroBounds = Sandbox.Self.hero.collisionBounds;
			if (invulTime == 0)
			{
				// With no invulnerability given, it lasts as long as the hurt animation.
				invulTime = animation.animationList["hurt"].animationDuration;
			}
			if (this.invulTime == 0 && currentState.name != "dead")
			{
				this.invulTime = invulTime;
				this.HP -= damage;
				tintTimer = 10;
				if (this.HP > 0 && currentState.name != "hurt")
				{
					// With flinch armour still running, the hit costs HP but does not interrupt
					// the current state.
					if (flinchInvulTime > 0)
					{
						return true;
					}
					// Hits on attack frames 4 to 11 cost HP but don't stop the bite, and they arm
					// 120 ticks of flinch armour.
					if (currentState.name == "attack" && animation.currentFrame > 3 && animation.currentFrame < 12)
					{
						flinchInvulTime = 120;
						return true;
					}
					ChangeState("hurt");
					counterBackIdle = 10;
					// The knockback pushes away from the hero: 1 unit sideways and 3 upward.
					if (heroBounds.Center.X > collisionBounds.Center.X)
					{
						Velocity.X = -1f;
						Velocity.Y = -3f;
					}
					else
					{
						Velocity.X = 1f;
						Velocity.Y = -3f;
					}
				}
				else if (this.HP <= 0 && currentState.name != "dead")
				{
					ChangeState("dead");
					counterDead = 15;
					if (heroBounds.Center.X > collisionBounds.Center.X)
					{
						Velocity.X = -1f;
						Velocity.Y = -3f;
					}
					else
					{
						Velocity.X = 1f;
						Velocity.Y = -3f;
					}
				}
				flinchInvulTime = 120;
				return true;
			}
			return false;
		}

		public override void OnDestroy()
		{
			// On removal, five coins burst out with random sideways speed and an upward push.
			for (int i = 0; i < 5; i++)
			{
				Coin coin = new Coin(true);
				coin.Velocity = new Vector2(RNG.NextFloat(-3f, 3f), RNG.NextFloat(-1f, -2.5f));
				coin.Position = Position;
				Sandbox.Self.AddObject(coin);
			}
			base.OnDestroy();
		}

		public override void Draw(SpriteBatch spriteBatch)
		{
			base.Draw(spriteBatch);
			// In debug drawing, the bite box is outlined in red on the same frames it can hit.
			if (HeroGame.DrawDebug && animation.currentFrame >= 8 && animation.currentFrame < 13)
			{
				ExtensionMethods.DrawRectangle(spriteBatch, hitBox, Color.Red);
			}
		}
	}
}
