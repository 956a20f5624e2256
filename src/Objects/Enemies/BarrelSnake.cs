/*
 * A stationary enemy that faces one way and, when the hero is on that side, plays a charging
 * animation that spits a rolling Barrel. Its idle, charging, hurt and dying states are registered
 * with the Enemy state machine, and the handlers return to idle when their animations finish.
 * attackTimer counts down only in idle, so the recharge delay pauses while charging or hurt. Death
 * spawns an effect and fades the sprite out, and OnDestroy scatters five coins.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MelneTia.Core;
using MelneTia.Objects.GameObjects;
using MelneTia.Scenes;

namespace MelneTia.Objects.Enemies {
	class BarrelSnake : Enemy {

		/// <summary>
		/// counter counts charging updates to time the barf sound and the barrel release;
		/// attackTimer is the idle countdown to the next attack.
		/// </summary>
		int attackTimer, counter, rechargeTime;
		bool died, isSandSnake;

		public BarrelSnake(Vector2 position, bool facingLeft, int rechargeTime, string onDeathSwitch, string onDamageSwitch, bool sandSnake = false) : base(Loader.LoadTexture("Enemies/barrel_snake", Loader.ContentGroup.LEVEL)) {

			animation = new Animation(texture);
			animation.AddAnimationC("idle", 120, 120, 6, 8, Animation.LoopType.InfiniteLoop);
			animation.AddAnimationC("hurt", 120, 120, 1, 16, Animation.LoopType.FixedLastFrame, 960, 120);
			animation.AddAnimationC("dying", 120, 120, 1, 16, Animation.LoopType.FixedLastFrame, 960, 120);
			animation.AddAnimationC("charging", 120, 120, 7, 8, Animation.LoopType.FixedLastFrame, 0, 120);

			AddState("idle", UpdateIdle);
			AddState("hurt", UpdateHurt);
			AddState("dying", UpdateDying);
			AddState("charging", UpdateCharging);
			ChangeState("idle", true);
			HP = 4;

			// An unflipped sprite faces left; FlipHorizontally means facing right, which later
			// decides the barrel's direction.
			animation.flip = facingLeft ? SpriteEffects.None : SpriteEffects.FlipHorizontally;
			Offset = new Rectangle(35, 60, -70, -60);
			this.onDeathSwitch = onDeathSwitch;
			this.onDamageSwitch = onDamageSwitch;
			this.rechargeTime = rechargeTime;
			isSandSnake = sandSnake;
			// Recharge values under 10 fall back to 120 idle updates between attacks.
			if(rechargeTime < 10) this.rechargeTime = 120;
			lowPriority = true;
			this.averageGoldDrop = 10;

			Position = position + new Vector2(40, -30);

			SoundManager.CreateSound("BarrelSnake_barf", "Content/Sound/Level 1/BarrelSnake_barf.ogg");
			SoundManager.CreateSound("BarrelSnake_damage", "Content/Sound/Level 1/BarrelSnake_damage.ogg");
		}

		void UpdateCharging() {

			Velocity.X = 0;
			if(animation.currentAnimation.isFinished)
				ChangeState("idle", true);

			if(counter == 10 && onScreen)
				SoundManager.PlaySceneSoundFX("BarrelSnake_barf").setVolume(.7f);

			counter++;

			// On charging update 48 a barrel is released moving 1.5 per update toward the facing
			// side, 26 pixels out and 10 down from the snake, carrying the sand flag so it may
			// spawn snakes when it breaks.
			if(counter == 48) {

				Barrel barrel = new Barrel(new Vector2(animation.flip == SpriteEffects.FlipHorizontally ? 1.5f : -1.5f, 0), isSandSnake);
				barrel.lowPriority = true;

				if(animation.flip == SpriteEffects.FlipHorizontally)
					barrel.Position = Position + new Vector2(26, 10);
				else
					barrel.Position = Position + new Vector2(-26, 10);

				Sandbox.Self.AddObject(barrel);
			}
		}

		void UpdateIdle() {

			if(attackTimer > 0)
				attackTimer--;

			// Attack only when the hero is on the side being faced: left of this snake when
			// unflipped, right of it when flipped; the timer is rearmed at once.
			if(attackTimer == 0 && animation.flip != SpriteEffects.FlipHorizontally && Sandbox.Self.hero.collisionBounds.Left < collisionBounds.Left) {

				ChangeState("charging", true);
				counter = 0;
				attackTimer = rechargeTime;
			}

			else if(attackTimer == 0 && animation.flip != SpriteEffects.None && Sandbox.Self.hero.collisionBounds.Left > collisionBounds.Left) {

				ChangeState("charging", true);
				counter = 0;
				attackTimer = rechargeTime;
			}
		}

		void UpdateHurt() {

			Velocity.X = 0;
			if(animation.currentAnimation.isFinished)
				ChangeState("idle", true);
		}

		void UpdateDying() {

			Velocity.X = 0;
			if(animation.currentAnimation.isFinished) {

				// The died flag keeps the death effect to a single spawn while the fade below runs
				// over several updates.
				if(!died) {

					Sandbox.Self.AddObject(new DeathAnimation(Position + new Vector2(0, 30), 1.5f));
					died = true;
				}

				// Alpha drops by 0.1 per update, so from full opacity the sprite is gone and
				// killed after about ten updates.
				animation.alpha -= 0.1f;
				if(animation.alpha <= 0)
					kill = true;
			}
		}

		public override void OnCollide(Object2D otherObject) {
			if(currentState.name == "dying") return;

			if(otherObject is Hero)
				DamageHero(2, otherObject as Hero);

			base.OnCollide(otherObject);
		}

		public override bool Hurt(int damage, int invulTime = 0) {

			// A zero invulnerability time means the hurt animation's length, so the snake cannot
			// be hit again until that much time has passed.
			if(invulTime == 0)
				invulTime = animation.animationList["hurt"].animationDuration;

			if(this.invulTime == 0 && currentState.name != "dying") {

				this.invulTime = invulTime;
				HP -= damage;
				SoundManager.PlaySceneSoundFX("BarrelSnake_damage").setVolume(.6f);
				tintTimer = 10;

				// A hit that leaves HP at zero or below starts dying; with 4 HP, two hits of 2
				// kill the snake.
				if(HP > 0 && currentState.name != "hurt")
					ChangeState("hurt", true);
				else
					ChangeState("dying", true);

				return true;
			}

			return false;
		}

		public override void OnDestroy() {

			for(int i = 0; i < 5; i++) {
				// Each coin leaves the snake's position with a random sideways speed up to 3 and
				// an upward speed between 1 and 2.5.
				Coin coin = new Coin(true, ""); coin.Velocity = new Vector2(RNG.NextFloat(-3.0f, 3f), RNG.NextFloat(-1f, -2.5f)); coin.Position = Position;
				Sandbox.Self.AddObject(coin);
			}
			base.OnDestroy();
		}
	}
}
