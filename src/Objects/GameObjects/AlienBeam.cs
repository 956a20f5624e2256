/*
 * Runs a horizontal hazard beam that sweeps up and down between two fixed heights, hurts the hero
 * on contact and leaves fading afterimages. Update moves the beam and fades the trail entries,
 * while Draw renders the beam and also adds new trail entries, so both methods write the trail
 * list. The beam is drawn as a left cap, 65 middle segments and a right cap, spanning the same
 * 2144 pixels as the collision strip.
 */
using MelneTia.Core;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;
using System.Collections.Generic;

namespace MelneTia.Objects.GameObjects {
	internal class AlienBeam : Object2D {
		/// <summary>
		/// One afterimage: the beam's height, the middle animation frame and an opacity that Update
		/// lowers by 0.05 per frame until the entry is dropped, after about 20 frames.
		/// </summary>
		private struct AlientBeamTrail {
			public float PositionY;

			public int AnimationFrame;

			public float Alpha;
		}

		private Animation left;

		private Animation right;

		private Animation beam;

		/// <summary>
		/// Frame count within the current sweep; seeding it from startOffset shifts this beam's
		/// phase.
		/// </summary>
		private int counter;

		private bool goingUp;

		private FMOD.Channel sound;

		private List<AlientBeamTrail> _trails = new List<AlientBeamTrail>();

		private int trailCounter = 1;

		public AlienBeam(int startOffset, Vector2 position)
			: base((Texture2D)null) {
			position.Y -= 8f;
			Position = position;
			left = new Animation(Loader.LoadTexture("Objects/alienBeam", Loader.ContentGroup.LEVEL));
			right = new Animation(Loader.LoadTexture("Objects/alienBeam", Loader.ContentGroup.LEVEL));
			beam = new Animation(Loader.LoadTexture("Objects/alienBeam", Loader.ContentGroup.LEVEL));
			left.AddAnimationC("idle", 32, 32, 2, 6, Animation.LoopType.InfiniteLoop, 0, 0, 0, 0, (Action)null);
			beam.AddAnimationC("idle", 32, 32, 2, 6, Animation.LoopType.InfiniteLoop, 0, 32, 0, 0, (Action)null);
			right.AddAnimationC("idle", 32, 32, 2, 6, Animation.LoopType.InfiniteLoop, 0, 64, 0, 0, (Action)null);
			left.SetAnimation("idle", false);
			right.SetAnimation("idle", false);
			beam.SetAnimation("idle", false);
			counter = startOffset;
			collidesWithSolid = false;
			isSolid = false;
			alpha = 1f;
			SoundManager.CreateSound("AlienBeam", "Content/Sound/Level 8/Ato 2/AlienBeam.ogg",  FMOD.MODE.LOOP_NORMAL | FMOD.MODE._2D);
			  sound = SoundManager.PlaySceneSoundFX("AlienBeam", true);
		}

		public override void Update(GameTime gameTime) {
			left.Update();
			right.Update();
			beam.Update();
			sound.setPaused(!onScreen);
			// A sweep runs the counter up to 241, then one frame resets it and flips direction.
			// Example: going down, a counter of 120 after the increment puts Y halfway, at 2325.
			if (counter <= 240) {
				counter++;
				if (goingUp) {
					Position.Y = MathHelper.Lerp(2510f, 2140f, (float)counter / 240f);
				}
				else {
					Position.Y = MathHelper.Lerp(2140f, 2510f, (float)counter / 240f);
				}
			}
			else {
				counter = 0;
				goingUp = !goingUp;
			}
			// Walks by index so that removing a faded entry can step i back without skipping the
			// next one.
			for (int i = 0; i < _trails.Count; i++) {
				AlientBeamTrail value = _trails[i];
				value.Alpha -= 0.05f;
				if (value.Alpha <= 0f) {
					_trails.RemoveAt(i);
					i--;
				}
				else {
					_trails[i] = value;
				}
			}
			base.Update(gameTime);
		}

		public override void CalculateCollisionBounds() {
			// A 4-pixel-high strip 14 pixels below Position, 2144 wide to match the 67 drawn
			// 32-pixel tiles.
			collisionBounds = new Rectangle(ExtensionMethods.intX(Position), ExtensionMethods.intY(Position) + 14, 2144, 4);
		}

		public override void OnCollide(Object2D otherObject) {
			// Damage applies only while the beam is at least 65% opaque.
			if (alpha >= 0.65f && otherObject is Hero) {
				(otherObject as Hero).Hurt(8, collisionBounds, true, false, 1f, "", false, false);
			}
			base.OnCollide(otherObject);
		}

		public override void Draw(SpriteBatch spriteBatch) {
			left.alpha = alpha;
			right.alpha = alpha;
			beam.alpha = alpha;
			Rectangle cameraBounds = MelneTia.Scenes.Sandbox.Self.camera.GetCameraBounds();
			cameraBounds.Inflate(64, 64);
			// Nothing is drawn while the strip is outside the camera plus a 64-pixel margin, and
			// middle segments are also culled by their top-left corner.
			if (collisionBounds.Intersects(cameraBounds)) {
				left.Draw(spriteBatch, Position);
				foreach (AlientBeamTrail trail in _trails) {
					left.Draw(spriteBatch, new Vector2(Position.X, trail.PositionY), trail.AnimationFrame, trail.Alpha);
				}
				Vector2 segmentPosition = Position;
				for (int i = 0; i < 65; i++) {
					segmentPosition.X += 32f;
					if (cameraBounds.Contains(segmentPosition)) {
						beam.Draw(spriteBatch, segmentPosition);
						foreach (AlientBeamTrail trail2 in _trails) {
							beam.Draw(spriteBatch, new Vector2(segmentPosition.X, trail2.PositionY), trail2.AnimationFrame, trail2.Alpha);
						}
					}
				}
				segmentPosition.X += 32f;
				right.Draw(spriteBatch, segmentPosition);
				foreach (AlientBeamTrail trail3 in _trails) {
					beam.Draw(spriteBatch, new Vector2(segmentPosition.X, trail3.PositionY), trail3.AnimationFrame, trail3.Alpha);
				}
				// Post-decrement: from 1 the test fails and leaves 0, then on the next frame it
				// passes and the counter is set back to 1, so a snapshot is added every other
				// Draw.
				if (trailCounter-- <= 0) {
					trailCounter = 1;
					List<AlientBeamTrail> trails = _trails;
					AlientBeamTrail item = new AlientBeamTrail {
						Alpha = 1f,
						AnimationFrame = beam.currentFrame,
						PositionY = segmentPosition.Y
					};
					trails.Add(item);
				}
			}
		}
	}
}
