/*
 * A snake enemy with two looks. The armored flag picks the yellow texture, a taller hurt frame and
 * 5 HP; in world 11 the texture gets a beach prefix and HP is also 5. The snake idles until the
 * hero is within 640 units, then walks. While walking it turns at ledges, walls, when stuck, or
 * outside minX..maxX if it is not a wanderer. When the hero comes within 100 units and the landing
 * spot checks pass, it winds up for 45 frames, then lunges at 2.5 speed and drops into recover at
 * ledges or walls. Hurt stops the wind-up sound, lowers HP, switches to hurt or dying and knocks
 * the snake back; dying fades it out before removal.
 */
using System;
using MelneTia.Core;
using MelneTia.Engine;
using MelneTia.Engine.Music.ScriptedEvents;
using MelneTia.Engine.Tilemap;
using MelneTia.Objects.GameObjects;
using MelneTia.Objects.Projectiles;
using MelneTia.Scenes;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
namespace MelneTia.Objects.Enemies
{
	internal class Snake : Enemy
	{
		/// <summary>
		/// Walking direction, flipped by the ledge, wall, stuck and bound checks in UpdateWalk.
		/// </summary>
		private bool left;
		private float minX;
		private float maxX;
		/// <summary>
		/// Frames left before the next lunge is allowed. It counts down only in UpdateWalk and is
		/// reset to 120 after each lunge starts.
		/// </summary>
		private int attackDelayTimer;
		private int chargeMeleeAttackTimer;
		private int counter;
		private bool wanderer;
		private int stuckCounter;
		private float lastPosX;
		/// <summary>
		/// Kept so that Hurt can stop the wind-up sound if the snake is hit mid-charge.
		/// </summary>
		private FMOD.Channel attackFxChannel;
		public Snake(int minX, int maxX, string onDeathSwitch, string onDamageSwitch, bool armored = false) : base(armored ? Loader.LoadTexture("Enemies/yellow_snake", Loader.ContentGroup.LEVEL) : Loader.LoadTexture(Snake.GetPrefix() + "snake", Loader.ContentGroup.LEVEL), null)
		{
			this.animation = new Animation(this.texture);
			this.animation.AddAnimationC("idle", 64, 64, 1, 32, Animation.LoopType.FixedLastFrame, 0, 0, 0, 0, null);
			this.animation.AddAnimationC("walk", 64, 64, 6, 6, Animation.LoopType.InfiniteLoop, 0, 0, 0, 0, null);
			if (armored)
			{
				this.animation.AddAnimationC("attack", 64, 70, 6, 8, Animation.LoopType.FixedLastFrame, 320, 64, 0, 3, null);
				this.animation.AddAnimationC("hurt", 74, 68, new int[2], 32, Animation.LoopType.FixedLastFrame, 0, 134, 0, 0, null);
				this.animation.AddAnimationC("dying", 74, 68, 1, 32, Animation.LoopType.FixedLastFrame, 0, 134, 0, 0, null);
				this.animation.AddAnimationC("recover", 74, 68, new int[]
				{
					1,
					1
				}, 8, Animation.LoopType.FixedLastFrame, 0, 134, 0, -2, null);
				this.animation.AddAnimationC("chargingMelee", 64, 70, 5, 8, Animation.LoopType.FixedLastFrame, 0, 64, 0, 3, null);
			}
			else
			{
				this.animation.AddAnimationC("attack", 64, 64, 6, 8, Animation.LoopType.FixedLastFrame, 320, 64, 0, 0, null);
				this.animation.AddAnimationC("hurt", 64, 64, new int[2], 32, Animation.LoopType.FixedLastFrame, 0, 128, 0, 0, null);
				this.animation.AddAnimationC("dying", 64, 64, 1, 32, Animation.LoopType.FixedLastFrame, 0, 128, 0, 0, null);
				this.animation.AddAnimationC("recover", 64, 64, new int[2], 4, Animation.LoopType.FixedLastFrame, 64, 128, 0, 0, null);
				this.animation.AddAnimationC("chargingMelee", 64, 64, 5, 8, Animation.LoopType.FixedLastFrame, 0, 64, 0, 0, null);
			}
			this.AddState("idle", new Action(this.UpdateIdle));
			this.AddState("walk", new Action(this.UpdateWalk));
			this.AddState("attack", new Action(this.UpdateAttack));
			this.AddState("hurt", new Action(this.UpdateHurt));
			this.AddState("dying", new Action(this.UpdateDying));
			this.AddState("charging", new Action(this.UpdateCharging));
			this.AddState("chargingMelee", new Action(this.UpdateChargeMelee));
			this.AddState("recover", new Action(this.UpdateRecover));
			this.ChangeState("idle", true);
			if (armored)
			{
				this.HP = 5;
			}
			else
			{
				this.HP = 3;
			}
			// In world 11 the HP is 5 whatever the armored flag says.
			if (Sandbox.Self.nextWorld == 11)
			{
				this.HP = 5;
			}
			this.Offset = new Rectangle(25, 30, -50, -30);
			this.onDeathSwitch = onDeathSwitch;
			this.onDamageSwitch = onDamageSwitch;
			this.chargeMeleeAttackTimer = 0;
			this.wanderer = true;
			this.damageTint = Color.GhostWhite;
			this.averageGoldDrop = 5f;
			SoundManager.CreateSound("snakeJump", "Content/Sound/Level 1/GreenSnake_attack.ogg", FMOD.MODE.LOOP_OFF | FMOD.MODE._2D);
			SoundManager.CreateSound("Cobra Dano Amarela", armored ? "Content/Sound/Level 1/YellowSnake_damage.ogg" : "Content/Sound/Level 1/Cobra Dano.ogg", FMOD.MODE.LOOP_OFF | FMOD.MODE._2D);
			// Snakes do not collide with one another.
			this.ignoreCollisionWith.Add(typeof(Snake));
		}
		/// <summary>
		/// Static because it is called inside the base constructor call, where instance members are
		/// not yet usable.
		/// </summary>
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
			if (Vector2.Distance(Sandbox.Self.hero.Position, this.Position) < 640f)
			{
				this.ChangeState("walk", true);
			}
		}
		private void UpdateRecover()
		{
			// The snake holds still until the recover animation finishes, then walks again if it
			// is still alive.
			this.Velocity.X = 0f;
			if (this.animation.currentAnimation.isFinished && this.HP > 0)
			{
				this.ChangeState("walk", true);
			}
		}
		private void UpdateCharging()
		{
			this.Velocity.X = 0f;
			if (this.animation.currentAnimation.isFinished)
			{
				this.ChangeState("walk", true);
			}
			// The counter is never reset here, so the projectile is launched only on the frame
			// where it reaches exactly 10. It moves 3 pixels per frame toward the facing side,
			// starts 4 pixels below the snake, and ignores objects of the snake's own type.
			this.counter++;
			if (this.counter == 10)
			{
				AnimatedProjectile fball = new AnimatedProjectile(Loader.LoadTexture("Enemies/fireball", Loader.ContentGroup.LEVEL), new Vector2((float)((this.animation.flip == SpriteEffects.FlipHorizontally) ? 3 : -3), 0f), 1, new Point(6, 6));
				fball.Position = new Vector2(this.Position.X, this.Position.Y + 4f);
				fball.animation.AddAnimationC("default", 64, 64, 6, 8, Animation.LoopType.InfiniteLoop, 0, 64, 0, 0, null);
				fball.animation.AddAnimationC("explode", 64, 64, 10, 2, Animation.LoopType.LoopOnce, 0, 128, 0, 0, delegate
				{
					fball.kill = true;
				});
				fball.OnDetonate = delegate
				{
					fball.animation.SetAnimation("explode", false);
					fball.velocity = Vector2.Zero;
					fball.active = false;
				};
				fball.animation.SetAnimation("default", false);
				fball.ignoredTypes.Add(base.GetType());
				Sandbox.Self.AddObject(fball);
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
			// Non-wanderers just bounce between minX and maxX. Wanderers skip all turning checks
			// while airborne.
			if (!this.wanderer)
			{
				if (this.Position.X < this.minX)
				{
					this.left = false;
				}
				if (this.Position.X > this.maxX)
				{
					this.left = true;
				}
			}
			else if (!this.OnGround)
			{
				return;
			}
			else
			{
				if (this.left)
				{
					// If a 24-pixel line straight down from the leading bottom corner finds no
					// ground, there is a ledge ahead, so the snake turns.
					if (!Sandbox.Self.LineCast(new Vector2((float)this.collisionBounds.Left, (float)this.collisionBounds.Bottom), new Vector2((float)this.collisionBounds.Left, (float)(this.collisionBounds.Bottom + 24)), 4))
					{
						this.left = false;
					}
					bool flag;
					// The snake turns only when the probe 4 pixels ahead at mid-height hits
					// something and the out flag comes back false.
					if (Sandbox.Self.PointCast(new Point(this.collisionBounds.Left - 4, this.collisionBounds.Center.Y), out flag) && !flag)
					{
						this.left = false;
					}
				}
				else
				{
					if (!Sandbox.Self.LineCast(new Vector2((float)this.collisionBounds.Right, (float)this.collisionBounds.Bottom), new Vector2((float)this.collisionBounds.Right, (float)(this.collisionBounds.Bottom + 24)), 4))
					{
						this.left = true;
					}
					bool flag;
					if (Sandbox.Self.PointCast(new Point(this.collisionBounds.Right + 4, this.collisionBounds.Center.Y), out flag) && !flag)
					{
						this.left = true;
					}
				}
				// Position X is compared as an integer. Example: 100.2 then 100.7 both give 100
				// and count as no progress, so five such frames in a row reverse the snake.
				if ((int)this.lastPosX == (int)this.Position.X)
				{
					this.stuckCounter++;
					if (this.stuckCounter >= 5)
					{
						this.left = !this.left;
						this.stuckCounter = 0;
					}
				}
				else
				{
					this.stuckCounter = 0;
				}
				this.lastPosX = this.Position.X;
			}
			if (this.attackDelayTimer > 0)
			{
				this.attackDelayTimer--;
			}
			// A lunge needs the delay to be zero and the hero within 100 units. The snake faces
			// whichever side the hero's left edge is on.
			if (this.attackDelayTimer == 0 && Vector2.Distance(Sandbox.Self.hero.Position, this.Position) < 100f)
			{
				if (Sandbox.Self.hero.collisionBounds.Left < this.collisionBounds.Left)
				{
					// The lunge is aborted for this frame unless there is ground 25 pixels ahead
					// and 10 below the feet, and no obstacle 25 pixels ahead and 10 above the
					// feet. The delay stays at zero, so the check repeats on the next frame.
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
				this.ChangeState("chargingMelee", true);
				this.chargeMeleeAttackTimer = 0;
				this.attackDelayTimer = 120;
			}
		}
		private void UpdateChargeMelee()
		{
			// The sound starts on the first frame of the wind-up only, because the timer is zero
			// only there.
			if (this.chargeMeleeAttackTimer == 0)
			{
				this.attackFxChannel = SoundManager.PlaySound("snakeJump", false, ChannelGroupManager.SceneFX);
				this.attackFxChannel.setVolume(0.6f);
			}
			this.chargeMeleeAttackTimer++;
			// For the first 44 frames the snake stands still. On the 45th it switches to attack
			// and lunges at 2.5 in the facing direction.
			if (this.chargeMeleeAttackTimer < 45)
			{
				this.Velocity.X = 0f;
				return;
			}
			this.ChangeState("attack", true);
			this.animation.drawColor = Color.White;
			if (this.animation.flip == SpriteEffects.None)
			{
				this.Velocity.X = -2.5f;
				return;
			}
			if (this.animation.flip == SpriteEffects.FlipHorizontally)
			{
				this.Velocity.X = 2.5f;
				return;
			}
		}
		private void UpdateAttack()
		{
			bool flag = false;
			bool flag2 = false;
			// The probes sit just outside each bottom corner. Because of the ||, a hit on the left
			// probe stops the right probe from running, so flag2 stays false. A hit with both
			// flags false counts as a wall and ends the lunge in recover.
			if (Sandbox.Self.PointCast(new Point(this.collisionBounds.Left - 2, this.collisionBounds.Bottom - 1), out flag) || Sandbox.Self.PointCast(new Point(this.collisionBounds.Right + 2, this.collisionBounds.Bottom - 1), out flag2))
			{
				if (!flag && !flag2)
				{
					this.Velocity.X = 0f;
					this.ChangeState("recover", true);
				}
			}
			// When the attack animation ends, the snake returns to walking, unless a later check
			// in this frame moves it to recover.
			if (this.animation.currentAnimation.isFinished)
			{
				this.ChangeState("walk", true);
			}
			// A lunge that runs out of ground 10 pixels below its leading bottom corner stops in
			// recover instead of carrying the snake off the edge.
			if (this.Velocity.X > 0f && !Sandbox.Self.PointCast(new Point(this.collisionBounds.Right, this.collisionBounds.Bottom + 10)) && !flag && !flag2)
			{
				this.ChangeState("recover", true);
				return;
			}
			if (this.Velocity.X < 0f && !Sandbox.Self.PointCast(new Point(this.collisionBounds.Left, this.collisionBounds.Bottom + 10)) && !flag && !flag2)
			{
				this.ChangeState("recover", true);
			}
		}
		private void UpdateHurt()
		{
			// A dead snake leaves this state as soon as either the hurt animation ends or it
			// lands. It adds a death animation, shakes the camera and fades out in dying.
			if (this.HP <= 0 && (this.animation.currentAnimation.isFinished || this.OnGround))
			{
				Sandbox.Self.AddObject(new DeathAnimation(this.Position, 1f, false));
				Sandbox.Self.cameraManager.ShakeCamera(4, 2f, false, false);
				this.ChangeState("dying", true);
			}
			// A surviving snake goes through recover once it lands.
			if (this.OnGround && this.HP > 0)
			{
				this.ChangeState("recover", true);
			}
		}
		private void UpdateDying()
		{
			this.Velocity.X = 0f;
			this.Velocity.Y = 0f;
			// Alpha drops by 0.1 each frame. Starting from 1, that reaches zero after about ten
			// frames, when a second death animation is added and the snake is removed.
			this.animation.alpha -= 0.1f;
			if (this.animation.alpha <= 0f)
			{
				Sandbox.Self.AddObject(new DeathAnimation(this.Position, 1f, false));
				this.kill = true;
			}
		}
		public override void OnCollide(Object2D otherObject)
		{
			// A dying snake no longer damages the hero on contact.
			if (this.currentState.name == "dying")
			{
				return;
			}
			if (otherObject is Hero)
			{
				// When the contact actually damages the hero, CanRecieveAchievement is cleared.
				bool flag = base.DamageHero(2, otherObject as Hero);
				if (flag)
				{
					ReiCobraBoss.CanRecieveAchievement = false;
				}
			}
			base.OnCollide(otherObject);
		}
		public override bool Hurt(int damage, int invulTime = 0)
		{
			if (this.invulTime > 0 || this.currentState.name == "dying")
			{
				return false;
			}
			Rectangle collisionBounds = Sandbox.Self.hero.collisionBounds;
			// If the wind-up sound is still playing, it is stopped and its handle released so it
			// does not carry on past the hit.
			if (this.attackFxChannel.hasHandle())
			{
				bool flag = false;
				this.attackFxChannel.isPlaying(out flag);
				if (flag)
				{
					this.attackFxChannel.stop();
					this.attackFxChannel.clearHandle();
				}
			}
			if (invulTime == 0)
			{
				invulTime = (int)this.animation.animationList["hurt"].animationDuration;
			}
			this.invulTime = invulTime;
			SoundManager.PlaySceneSoundFX("Cobra Dano Amarela", false).setVolume(0.6f);
			this.HP -= damage;
			this.tintTimer = 10;
			if (this.HP > 0)
			{
				this.ChangeState("hurt", true);
			}
			else
			{
				this.ChangeState("dying", true);
				// Zeroing flinchInvulTime on a lethal hit makes sure the knockback below always
				// applies to a killing blow.
				this.flinchInvulTime = 0;
			}
			// Knockback (1 unit sideways away from the hero, 3 up) is applied only when
			// flinchInvulTime is zero or less, and it then sets flinchInvulTime to 120. Non-lethal
			// hits taken while it is still positive change state but do not knock the snake back.
			if (this.flinchInvulTime <= 0)
			{
				this.Velocity.X = ((collisionBounds.Center.X > this.collisionBounds.Center.X) ? -1f : 1f);
				this.Velocity.Y = -3f;
				this.flinchInvulTime = 120;
			}
			return true;
		}
		/// <summary>
		/// Sends the snake straight into its fade-out without changing HP or adding the hurt-time
		/// death animation.
		/// </summary>
		public void Kill()
		{
			this.ChangeState("dying", true);
			this.flinchInvulTime = 0;
		}
		public override string CalculateDrops()
		{
			// On stage 1 of world 1, until the EventmoedaDeOuro switch is set, a kill always drops
			// a falling Coin, notifies MoedaDeOuroEvent and skips the normal drop roll.
			if (Sandbox.Self.currentStage == 1 && Sandbox.Self.currentWorld == 1 && !SwitchManager.local.GetSwitch("EventmoedaDeOuro").value)
			{
				Coin coin = new Coin(true, "");
				coin.Velocity = new Vector2(0f, 2f);
				coin.Position = this.Position;
				Sandbox.Self.AddObject(coin);
				MoedaDeOuroEvent.KilledSnake();
				return "Gold";
			}
			string text = base.CalculateDrops();
			// A heart drop from the normal roll is reported to TripasCoracao.
			if (text == "Heart")
			{
				TripasCoracao.Droppedheart();
			}
			return text;
		}
		public override void Draw(SpriteBatch spriteBatch)
		{
			// In debug mode, the probe points used for the facing side's lunge and ledge checks
			// are drawn in red.
			if (HeroGame.DrawDebug)
			{
				if (this.animation.flip == SpriteEffects.FlipHorizontally)
				{
					spriteBatch.DrawRectangle(new Point(this.collisionBounds.Right + 25, this.collisionBounds.Bottom + 10).ToRectangle(), Color.Red);
					spriteBatch.DrawRectangle(new Point(this.collisionBounds.Right + 25, this.collisionBounds.Bottom - 10).ToRectangle(), Color.Red);
					spriteBatch.DrawRectangle(new Point(this.collisionBounds.Right, this.collisionBounds.Bottom + 10).ToRectangle(), Color.Red);
				}
				else if (this.animation.flip == SpriteEffects.None)
				{
					spriteBatch.DrawRectangle(new Point(this.collisionBounds.Left - 25, this.collisionBounds.Bottom + 10).ToRectangle(), Color.Red);
					spriteBatch.DrawRectangle(new Point(this.collisionBounds.Left - 25, this.collisionBounds.Bottom - 10).ToRectangle(), Color.Red);
					spriteBatch.DrawRectangle(new Point(this.collisionBounds.Left, this.collisionBounds.Bottom + 10).ToRectangle(), Color.Red);
				}
			}
			base.Draw(spriteBatch);
		}
	}
}
