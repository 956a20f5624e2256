/*
 * A flying bee that wanders a patrol rectangle, swoops at the hero in a U-shaped dive and dies in
 * one hit. It fades and grows in during spawn, then flies with its direction eased toward random
 * points in the rectangle. When the hero comes within 200 pixels and the cooldown is over, it
 * moves to a point above and beside the hero, pauses, and dives through the hero's remembered
 * center to a mirrored point on the other side, then waits 240 updates before attacking again. A
 * glitched bee uses another sprite sheet, cannot be hurt and does not hurt the hero.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MelneTia.Core;
using MelneTia.Scenes;
using MelneTia.Engine.Core;
using MelneTia.Engine.Tilemap;

namespace MelneTia.Objects.Enemies {
	class Bee : Enemy {

		/// <summary>
		/// Rectangle whose random points serve as the wandering targets.
		/// </summary>
		Rectangle patrolArea;
		int _directionCounter, _attackCooldownCounter;
		float _sinCounter, _moveSpeed;

		Vector2 directionVector;
		Vector2 desiredDirection;

		int _prepCounter;
		float _attackCounter;
		Vector2 _initialDivePosition;
		Vector2 targetDivePosition;
		Vector2 finalDivePosition;

		bool _glitched;

		public Bee(string patrolArea, Vector2 position, float GlitchChance = 0) : base(null, new Animation(Loader.LoadTexture("Enemies/bee", Loader.ContentGroup.LEVEL))) {

			// With no area text the bee patrols a 200 by 200 square centred on its start;
			// otherwise the text is read as x,y,width,height.
			if(patrolArea == "")
				this.patrolArea = new Rectangle(position.intX() - 100, position.intY() - 100, 200, 200);
			else {

				string[] split = patrolArea.Split(',');
				this.patrolArea = new Rectangle(int.Parse(split[0]), int.Parse(split[1]), int.Parse(split[2]), int.Parse(split[3]));
			}

			// GlitchChance is handed to RNG.NextBool; a glitched bee also draws on sprite layer 3.
			if(RNG.NextBool(GlitchChance)) {
				animation.spriteSheet = Loader.LoadTexture("Enemies/Glitch_bee", Loader.ContentGroup.LEVEL);
				_glitched = true;
				this.spriteLayer = 3;
			}

			animation.AddAnimationC("spawn", 64, 64, 6, 1, Animation.LoopType.InfiniteLoop);
			animation.AddAnimationC("fly", 64, 64, 6, 1, Animation.LoopType.InfiniteLoop);
			animation.AddAnimationC("attack", 64, 64, 6, 1, Animation.LoopType.InfiniteLoop, 0, 64);
			animation.AddAnimationC("prepAttack", 64, 64, 6, 1, Animation.LoopType.InfiniteLoop);
			animation.AddAnimationC("hurt", 64, 64, 1, 32, Animation.LoopType.FixedLastFrame, 0, 128);

			AddState("spawn", UpdateSpawn);
			AddState("fly", UpdateFly);
			AddState("attack", UpdateAttack);
			AddState("prepAttack", UpdatePrepareAttack);
			AddState("hurt", UpdateHurt);

			ChangeState("spawn", true);
			HP = 1;
			ApplyGravity = false;
			collidesWithSolid = false;

			animation.alpha = 0;
			animation.Scales = 0;

			_moveSpeed = 1.5f;
			Position = position;
			lowPriority = false;
			averageGoldDrop = 5;

			SoundManager.CreateSound("Abelha ataque 1", "Content/Sound/Level 2/Abelha ataque 1.ogg");
			SoundManager.CreateSound("Abelha ataque 2", "Content/Sound/Level 2/Abelha ataque 2.ogg");
		}

		void UpdatePatrolArea() {

			if(Sandbox.Self.hero.collisionBounds.Intersects(patrolArea)) {

				patrolArea.X = Sandbox.Self.hero.collisionBounds.Center.X - patrolArea.Width / 2;
				patrolArea.Y = Sandbox.Self.hero.collisionBounds.Center.Y - patrolArea.Height / 2;
			}
		}

		void ChangeDirection() {

			// A random point inside the patrol area becomes the new heading, kept for
			// RNG.NextInt(60, 180) updates before another is chosen.
			Vector2 target = new Vector2(patrolArea.X + RNG.NextInt(0, patrolArea.Width), patrolArea.Y + RNG.NextInt(0, patrolArea.Height));

			desiredDirection = target - Position;
			desiredDirection.Normalize();

			_directionCounter = RNG.NextInt(60, 180);
		}

		void InitPrepareAttack() {

			_prepCounter = 60;

			// The dive starts on the side the bee is already on, 160 pixels out from the hero's
			// center and 90 above it, with the sprite turned to face the hero.
			bool orientation = Sandbox.Self.hero.Position.X < Position.X;

			if(orientation) {
				_initialDivePosition = Sandbox.Self.hero.collisionBounds.Center.ToVector2() + new Vector2(160, -90);
				animation.flip = SpriteEffects.None;
			}
			else {
				_initialDivePosition = Sandbox.Self.hero.collisionBounds.Center.ToVector2() + new Vector2(-160, -90);
				animation.flip = SpriteEffects.FlipHorizontally;
			}
		}

		void UpdateSpawn() {

			animation.alpha += 0.05f;
			// Alpha and scale rise together by 0.05 per update, so the bee is fully shown after
			// about 20 updates.
			animation.Scales = animation.alpha;

			if(animation.alpha >= 1) {
				animation.alpha = 1;
				animation.Scales = 1;
				ChangeState("fly", true);
			}
		}

		void UpdateFly() {

			// Lerping 10 percent per update toward the desired direction turns the bee smoothly;
			// speed is the blended vector times 1.5, so it slows briefly during sharp turns.
			directionVector = Vector2.Lerp(directionVector, desiredDirection, 0.1f);

			_sinCounter += 0.1f;
			_directionCounter--;
			if(_directionCounter < 0)
				ChangeDirection();

			animation.flip = directionVector.X > 0 ? SpriteEffects.FlipHorizontally : SpriteEffects.None;
			Velocity = directionVector * _moveSpeed;

			// Wandering continues during a cut scene, but the cooldown freezes and no attack
			// starts.
			if(CutSceneManager.onCutScene) return;
			if(_attackCooldownCounter > 0)
				_attackCooldownCounter--;

			if(_attackCooldownCounter <= 0 && Vector2.Distance(Sandbox.Self.hero.Position, Position) < 200) {

				_attackCounter = 0;
				ChangeState("prepAttack", true);
				InitPrepareAttack();

				// The hero's center is captured once here; the dive aims at this point even if the
				// hero moves away.
				targetDivePosition = Sandbox.Self.hero.collisionBounds.Center.ToVector2();
			}
		}

		void UpdatePrepareAttack() {

			Vector2 dir = _initialDivePosition - Position;
			dir.Normalize();
			Velocity = Vector2.Zero;
			// _prepCounter falls from 60 each update, and reaching the dive start clamps it to 0,
			// so the bee hovers for 40 updates after arriving; if it has not arrived after 100
			// updates it dives from wherever it is.
			_prepCounter--;

			if(Vector2.Distance(Position, _initialDivePosition) > 2)
				Position += dir * 1.5f;
			else if(_prepCounter > 0)
				_prepCounter = 0;

			if(_prepCounter <= -40) {

				_initialDivePosition = Position;
				// The exit point mirrors the start across the target horizontally, at the start's
				// height, and is lifted above the target if the start lay below it. For example a
				// start at x 300 and a target at x 140 gives an exit at x -20.
				finalDivePosition.X = targetDivePosition.X - (_initialDivePosition.X - targetDivePosition.X);
				finalDivePosition.Y = _initialDivePosition.Y;

				if(finalDivePosition.Y > targetDivePosition.Y)
					finalDivePosition.Y = targetDivePosition.Y - (finalDivePosition.Y - targetDivePosition.Y);

				ChangeState("attack", true);
				SoundManager.PlaySceneSoundFX("Abelha ataque " + RNG.NextInt(1, 3)).setVolume(.6f);
			}
		}

		void UpdateAttack() {

			animation.flip = (targetDivePosition - _initialDivePosition).X > 0 ? SpriteEffects.FlipHorizontally : SpriteEffects.None;
			// At 0.03 per update each leg of the dive takes about 34 updates: the first runs from
			// start to target with ease-out on Y, the second from target to exit with ease-in,
			// giving a U-shaped swoop.
			_attackCounter += 0.03f;
			float x, y;

			if(_attackCounter <= 1) {

				x = (float)(Tween.Linear(_attackCounter, 0, 1, 1) * (targetDivePosition.X - _initialDivePosition.X));
				y = (float)(Tween.QuadEaseOut(_attackCounter, 0, 1, 1) * (targetDivePosition.Y - _initialDivePosition.Y));

				Position.X = _initialDivePosition.X + x;
				Position.Y = _initialDivePosition.Y + y;

			}
			else {
				if(_attackCounter <= 2) {

					x = (float)(Tween.Linear(_attackCounter - 1, 0, 1, 1) * (targetDivePosition.X - finalDivePosition.X));
					y = (float)(Tween.QuadEaseIn(_attackCounter - 1, 0, 1, 1) * (targetDivePosition.Y - finalDivePosition.Y));

					Position.X = targetDivePosition.X - x;
					Position.Y = targetDivePosition.Y - y;
				}
				else {
					ChangeState("fly", true);
					_attackCooldownCounter = 240;
				}
			}
		}

		void UpdateHurt() {

			Velocity = Vector2.Zero;

			// A dead bee fades by 0.1 alpha per update and is killed once alpha goes below zero; a
			// living one sinks slowly until the hurt animation ends.
			if(HP <= 0) {
				animation.alpha -= 0.1f;

				if(animation.alpha < 0)
					kill = true;
			}
			else {
				Velocity.Y = 0.5f;

				if(animation.currentAnimation.isFinished)
					ChangeState("fly", true);
			}
		}

		public override void CalculateCollisionBounds() {

			collisionBounds = new Rectangle(Position.intX() - 8, Position.intY() - 8, 24, 24);
		}

		public override void OnCollide(Object2D otherObject) {

			// No collision while hurting
			base.OnCollide(otherObject);
			// The base collision runs first; afterwards a killed or hurt bee does no damage.
			if(kill || currentState.name == "hurt") return;

			if(otherObject is Hero && !_glitched)
				(otherObject as Hero).Hurt(2, collisionBounds);
		}

		public override bool Hurt(int damage, int invulTime = 0) {

			// Glitched bees and bees still spawning ignore every hit and report false.
			if(_glitched) return false;
			if(currentState.name == "spawn") return false;

			Rectangle hero = Sandbox.Self.hero.collisionBounds;

			if(invulTime == 0)
				invulTime = animation.animationList["hurt"].animationDuration;

			if(this.invulTime == 0 && HP > 0) {

				this.invulTime = invulTime;
				HP -= damage;
				tintTimer = 10;

				// With 1 HP any hit of at least 1 kills; the death effect is added at the moment
				// of the hit, while the fade happens in the hurt state.
				if(HP <= 0)
					Sandbox.Self.AddObject(new DeathAnimation(Position, .5f));

				if(currentState.name != "hurt")
					ChangeState("hurt", true);

				return true;
			}

			return false;
		}
	}
}
