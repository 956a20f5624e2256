/*
 * Provides an undrawn slot that pulses its alpha. Once a full circuit path marks it connected, it
 * locks any block whose circuit square is centered on it and turns on its switch if one was named.
 */
using MelneTia.Core;
using Microsoft.Xna.Framework.Graphics;
using System;
using System.Collections.Generic;

namespace MelneTia.Objects.GameObjects {
	internal class AlienSocket : Object2D {
		private List<AlienBlock> blocks;

		public bool connected;

		private float counter;

		private Switch targetSwitch;

		public AlienSocket(Microsoft.Xna.Framework.Rectangle area, string targetSwitch) : base(Loader.LoadTexture("Objects/pyr_slot_1", Loader.ContentGroup.LEVEL)) {
			setOrigin(0f, 0f);
			collisionBounds = area;
			collidesWithSolid = false;
			setOrigin(0f, 0f);
			spriteLayer = 1;
			if (!string.IsNullOrEmpty(targetSwitch)) {
				this.targetSwitch = SwitchManager.local.GetSwitch(targetSwitch);
			}
		}

		public override void Initialize() {
			blocks = MelneTia.Scenes.Sandbox.Self.GetObjects<AlienBlock>();
		}

		public override void CalculateCollisionBounds() {
		}

		public override void Update(Microsoft.Xna.Framework.GameTime gameTime) {
			counter += 0.1f;
			// The sine of a counter rising 0.1 per frame keeps alpha between 0 and 1, with one
			// cycle about every 63 frames.
			alpha = 0.5f + (float)Math.Sin(counter) * 0.5f;
			if (connected) {
				foreach (AlienBlock alienBlock in blocks) {
					if (Microsoft.Xna.Framework.Vector2.Distance(alienBlock.circuitBounds.Center.ToVector2(), collisionBounds.Center.ToVector2()) < 2f) {
						// Lock moves the block so the centers match: a center X of 100 puts the
						// block at X 84.
						alienBlock.Lock(collisionBounds.Center.X);
						if (targetSwitch != null) {
							targetSwitch.value = true;
						}
					}
				}
			}
			base.Update(gameTime);
		}

		public override void OnCollide(Object2D otherObject) {
			base.OnCollide(otherObject);
		}

		public override void Draw(SpriteBatch spriteBatch) {
		}
	}
}
