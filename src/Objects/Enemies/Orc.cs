/*
 * A melee enemy that waits in "idle" until the hero is within 240 units, or 400 once it is
 * damaged. Both walk states then run UpdateWalk, which keeps the hero between 64 and 160 units
 * away and checks the floor under its feet. At 64 to 70 units it starts a timed smash, and
 * UpdateAttack builds the smash hit boxes from its own tick count. "hurt" is entered only when HP
 * reaches zero, and it removes the orc when its animation ends.
 */
using MelneTia.Core;
using MelneTia.Engine.Tilemap;
using MelneTia.Objects;
using MelneTia.Scenes;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;

namespace MelneTia.Objects.Enemies
{
	internal class Orc : Enemy
	{
		private int attackDelay;

		private int counter;

		private int retreatCounter;

		private int advanceCounter;

		private Rectangle attackBounds;

		public Orc() : base(null, new Animation(Loader.LoadTexture("Enemies/orc", Loader.ContentGroup.LEVEL)))
		{
			animation.AddAnimationC("idle", 88, 74, 6, 6, Animation.LoopType.InfiniteLoop, 0, 0, 0, 0, null);
			animation.AddAnimationC("walk_forward", 88, 74, 8, 6, Animation.LoopType.InfiniteLoop, 0, 74, 0, 0, null);
			animation.AddAnimationC("walk_backward", 88, 74, 8, 6, Animation.LoopType.InfiniteLoop, 0, 148, 0, 0, null);
			// The attack uses larger 124x86 frames. Frames 6 and 7 repeat four times as a wind-up
			// before the swing.
			animation.AddAnimationC("attack", 124, 86, new int[]
			{
				0,
				1,
				2,
				2,
				3,
				4,
				4,
				5,
				6,
				7,
				6,
				7,
				6,
				7,
				6,
				7,
				8,
				9,
				10,
				11,
				12
			}, 3, Animation.LoopType.FixedLastFrame, 0, 222, 0, -6, null);
			animation.AddAnimationC("hurt", 88, 74, 1, 26, Animation.LoopType.FixedLastFrame, 0, 308, 0, 0, null);
			AddState("idle", new Action(UpdateIdle));
			AddState("hurt", new Action(UpdateHurt));
			AddState("attack", new Action(this.UpdateAttack));
			AddState("walk_forward", new Action(this.UpdateWalk));
			AddState("walk_backward", new Action(this.UpdateWalk));
			HP = 8;
			SoundManager.CreateSound("Orc ataque", "Content/Sound/Level 7/Orc ataque.ogg", FMOD.MODE.LOOP_OFF | FMOD.MODE._2D);
			SoundManager.CreateSound("Orc impacto", "Content/Sound/Level 7/Orc impacto.ogg", FMOD.MODE.LOOP_OFF | FMOD.MODE._2D);
			SoundManager.CreateSound("Orc morte", "Content/Sound/Level 7/Orc morte.ogg", FMOD.MODE.LOOP_OFF | FMOD.MODE._2D);
			ChangeState("idle", true);
		}

		public override void CalculateCollisionBounds()
		{
			this.collisionBounds = new Rectangle(Position.intX() - 20, Position.intY() - 27, 40, 64);
		}

		private void UpdateIdle()
		{
			Velocity.X = 0f;
			// Full health is 8, so HP < 8 means it has been hit, which widens its notice range to
			// 400.
			if (Vector2.Distance(Sandbox.Self.hero.Position, Position) < 240f || (HP < 8 && Vector2.Distance(Sandbox.Self.hero.Position, Position) < 400f))
			{
				ChangeState("walk_forward", true);
			}
		}

		private void UpdateWalk()
		{
			if (attackDelay > 0)
			{
				attackDelay--;
			}
			float num = Vector2.Distance(Sandbox.Self.hero.Position, Position);
			// It gives up at 270 units when unhurt, or 540 when hurt.
			if ((num > 270f && HP >= 8) || num > 540f)
			{
				ChangeState("idle", true);
				return;
			}
			// A 24-unit dead zone stops the facing from flipping while the hero is almost straight
			// above.
			if (Sandbox.Self.hero.Position.X > Position.X + 24f)
			{
				animation.flip = SpriteEffects.FlipHorizontally;
			}
			if (Sandbox.Self.hero.Position.X < Position.X - 24f)
			{
				animation.flip = SpriteEffects.None;
			}
			if (currentState.name == "walk_forward")
			{
				if (advanceCounter > 0)
				{
					advanceCounter--;
				}
				Velocity.X = (float)((animation.flip == SpriteEffects.FlipHorizontally) ? 1 : -1);
				Point point;
				Point point2;
				// point is the probe just below and beyond the foot ahead, and point2 the one
				// behind.
				if (animation.flip == SpriteEffects.FlipHorizontally)
				{
					point = new Point(collisionBounds.Right + 2, collisionBounds.Bottom + 2);
					point2 = new Point(collisionBounds.Left - 2, collisionBounds.Bottom + 2);
				}
				else
				{
					point2 = new Point(collisionBounds.Right + 2, collisionBounds.Bottom + 2);
					point = new Point(collisionBounds.Left - 2, collisionBounds.Bottom + 2);
				}
				bool flag;
				// If the probe ahead finds nothing, or the flag comes back set, the orc backs off
				// for 90 ticks instead of walking on.
				if (!Sandbox.Self.PointCast(point, out flag) | flag)
				{
					retreatCounter = 90;
					advanceCounter = 0;
					ChangeState("walk_backward", true);
				}
			}
			else
			{
				Velocity.X = (float)((animation.flip == SpriteEffects.FlipHorizontally) ? -1 : 1);
				if (retreatCounter > 0)
				{
					retreatCounter--;
				}
				Point point3;
				Point point4;
				if (animation.flip == SpriteEffects.FlipHorizontally)
				{
					point3 = new Point(collisionBounds.Right + 2, collisionBounds.Bottom + 2);
					point4 = new Point(collisionBounds.Left - 2, collisionBounds.Bottom + 2);
				}
				else
				{
					point4 = new Point(collisionBounds.Right + 2, collisionBounds.Bottom + 2);
					point3 = new Point(collisionBounds.Left - 2, collisionBounds.Bottom + 2);
				}
				bool flag2;
				// When retreating it probes behind itself, and on the same condition it turns to
				// advance for 90 ticks.
				if (!Sandbox.Self.PointCast(point4, out flag2) || flag2)
				{
					retreatCounter = 0;
					advanceCounter = 90;
					ChangeState("walk_forward", true);
				}
			}
			// These distance checks run after the probe checks, so in a single tick the last
			// ChangeState wins. Too close makes it back off unless an advance is forced; too far
			// makes it advance unless a retreat is forced.
			if (num < 64f && advanceCounter <= 0)
			{
				ChangeState("walk_backward", true);
			}
			if (num > 160f && retreatCounter <= 0)
			{
				ChangeState("walk_forward", true);
			}
			// attackDelay counts down only while walking, so the 150-tick cooldown stops during
			// the attack. The counter starts at -12, so the later tick numbers in UpdateAttack
			// come 12 ticks after the smash begins.
			if (num.Between(64f, 70f) && attackDelay <= 0)
			{
				attackDelay = 150;
				counter = -12;
				ChangeState("attack", true);
			}
		}

		public override bool Hurt(int damage, int invulTime = 0)
		{
			if (this.invulTime > 0)
			{
				return false;
			}
			this.invulTime = invulTime;
			HP -= damage;
			tintTimer = 10;
			// Only a lethal hit changes state: "hurt" works as the death state. Lighter hits only
			// tint the orc and pass to base.Hurt.
			if (HP <= 0 && currentState.name != "hurt")
			{
				ChangeState("hurt", true);
				SoundManager.PlaySceneSoundFX("Orc morte").setVolume(0.75f);
			}
			return base.Hurt(damage, invulTime);
		}

		public override void OnCollide(Object2D otherObject)
		{
			// Touching the orc costs the hero 2.
			if (otherObject is Hero)
			{
				(otherObject as Hero).Hurt(2, collisionBounds);
			}
			base.OnCollide(otherObject);
		}

		public override void Update(GameTime gameTime)
		{
			base.Update(gameTime);
		}

		private void UpdateAttack()
		{
			// Finishing the animation resets to idle, but the rest of this method still runs for
			// this tick.
			if (animation.currentAnimation.isFinished)
			{
				attackBounds = Rectangle.Empty;
				ChangeState("idle");
			}
			if (onScreen)
			{
				if (animation.timeCounter == 27f)
				{
					SoundManager.PlaySceneSoundFX("Orc ataque").setVolume(0.6f);
				}
				if (animation.timeCounter == 40f)
				{
					SoundManager.PlaySceneSoundFX("Orc impacto").setVolume(0.6f);
				}
			}
			this.counter++;
			// The camera shakes on tick 40, 52 ticks after the attack starts.
			if (counter == 40)
			{
				Sandbox.Self.cameraManager.ShakeCamera(18, 2f);
			}
			// On ticks 36 to 48 a tall 66x56 box reaches out on the facing side, and on 49 to 66 a
			// low 66x24 box. NormalizeRectangle turns the negative width into a box left of
			// Position.
			if (this.counter >= 36 && this.counter <= 48)
			{
				attackBounds = new Rectangle(Position.intX(), Position.intY() - 14, (animation.flip == SpriteEffects.FlipHorizontally) ? 66 : -66, 56).NormalizeRectangle();
			}
			else if (this.counter > 48 && this.counter <= 66)
			{
				attackBounds = new Rectangle(Position.intX(), Position.intY() + 12, (animation.flip == SpriteEffects.FlipHorizontally) ? 66 : -66, 24).NormalizeRectangle();
			}
			else
			{
				attackBounds = Rectangle.Empty;
			}
			if (!attackBounds.IsEmpty && attackBounds.Intersects(Sandbox.Self.hero.collisionBounds))
			{
				Sandbox.Self.hero.Hurt(4, attackBounds);
			}
			// The orc stands still for the whole attack.
			Velocity.X = 0f;
		}

		private void UpdateHurt()
		{
			Velocity.X = 0f;
			if (animation.currentAnimation.isFinished)
			{
				kill = true;
				Sandbox.Self.AddObject(new DeathAnimation(Position));
			}
		}

		public override void Draw(SpriteBatch spriteBatch)
		{
			base.Draw(spriteBatch);
		}
	}
}
