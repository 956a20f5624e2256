/*
 * A rolling barrel that moves under the base object's physics, spins as it travels, and switches
 * to a breaking state when it meets the hero's shield, a wall ahead, a hero fireball, a sword hit
 * or a crush. Once breaking, Update stops calling the base physics and only advances the break
 * animation, whose callback sets kill; Draw shows that animation from the same moment. Barrels
 * created as sand barrels may release a Snake when they break.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MelneTia.Objects.Projectiles;
using MelneTia.Scenes;
using MelneTia.Core;
using MelneTia.Engine.Tilemap;

namespace MelneTia.Objects.Enemies {
	class Barrel : DynamicObject, ISwordable {
		Animation animation;
		bool breaking = false;
		/// <summary>
		/// Milliseconds spent on the ground since the last roll sound; a value of 0 is the cue to
		/// play the sound again.
		/// </summary>
		int counter = 0;
		bool isSandBarrel;

		public Barrel(Vector2 velocity, bool sandBarrel = false) : base(Loader.LoadTexture("Objects/barrel", Loader.ContentGroup.LEVEL)) {

			Velocity = velocity;
			collidesWithSolid = true;
			isSolid = false;
			isSandBarrel = sandBarrel;
			animation = new Animation(Loader.LoadTexture("Objects/barrel_breaking", Loader.ContentGroup.LEVEL));
			// The callback sets kill, so the barrel ends through its break animation rather than
			// the moment it starts breaking.
			animation.AddAnimationC("break", 64, 64, 4, 4, Animation.LoopType.LoopOnce, 0, 0, 0, 0, () => kill = true);
			animation.SetAnimation("break");
			SoundManager.CreateSound("Barrel_break", "Content/Sound/Level 1/Barrel_break.ogg");
			SoundManager.CreateSound("Barrel_fall", "Content/Sound/Level 1/Barrel_fall.ogg");
			SoundManager.CreateSound("Barrel_roll", "Content/Sound/Level 1/Barrel_roll.ogg");
			ignoreCollisionWith.Add(typeof(PunchArrow));
		}

		public virtual void OnColideWithShield() {

			breaking = true;
		}

		public override void Update(GameTime gameTime) {

			if(collisionBounds.Intersects(Sandbox.Self.hero.shieldBounds))
				OnColideWithShield();

			if(OnGround) {

				if(counter == 0 && onScreen)
					SoundManager.PlaySceneSoundFX("Barrel_roll").setVolume(.55f);
				// With a target step of about 16.7 ms this adds 16 per grounded update, so the
				// count passes 900 after 57 updates, is reset below, and the roll sound plays
				// again on the next grounded update.
				counter += (int)(HeroGame.Self.TargetElapsedTime.TotalMilliseconds);
			}

			if(counter > 900)
				counter = 0;

			if(breaking) {

				// Velocity.X is zeroed just below, so the sound and possible snake happen only on
				// the first breaking update, and never if the barrel was off screen or already had
				// no horizontal speed then.
				if(Velocity.X != 0 && onScreen) {

					SoundManager.PlaySceneSoundFX("Barrel_break").setVolume(.35f);

					int rand = RNG.NextInt(0, 2);

					// Half the time, and only while fewer than eight snakes exist, a sand barrel
					// releases a snake 10 pixels above its position.
					if(isSandBarrel && rand == 0 && Sandbox.Self.GetObjects<Snake>().Count < 8) {

						Snake snake = new Snake(0, 0, "", "", false);
						snake.Position = this.Position + new Vector2(0, -10);
						Sandbox.Self.AddObject(snake);
					}
				}

				Velocity.X = 0;
				collidesWithSolid = false;
				animation.Update();
				// Returning before base.Update leaves the breaking barrel in place, with no
				// physics and no spin.
				return;
			}

			base.Update(gameTime);

			// Spin follows the direction of travel; zero horizontal speed counts as leftward.
			if(Velocity.X > 0)
				Rotation += 2;
			else
				Rotation -= 2;
		}

		public override void OnHitGround() {
			if(onScreen) {

				SoundManager.PlaySceneSoundFX("Barrel_fall").setVolume(.7f);
			}
			base.OnHitGround();
		}

		public override void OnCollide(Tile tile) {

			// Sloped tiles are skipped so the barrel rolls over them instead of breaking.
			if(breaking || tile is SlopedTile) return;
			base.OnCollide(tile);

			// Probes 2 pixels past the leading edge at mid-height, the left edge whenever it is
			// not moving right; a hit from PointCast there means a wall ahead and breaks the
			// barrel.
			Point test = Velocity.X <= 0 ? new Point(collisionBounds.Left - 2, collisionBounds.Center.Y) : new Point(collisionBounds.Right + 2, collisionBounds.Center.Y);

			if(Sandbox.Self.PointCast(test))
				breaking = true;
		}

		public override void OnCollide(Object2D otherObject) {

			if(breaking) return;

			base.OnCollide(otherObject);

			if(otherObject is HeroFireball)
				breaking = true;

			// A hero blocking with the shield breaks the barrel harmlessly; otherwise the hero
			// takes 2 damage and the barrel breaks anyway.
			if(otherObject is Hero) {

				Hero h = otherObject as Hero;
				if(collisionBounds.Intersects(Sandbox.Self.hero.shieldBounds))
					OnColideWithShield();

				else {

					h.Hurt(2, collisionBounds);
					breaking = true;
				}
			}

			Point test = Velocity.X <= 0 ? new Point(collisionBounds.Left - 2, collisionBounds.Center.Y) : new Point(collisionBounds.Right + 2, collisionBounds.Center.Y);

			if(Sandbox.Self.PointCast(test))
				breaking = true;
		}


		public override void Draw(SpriteBatch spriteBatch) {

			if(breaking)
				animation.DrawCentered(spriteBatch, Position);
			else
				base.Draw(spriteBatch);
		}

		// For sword colisions

		public void HitBySword() {

			breaking = true;
		}

		public override void OnCrushed(Facing direction) {

			breaking = true;
			base.OnCrushed(direction);
		}
	}
}
