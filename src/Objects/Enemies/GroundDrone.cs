/*
 * A walking drone that closes in on the hero horizontally, stops once inside its shooting range,
 * and fires one projectile during the shoot animation before walking again. The type number picks
 * the texture, the speed and range values, and whether fireballs hurt it. It is also a light
 * source whose light turns red once HP reaches zero. It is removed through the hurt state, which
 * spawns a death effect when its clip ends.
 */
using MelneTia.Core;
using MelneTia.Engine.Core.Objects;
using MelneTia.Objects.GameObjects;
using MelneTia.Objects.Projectiles;
using MelneTia.Scenes;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Penumbra;
using System;
namespace MelneTia.Objects.Enemies
{
	internal class GroundDrone : Enemy, IBurnable, ILightSource
	{
		private int droneType;
		private float moveSpeed;
		private float shootRange;
		private bool shot;
		/// <summary>
		/// Counts down only while walking; a new shot waits until it reaches zero.
		/// </summary>
		private int shootCooldown;
		private PointLight light = new PointLight();
		public GroundDrone(int type, Vector2 pos) : base(null, new Animation(Loader.LoadTexture("Enemies/bossAlien/drones/ground_drone" + type, Loader.ContentGroup.LEVEL)))
		{
			this.droneType = type;
			this.Position = pos;
			this.animation.AddAnimationC("walk", 48, 48, 4, 6, Animation.LoopType.InfiniteLoop, 0, 0, 0, 0, null);
			this.animation.AddAnimationC("shoot", 48, 48, 14, 6, Animation.LoopType.FixedLastFrame, 0, 48, 0, 0, null);
			this.animation.AddAnimationC("hurt", 48, 48, 1, 36, Animation.LoopType.FixedLastFrame, 0, 96, 0, 0, null);
			this.AddState("walk", new Action(this.UpdateWalk));
			this.AddState("shoot", new Action(this.UpdateShoot));
			this.AddState("hurt", new Action(this.UpdateHurt));
			this.ChangeState("walk", true);
			this.ApplyGravity = true;
			this.collidesWithSolid = true;
			// Any type other than 1, 2 or 3 keeps moveSpeed and shootRange at zero.
			switch (type)
			{
			case 1:
				this.moveSpeed = 1.25f;
				this.shootRange = 120f;
				break;
			case 2:
				this.moveSpeed = 2.25f;
				this.shootRange = 120f;
				break;
			case 3:
				this.moveSpeed = 2.25f;
				this.shootRange = 240f;
				break;
			}
			this.HP = 6;
			this.goldDropChance = 0f;
			this.healthDropChance = 0.2f;
			this.ignoreCollisionWith.Add(typeof(DoorBeam));
		}
		public override void Update(GameTime gameTime)
		{
			this.UpdateLight();
			base.Update(gameTime);
		}
		private void UpdateWalk()
		{
			// Only horizontal distance matters; the drone steps toward the hero on each update
			// until it is inside shootRange.
			if (MathHelper.Distance(this.Position.X, Sandbox.Self.hero.Position.X) >= this.shootRange)
			{
				if (Sandbox.Self.hero.Position.X < this.Position.X)
				{
					this.Position.X = this.Position.X - this.moveSpeed;
					this.animation.flip = SpriteEffects.None;
				}
				else
				{
					this.Position.X = this.Position.X + this.moveSpeed;
					this.animation.flip = SpriteEffects.FlipHorizontally;
				}
			}
			if (this.shootCooldown > 0)
			{
				this.shootCooldown--;
			}
			// Resetting shot here lets UpdateShoot fire exactly one projectile in this shoot
			// state. The next cooldown is drawn between 45 and 90 updates.
			if (MathHelper.Distance(this.Position.X, Sandbox.Self.hero.Position.X) <= this.shootRange && this.shootCooldown <= 0)
			{
				this.shot = false;
				this.ChangeState("shoot", true);
				this.shootCooldown = RNG.NextInt(45, 90);
			}
		}
		public override void OnCollide(Object2D otherObject)
		{
			if (otherObject is Hero)
			{
				(otherObject as Hero).Hurt(2, this.collisionBounds, true, false, 1f, "", false, false);
			}
			base.OnCollide(otherObject);
		}
		private void UpdateShoot()
		{
			if (this.animation.currentAnimation.isFinished)
			{
				this.ChangeState("walk", true);
			}
			// Fires once the animation passes frame 8. Projectile speed is twice moveSpeed, so
			// type 1 shoots at 2.5 and types 2 and 3 at 4.5. The shot spawns 12 pixels ahead on
			// the facing side.
			if (this.animation.currentFrame > 8 && !this.shot)
			{
				this.shot = true;
				Vector2 velocity = new Vector2((this.animation.flip == SpriteEffects.None) ? -this.moveSpeed * 2f : this.moveSpeed * 2f, 0f);
				DroneProjectile projectile = new DroneProjectile(velocity)
				{
					Position = this.Position + new Vector2((float)((this.animation.flip == SpriteEffects.None) ? -12 : 12), 0f)
				};
				Sandbox.Self.AddObject(projectile);
			}
		}
		private void UpdateHurt()
		{
			if (this.animation.currentAnimation.isFinished)
			{
				this.kill = true;
				Sandbox.Self.AddObject(new DeathAnimation(this.Position, 1f, false));
			}
		}
		public override bool Hurt(int damage, int invulTime = 0)
		{
			if (this.invulTime > 0)
			{
				return false;
			}
			// Hits are ignored while invulTime is above zero; each accepted hit starts a new
			// window from the caller's invulTime.
			this.invulTime = invulTime;
			this.HP -= damage;
			this.tintTimer = 10;
			if (this.HP <= 0)
			{
				// The hurt state removes the drone and spawns the death effect when its clip
				// finishes.
				this.ChangeState("hurt", true);
			}
			return base.Hurt(damage, invulTime);
		}
		public override void CalculateCollisionBounds()
		{
			// A 40 by 30 box centred horizontally, its top 6 pixels above Position.
			this.collisionBounds = new Rectangle(this.Position.intX() - 20, this.Position.intY() + 4 - 10, 40, 30);
		}
		public void Burn(HeroFireball fireball)
		{
		}
		public bool GetBurnHurtImmunity(HeroFireball fireball)
		{
			// Only type 3 drones are immune to fireball hurt.
			return this.droneType == 3;
		}
		public Light GetLight()
		{
			// Sets every light property, while UpdateLight refreshes only colour and position.
			this.light.Color = ((this.HP <= 0) ? Color.Red : new Color(180, 255, 255));
			this.light.Intensity = 1f;
			this.light.SetScale = 160f;
			this.light.Enabled = true;
			this.light.Position = this.collisionBounds.Center.ToVector2();
			this.light.ShadowType = Sandbox.Self.shadowtype;
			return this.light;
		}
		public void UpdateLight()
		{
			// With lighting disabled, the light is left untouched.
			if (!Sandbox.Self.EnableLighting)
			{
				return;
			}
			this.light.Color = ((this.HP <= 0) ? Color.Red : new Color(180, 255, 255));
			this.light.Position = this.collisionBounds.Center.ToVector2();
		}
	}
}
