/*
 * A slime enemy that waits until the hero is within 640 units, then patrols at half speed, turning
 * at ledges and walls, and hurts the hero on contact. Hurt lowers HP, spawns glob particles, and
 * on a lethal hit throws the slime away from the hero into its hurt state; UpdateHurt then adds
 * one death animation and sets kill. A fireball hit replaces the slime with a FireSlime that
 * carries over its HP, position, direction, name and facing. Freezing replaces it with a pushable
 * ice box. In both cases NoDrop is set on the removed slime.
 */
using System;
using MelneTia.Core;
using MelneTia.Engine;
using MelneTia.Objects.GameObjects;
using MelneTia.Scenes;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
namespace MelneTia.Objects.Enemies
{
	internal class Slime : Enemy, IBurnable, MelneTia.Objects.Projectiles.IFreezable
	{
		/// <summary>
		/// Walking direction; UpdateWalk reads and flips it, and Burn copies it to the replacement
		/// FireSlime.
		/// </summary>
		private bool left;
		/// <summary>
		/// UpdateHurt keeps setting kill on each frame while its death condition holds, so this
		/// flag makes sure the DeathAnimation is added only once.
		/// </summary>
		private bool ded;
		public Slime() : base(null, new Animation(Loader.LoadTexture("Enemies/slime", Loader.ContentGroup.LEVEL)))
		{
			// All three animations use 64x64 frames from one sheet: idle on the row at y 0, walk
			// at y 64, and the single hurt frame at y 128.
			this.animation.AddAnimationC("idle", 64, 64, 8, 7, Animation.LoopType.InfiniteLoop, 0, 0, 0, 0, null);
			this.animation.AddAnimationC("walk", 64, 64, 8, 7, Animation.LoopType.InfiniteLoop, 0, 64, 0, 0, null);
			this.animation.AddAnimationC("hurt", 64, 64, 1, 32, Animation.LoopType.FixedLastFrame, 0, 128, 0, 0, null);
			this.AddState("idle", new Action(this.UpdateIdle));
			this.AddState("walk", new Action(this.UpdateWalk));
			this.AddState("hurt", new Action(this.UpdateHurt));
			this.HP = 6;
			SoundManager.CreateSound("Slime dano", "Content/Sound/Level 3/Slime dano.ogg", FMOD.MODE.LOOP_OFF | FMOD.MODE._2D);
			SoundManager.CreateSound("Slime morte", "Content/Sound/Level 3/Slime morte.ogg", FMOD.MODE.LOOP_OFF | FMOD.MODE._2D);
			SoundManager.CreateSound("Slime andando", "Content/Sound/Level 3/Slime andando.ogg", FMOD.MODE.LOOP_OFF | FMOD.MODE._2D);
			SoundManager.CreateSound("Slime congelando", "Content/Sound/Level 6/Slime congelando.ogg", FMOD.MODE.LOOP_OFF | FMOD.MODE._2D);
			this.ChangeState("idle", true);
		}
		public override void CalculateCollisionBounds()
		{
			if (this.currentState.name == "hurt")
			{
				// The hurt box has the same top-left corner as the normal box but is 24 high
				// instead of 36, so its bottom sits 12 pixels higher.
				this.collisionBounds = new Rectangle(this.Position.intX() - 15, this.Position.intY() - 5, 30, 24);
				return;
			}
			this.collisionBounds = new Rectangle(this.Position.intX() - 15, this.Position.intY() - 5, 30, 36);
		}
		private void UpdateIdle()
		{
			if (Vector2.Distance(Sandbox.Self.hero.Position, this.Position) < 640f)
			{
				this.ChangeState("walk", true);
			}
		}
		private void UpdateWalk()
		{
			// The step sound plays only on frames where the animation's time counter is exactly 2,
			// and only while the slime is on screen.
			if (this.animation.timeCounter == 2f && this.onScreen)
			{
				SoundManager.PlaySceneSoundFX("Slime andando", false).setVolume(0.5f);
			}
			// The sprite faces left unflipped, so moving right needs FlipHorizontally.
			if (this.left)
			{
				this.Velocity.X = -0.5f;
				this.animation.flip = SpriteEffects.None;
			}
			else
			{
				this.Velocity.X = 0.5f;
				this.animation.flip = SpriteEffects.FlipHorizontally;
			}
			if (this.left)
			{
				// Turning is skipped while the point under the centre or the point just ahead of
				// the leading foot is on a slope. Off slopes, the slime turns when the probe 7
				// pixels ahead and 2 below its feet finds no ground (a ledge), or when the probe 2
				// pixels ahead at mid-height hits something solid (a wall).
				if (!Sandbox.Self.PointCastSlope(new Point(this.collisionBounds.Center.X, this.collisionBounds.Bottom)) && !Sandbox.Self.PointCastSlope(new Point(this.collisionBounds.Left - 4, this.collisionBounds.Bottom - 2)))
				{
					if (!Sandbox.Self.PointCast(new Point(this.collisionBounds.Left - 7, this.collisionBounds.Bottom + 2)))
					{
						this.left = false;
					}
					if (Sandbox.Self.PointCast(new Point(this.collisionBounds.Left - 2, this.collisionBounds.Center.Y)))
					{
						this.left = false;
						return;
					}
				}
			}
			else if (!Sandbox.Self.PointCastSlope(new Point(this.collisionBounds.Center.X, this.collisionBounds.Bottom)) && !Sandbox.Self.PointCastSlope(new Point(this.collisionBounds.Right + 4, this.collisionBounds.Bottom - 2)))
			{
				if (!Sandbox.Self.PointCast(new Point(this.collisionBounds.Right + 7, this.collisionBounds.Bottom + 2)))
				{
					this.left = true;
				}
				if (Sandbox.Self.PointCast(new Point(this.collisionBounds.Right + 2, this.collisionBounds.Center.Y)))
				{
					this.left = true;
				}
			}
		}
		private void UpdateHurt()
		{
			// Only the horizontal drift is cancelled on landing, so the knockback arc set in Hurt
			// still plays out in the air.
			if (this.OnGround)
			{
				this.Velocity.X = 0f;
			}
			// A dead slime is removed as soon as either the hurt animation ends or it lands,
			// whichever comes first.
			if (this.HP <= 0 && (this.animation.currentAnimation.isFinished || this.OnGround))
			{
				if (!this.ded)
				{
					Sandbox.Self.AddObject(new DeathAnimation(this.Position, 1f, false));
					this.ded = true;
				}
				this.kill = true;
			}
			// A surviving slime goes back to walking only after it is on the ground and its
			// invulnerability has run out.
			if (this.OnGround && this.HP > 0 && this.invulTime <= 0)
			{
				this.ChangeState("walk", true);
			}
		}
		public override void OnCollide(Object2D otherObject)
		{
			// While in the hurt state, the slime neither damages the hero nor passes the collision
			// on to the base class.
			if (this.currentState.name == "hurt")
			{
				return;
			}
			if (otherObject is Hero)
			{
				base.DamageHero(2, otherObject as Hero);
			}
			base.OnCollide(otherObject);
		}
		private void AddParticles()
		{
			// Seven Glob objects are spawned at the slime's position, with arguments 1, 2, 3, 3,
			// 4, 4 and 4.
			Sandbox.Self.AddObject(new Glob(1, this.Position));
			Sandbox.Self.AddObject(new Glob(2, this.Position));
			Sandbox.Self.AddObject(new Glob(3, this.Position));
			Sandbox.Self.AddObject(new Glob(3, this.Position));
			Sandbox.Self.AddObject(new Glob(4, this.Position));
			Sandbox.Self.AddObject(new Glob(4, this.Position));
			Sandbox.Self.AddObject(new Glob(4, this.Position));
		}
		public override bool Hurt(int damage, int invulTime = 0)
		{
			// A slime already marked for removal, for example by Burn or Freeze, ignores further
			// hits.
			if (this.kill)
			{
				return false;
			}
			// The hero's bounds are read here so the knockback below can push the slime away from
			// the hero.
			Rectangle collisionBounds = Sandbox.Self.hero.collisionBounds;
			if (invulTime == 0)
			{
				// With no invulnerability time given, the length of the hurt animation is used.
				invulTime = (int)this.animation.animationList["hurt"].animationDuration;
			}
			// A hit lands only when no invulnerability time is left. Every landed hit applies
			// damage, tint and particles, even when it is not lethal.
			if (this.invulTime == 0 && this.currentState.name != "dying")
			{
				this.invulTime = invulTime;
				this.HP -= damage;
				this.tintTimer = 10;
				this.AddParticles();
				if (this.HP <= 0)
				{
					if (this.currentState.name != "hurt")
					{
						this.ChangeState("hurt", true);
						SoundManager.PlaySceneSoundFX("Slime morte", false).setVolume(1f);
						// The knockback goes away from the hero. Example: if the hero's centre is
						// to the right, velocity becomes (-1, -3), a small hop up and to the left.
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
				}
				else
				{
					SoundManager.PlaySceneSoundFX("Slime dano", false).setVolume(1f);
				}
				this.flinchInvulTime = 120;
				return true;
			}
			return false;
		}
		public void Burn(MelneTia.Objects.Projectiles.HeroFireball fireball)
		{
			// A fireball does nothing while the slime is still invulnerable from an earlier hit.
			if (this.invulTime > 0)
			{
				return;
			}
			// NoDrop is set before the copy below, so the FireSlime also inherits NoDrop = true.
			this.NoDrop = true;
			this.kill = true;
			FireSlime fireSlime = new FireSlime();
			fireSlime.HP = this.HP;
			fireSlime.Position = this.Position;
			fireSlime.left = this.left;
			fireSlime.NoDrop = this.NoDrop;
			fireSlime.name = this.name;
			fireSlime.animation.flip = this.animation.flip;
			Sandbox.Self.AddObject(fireSlime);
		}
		public void Freeze()
		{
			if (this.kill)
			{
				return;
			}
			this.NoDrop = true;
			this.kill = true;
			SoundManager.PlaySceneSoundFX("Slime congelando", false);
			// The ice box gets the slime's position, facing and name, so it appears exactly where
			// the slime stood.
			Sandbox.Self.AddObject(new PushableIceBox(true, this.Position)
			{
				Position = this.Position,
				effect = this.animation.flip,
				name = this.name
			});
		}
		public bool GetBurnHurtImmunity(MelneTia.Objects.Projectiles.HeroFireball fireball)
		{
			// Returns true for every fireball; the slime's reaction to fire is the conversion in
			// Burn.
			return true;
		}
	}
}
