/*
 * A bat that hangs in place until the hero comes within 220 pixels, then drops and wakes through
 * two chained animations and chases the hero in flight. The drop stages are advanced by animation
 * callbacks, which is why their state handler is empty. During a cut scene goingForTheBooty turns
 * false, so a flying bat returns to its starting point and waits there again. A hit knocks it away
 * from the hero under light gravity until the hurt animation ends or its center is inside a solid
 * tile, after which it either dies or resumes flying.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MelneTia.Scenes;
using MelneTia.Core;
using MelneTia.Engine.Tilemap;
using MelneTia.Engine.Core;

namespace MelneTia.Objects.Enemies {
	class Bat : Enemy {

		Vector2 targetPosition;
		Vector2 initPosition;

		/// <summary>
		/// True when the bat should chase the hero; false while a cut scene runs, which sends it
		/// home instead.
		/// </summary>
		bool goingForTheBooty;

		public Bat(Vector2 initPosition, bool pyrBat) : base(null, new Animation(Loader.LoadTexture("Enemies/bat" + (pyrBat ? "_pyr" : ""), Loader.ContentGroup.LEVEL))) {

			Position = initPosition + new Vector2(0, 8);
			this.initPosition = initPosition + new Vector2(0, 8);
			animation.AddAnimationC("waiting", 40, 40, 1, 16, Animation.LoopType.FixedLastFrame);

			// drop1's callback moves to drop2 and turns gravity on so the bat falls while waking;
			// drop2's callback turns gravity off, clears vertical speed and starts flight.
			animation.AddAnimationC("drop1", 40, 40, 1, 60, Animation.LoopType.FixedLastFrame, 40, 0, 0, 0, () => {

				ChangeState("drop2", true);
				ApplyGravity = true;

				if(onScreen)
					SoundManager.PlaySceneSoundFX("Morcego acordando");
			});

			animation.AddAnimationC("drop2", 40, 40, 4, 6, Animation.LoopType.FixedLastFrame, 80, 0, 0, 0, () => {
					
				ChangeState("fly", true);
				ApplyGravity = false;
				Velocity.Y = 0;
			});

			animation.AddAnimationC("fly", 40, 40, 16, 2, Animation.LoopType.InfiniteLoop, 0, 40);
			animation.AddAnimationC("hurt", 40, 40, 1, 30, Animation.LoopType.FixedLastFrame, 240, 0);

			AddState("waiting", UpdateWait);
			AddState("drop1", UpdateDrop);
			AddState("drop2", UpdateDrop);
			AddState("fly", UpdateFly);
			AddState("hurt", UpdateHurt);
			ChangeState("waiting", true);
			ApplyGravity = false;
			collidesWithSolid = false;
			HP = 2;

			SoundManager.CreateSound("Morcego morte", "Content/Sound/Level 3/Morcego morte.ogg");
			SoundManager.CreateSound("Morcego acordando", "Content/Sound/Level 3/Morcego acordando.ogg");

			ignoreCollisionWith.Add(typeof(Bat));
			spriteLayer = 4;
			goingForTheBooty = true;
		}

		void UpdateWait() {

			goingForTheBooty = !CutSceneManager.onCutScene;

			if(goingForTheBooty && Vector2.Distance(Position, Sandbox.Self.hero.Position) < 220) {
				ChangeState("drop1", true);
			}
		}

		void UpdateDrop() {

		}

		void UpdateFly() {

			// The distance is measured against the target chosen on the previous update, before
			// goingForTheBooty is refreshed below.
			float currentTargetDistance = Vector2.Distance(Position, goingForTheBooty ? Sandbox.Self.hero.Position : initPosition);

			animation.flip = Velocity.X < 0 ? SpriteEffects.None : SpriteEffects.FlipHorizontally;
			goingForTheBooty = !CutSceneManager.onCutScene;

			// At mid range the bat heads straight for its target at speed 1, and resetting
			// targetPosition to its own position forces a fresh random point once it comes within
			// 80. Beyond 480 neither branch runs, so the last velocity is kept.
			if(currentTargetDistance.Between(80, 480)) {

				Vector2 t = Sandbox.Self.hero.Position;
				// The aim point is raised in 16-pixel steps until it is out of water, so the bat
				// does not fly into it.
				while(Sandbox.Self.PointCastWater(t.ToPoint()))
					t.Y -= 16;

				Vector2 dir = (goingForTheBooty ? t : initPosition) - Position;
				dir.Normalize();
				Velocity = dir * 1;
				targetPosition = Position;
			}

			if(currentTargetDistance < 80) {

				if(goingForTheBooty) {

					// Up close the bat weaves: it picks a new point within 50 pixels of the hero
					// whenever it has reached its current point or that point lies in a solid
					// tile.
					if(Vector2.Distance(targetPosition, Position) < 5 || Sandbox.Self.PointCastSolid(targetPosition.ToPoint(), false))
						targetPosition = Sandbox.Self.hero.Position + new Vector2(RNG.NextFloat(-50, 50), RNG.NextFloat(-50, 50));

					while(Sandbox.Self.PointCastWater(targetPosition.ToPoint()))
						targetPosition.Y -= 16;

					Vector2 dir = targetPosition - Position;
					dir.Normalize();
					Velocity = dir * 1;
				}
				else {

					Vector2 dir = initPosition - Position;
					dir.Normalize();
					Velocity = dir * 1;
					targetPosition = Position;

					// Within 10 pixels of its start the bat snaps onto it and waits, ready to drop
					// again when the hero returns.
					if(currentTargetDistance < 10) {
						Position = initPosition;
						ChangeState("waiting", true);
						Velocity = Vector2.Zero;
					}
				}
			}
		}

		void UpdateHurt() {

			// Knockback speed fades by 3 percent per update while 0.065 of downward speed is
			// added, giving a falling arc.
			Velocity.X *= 0.97f;
			Velocity.Y += 0.065f;

			if(animation.timeCounter == 1 && onScreen)
				SoundManager.PlaySceneSoundFX("Morcego morte");

			if((animation.currentAnimation.isFinished) || Sandbox.Self.PointCastSolid(collisionBounds.Center, false)) {
				if(HP <= 0) {
					Sandbox.Self.AddObject(new DeathAnimation(Position, 0.5f));
					kill = true;
				}
				else {
					ChangeState("fly", true);
					ApplyGravity = false;
				}
			}
		}

		public override void CalculateCollisionBounds() {

			// A 14 by 12 box around the bat's position, used in place of the base bounds.
			collisionBounds = new Rectangle(Position.intX() - 6, Position.intY() - 4, 14, 12);
		}

		public override void OnCollide(Object2D otherObject) {

			// While hurt the bat neither damages the hero nor passes the collision on to the base
			// class.
			if(currentState.name == "hurt") return;

			if(otherObject is Hero && !CutSceneManager.onCutScene)
				DamageHero(2, otherObject as Hero);

			base.OnCollide(otherObject);
		}

		public override void OnCollide(Tile tile) {

			base.OnCollide(tile);
		}

		public override bool Hurt(int damage, int invulTime = 0) {

			if(invulTime == 0)
				invulTime = animation.animationList["hurt"].animationDuration;

			if(this.invulTime == 0 && currentState.name != "hurt") {

				this.invulTime = invulTime;
				HP -= damage;
				tintTimer = 10;

				if(currentState.name != "hurt") {
					ChangeState("hurt", true);
					// Knockback points from the hero to the bat at speed 3; with 2 HP, a 2-damage
					// hit sends the bat into this arc and it dies at the end of it.
					Vector2 dir = Position - Sandbox.Self.hero.Position;
					dir.Normalize();

					Velocity = dir * 3;
				}

				return true;
			}
			return false;
		}
	}
}
