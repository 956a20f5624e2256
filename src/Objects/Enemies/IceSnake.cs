/*
 * A snake enemy that patrols a platform, turning at ledges and walls, and stops to charge and
 * shoot an iceball at a nearby hero. Each state name matches an animation name, and the idle state
 * runs the patrol in UpdateWalk. A hit knocks it back, and it recovers once it lands. At zero HP
 * it goes through hurt to dying, fades out, and drops five coins when destroyed.
 */
using MelneTia.Core;
using MelneTia.Engine.Core;
using MelneTia.Engine.Core.Objects;
using MelneTia.Objects.GameObjects;
using MelneTia.Objects.Projectiles;
using MelneTia.Scenes;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;
namespace MelneTia.Objects.Enemies
{
	internal class IceSnake : Enemy
	{
		private int attackTimer;
		/// <summary>
		/// Counts updates in the charging state; the iceball fires when it reaches 80.
		/// </summary>
		private int counter;
		/// <summary>
		/// Patrol direction; UpdateWalk sets velocity and flip from it on every walk update.
		/// </summary>
		private bool left;
		/// <summary>
		/// Cooldown between charges started from the patrol, set to 120 after each one.
		/// </summary>
		private int attackDelayTimer;
		/// <summary>
		/// Kept so that a hit can stop the attack sound while it plays.
		/// </summary>
		private FMOD.Channel _attackChannel;
		public IceSnake(Vector2 position, bool facingLeft, string onDeathSwitch, string onDamageSwitch) : base(Loader.LoadTexture("Enemies/ice_snake", Loader.ContentGroup.LEVEL), null)
		{
			// The spawn point is shifted 16 pixels to the right.
			this.Position = position + new Vector2(16f, 0f);
			this.animation = new Animation(this.texture);
			this.animation.AddAnimationC("idle", 64, 64, 6, 8, Animation.LoopType.InfiniteLoop, 0, 0, 0, 0, null);
			// new int[2] gives a two-entry frame list, both entries frame 0.
			this.animation.AddAnimationC("hurt", 64, 64, new int[2], 32, Animation.LoopType.FixedLastFrame, 0, 128, 0, 0, null);
			this.animation.AddAnimationC("dying", 64, 64, 1, 32, Animation.LoopType.FixedLastFrame, 0, 128, 0, 0, null);
			this.animation.AddAnimationC("recover", 64, 64, new int[]
			{
				1,
				1
			}, 4, Animation.LoopType.FixedLastFrame, 0, 128, 0, 0, null);
			this.animation.AddAnimationC("charging", 72, 64, 13, 8, Animation.LoopType.FixedLastFrame, 0, 64, 0, 0, null);
			this.AddState("idle", new Action(this.UpdateWalk));
			this.AddState("hurt", new Action(this.UpdateHurt));
			this.AddState("dying", new Action(this.UpdateDying));
			this.AddState("charging", new Action(this.UpdateCharging));
			this.AddState("recover", new Action(this.UpdateRecover));
			this.ChangeState("idle", true);
			this.HP = 2;
			// Flip None means facing left throughout this class.
			this.animation.flip = (facingLeft ? SpriteEffects.None : SpriteEffects.FlipHorizontally);
			SoundManager.CreateSound("Cobra Dano", "Content/Sound/Level 1/Cobra Dano.ogg", FMOD.MODE.LOOP_OFF | FMOD.MODE._2D);
			SoundManager.CreateSound("Cobra azul ataque", "Content/Sound/Level 6/Cobra azul ataque.ogg", FMOD.MODE.LOOP_OFF | FMOD.MODE._2D);
			this.onDeathSwitch = onDeathSwitch;
			this.onDamageSwitch = onDamageSwitch;
		}
		public override void CalculateCollisionBounds()
		{
			this.collisionBounds = new Rectangle(this.Position.intX() - 16, this.Position.intY() - 8, 32, 40);
		}
		private void UpdateCharging()
		{
			// The attack sound starts once, when the clip's time counter reaches 30.
			if (this.animation.timeCounter == 30f)
			{
				this._attackChannel = SoundManager.PlaySceneSoundFX("Cobra azul ataque", false);
			}
			this.Velocity.X = 0f;
			if (this.animation.currentAnimation.isFinished)
			{
				this.ChangeState("idle", true);
				this.counter = 0;
			}
			this.counter++;
			// Fires a speed-3 iceball in the facing direction, 4 pixels below Position. It ignores
			// all enemies and this snake's own type, and Projectile is taken off its ignore list.
			if (this.counter == 80)
			{
				Iceball iceball = new Iceball(new Vector2((float)((this.animation.flip == SpriteEffects.FlipHorizontally) ? 3 : -3), 0f), 1, Loader.LoadTexture("Enemies/Projectiles/iceball", Loader.ContentGroup.LEVEL), new Point(16, 8))
				{
					Position = new Vector2(this.Position.X, this.Position.Y + 4f)
				};
				iceball.ignoredTypes.Add(typeof(Enemy));
				iceball.ignoredTypes.Remove(typeof(Projectile));
				iceball.ignoredTypes.Add(base.GetType());
				Sandbox.Self.AddObject(iceball);
				this.counter = 0;
			}
		}
		private void UpdateRecover()
		{
			this.Velocity.X = 0f;
			// Leaves recovery only after the clip ends, the snake is on the ground, and it still
			// has HP.
			if (this.animation.currentAnimation.isFinished && this.OnGround && this.HP > 0)
			{
				this.ChangeState("idle", true);
			}
		}
		private void UpdateIdle()
		{
			this.Velocity.X = 0f;
			if (this.attackTimer > 0)
			{
				this.attackTimer--;
			}
			if (this.attackTimer == 0 && Vector2.Distance(Sandbox.Self.hero.Position, this.Position) < 400f)
			{
				if (this.animation.flip != SpriteEffects.FlipHorizontally && Sandbox.Self.hero.collisionBounds.Left < this.collisionBounds.Left)
				{
					this.ChangeState("charging", true);
				}
				else if (this.animation.flip != SpriteEffects.None && Sandbox.Self.hero.collisionBounds.Left > this.collisionBounds.Left)
				{
					this.ChangeState("charging", true);
				}
				else
				{
					return;
				}
				this.counter = 0;
				this.attackTimer = 120;
			}
		}
		private void UpdateHurt()
		{
			// A dead snake enters dying as soon as its knockback lands or the hurt clip ends,
			// whichever comes first.
			if (this.HP <= 0 && (this.animation.currentAnimation.isFinished || this.OnGround))
			{
				Sandbox.Self.AddObject(new DeathAnimation(this.Position, 1f, false));
				this.ChangeState("dying", true);
			}
			// A live snake recovers on landing, so the knockback arc sets how long it stays in
			// hurt.
			if (this.OnGround && this.HP > 0)
			{
				this.ChangeState("recover", true);
			}
		}
		private void UpdateDying()
		{
			this.Velocity.X = 0f;
			this.Velocity.Y = 0f;
			// Fades by 0.1 per update, so the snake is removed after about ten updates.
			this.animation.alpha -= 0.1f;
			if (this.animation.alpha <= 0f)
			{
				this.kill = true;
			}
		}
		private void UpdateWalk()
		{
			if (this.left)
			{
				this.Velocity.X = -1f;
				this.animation.flip = SpriteEffects.None;
			}
			else
			{
				this.Velocity.X = 1f;
				this.animation.flip = SpriteEffects.FlipHorizontally;
			}
			// Edge checks are skipped while a slope lies under the centre or just ahead, so the
			// snake walks over slopes without turning.
			if (this.left)
			{
				if (!Sandbox.Self.PointCastSlope(new Point(this.collisionBounds.Center.X, this.collisionBounds.Bottom)) && !Sandbox.Self.PointCastSlope(new Point(this.collisionBounds.Left - 4, this.collisionBounds.Bottom - 2)))
				{
					// No ground 2 pixels below the leading bottom corner means a ledge, so turn
					// around.
					if (!Sandbox.Self.PointCast(new Point(this.collisionBounds.Left, this.collisionBounds.Bottom + 2)))
					{
						this.left = false;
					}
					// Solid 2 pixels ahead at mid height means a wall, so turn around.
					if (Sandbox.Self.PointCast(new Point(this.collisionBounds.Left - 2, this.collisionBounds.Center.Y)))
					{
						this.left = false;
					}
				}
			}
			else if (!Sandbox.Self.PointCastSlope(new Point(this.collisionBounds.Center.X, this.collisionBounds.Bottom)) && !Sandbox.Self.PointCastSlope(new Point(this.collisionBounds.Right + 4, this.collisionBounds.Bottom - 2)))
			{
				if (!Sandbox.Self.PointCast(new Point(this.collisionBounds.Right, this.collisionBounds.Bottom + 2)))
				{
					this.left = true;
				}
				if (Sandbox.Self.PointCast(new Point(this.collisionBounds.Right + 2, this.collisionBounds.Center.Y)))
				{
					this.left = true;
				}
			}
			if (this.attackDelayTimer > 0)
			{
				this.attackDelayTimer--;
			}
			// Charges only at a hero within 100 pixels. The ground on the hero's side must be
			// solid 25 pixels out and 10 below the feet, and clear 10 above them. If not, it
			// returns without setting the cooldown, so the test repeats on the next update.
			if (this.attackDelayTimer == 0 && Vector2.Distance(Sandbox.Self.hero.Position, this.Position) < 100f)
			{
				if (Sandbox.Self.hero.collisionBounds.Left < this.collisionBounds.Left)
				{
					if (!Sandbox.Self.PointCast(new Point(this.collisionBounds.Left - 25, this.collisionBounds.Bottom + 10)) || Sandbox.Self.PointCast(new Point(this.collisionBounds.Left - 25, this.collisionBounds.Bottom - 10)))
					{
						return;
					}
					this.animation.flip = SpriteEffects.None;
				}
				else
				{
					if (!Sandbox.Self.PointCast(new Point(this.collisionBounds.Right + 25, this.collisionBounds.Bottom + 10)) || Sandbox.Self.PointCast(new Point(this.collisionBounds.Right + 25, this.collisionBounds.Bottom - 10)))
					{
						return;
					}
					this.animation.flip = SpriteEffects.FlipHorizontally;
				}
				this.ChangeState("charging", true);
				this.attackDelayTimer = 120;
			}
		}
		public override void OnCollide(Object2D otherObject)
		{
			// A dying snake neither damages the hero nor passes collisions to the base class.
			if (this.currentState.name == "dying")
			{
				return;
			}
			if (otherObject is Hero)
			{
				this.DamageHero(2, otherObject as Hero);
			}
			base.OnCollide(otherObject);
		}
		public override bool Hurt(int damage, int invulTime = 0)
		{
			Rectangle collisionBounds = Sandbox.Self.hero.collisionBounds;
			// Without an explicit value, invulnerability lasts as long as the hurt clip.
			if (invulTime == 0)
			{
				invulTime = this.animation.animationList["hurt"].animationDuration;
			}
			// Hits land only while invulTime is exactly zero and the snake is not dying.
			if (this.invulTime == 0 && this.currentState.name != "dying")
			{
				this.invulTime = invulTime;
				this.HP -= damage;
				this.tintTimer = 10;
				SoundManager.PlaySceneSoundFX("Cobra Dano", false).setVolume(0.45f);
				if (!SoundManager.ChannellStopped(this._attackChannel))
				{
					this._attackChannel.stop();
				}
				if (this.HP > 0 && this.currentState.name != "hurt")
				{
					// Within 45 updates of the last hit, damage still applies but the snake does
					// not flinch again. This path also leaves flinchInvulTime unchanged.
					if (this.flinchInvulTime > 0)
					{
						return true;
					}
					this.ChangeState("hurt", true);
					// Knockback pushes away from the hero's centre, with speed 1 sideways and 3
					// upward.
					if (collisionBounds.Center.X > this.collisionBounds.Center.X)
					{
						this.Velocity.X = -1f;
						this.Velocity.Y = -3f;
					}
					else
					{
						this.Velocity.X = 1f;
						this.Velocity.Y = -3f;
					}
				}
				else if (this.HP <= 0 && this.currentState.name != "hurt")
				{
					// At zero HP the same knockback is applied, and UpdateHurt then turns it into
					// dying.
					this.ChangeState("hurt", true);
					if (collisionBounds.Center.X > this.collisionBounds.Center.X)
					{
						this.Velocity.X = -1f;
						this.Velocity.Y = -3f;
					}
					else
					{
						this.Velocity.X = 1f;
						this.Velocity.Y = -3f;
					}
				}
				this.flinchInvulTime = 45;
				return true;
			}
			return false;
		}
		public override void OnDestroy()
		{
			// Five coins burst from Position, each with a random sideways speed between -3 and 3
			// and a random upward speed.
			for (int i = 0; i < 5; i++)
			{
				Coin coin = new Coin(true, "")
				{
					Velocity = new Vector2(RNG.NextFloat(-3f, 3f), RNG.NextFloat(-1f, -2.5f)),
					Position = this.Position
				};
				Sandbox.Self.AddObject(coin);
			}
			base.OnDestroy();
		}
	}
}
