/*
 * Models one tile of a glowing circuit that carries energy from a source, a lit block or a
 * neighboring tile. Initialize collects the blocks, overlapping tiles, sockets and crystals.
 * Update energizes the tile, fills its progress over about 20 frames and, once full, connects the
 * nearby sockets and energizes the nearby crystals. Energy spreads tile by tile, because a tile
 * starts only after a neighbor is full.
 */
using MelneTia.Core;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Penumbra;
using System.Collections.Generic;

namespace MelneTia.Objects.GameObjects {
	internal class AlienPath : Object2D, MelneTia.Engine.Core.Objects.ILightSource {
		public bool energized;

		public float progress;

		private PointLight light = new PointLight();

		public List<AlienBlock> _blocks;
		public List<AlienPath> _nearPaths;
		public List<AlienSocket> _nearSockets;
		public List<AlienCrystal> _nearSmallCrystals;

		public AlienPath(Rectangle area)
			: base(Loader.LoadTexture("Objects/alien_path", Loader.ContentGroup.LEVEL)) {
			isSolid = false;
			collidesWithSolid = false;
			spriteLayer = 1;
			// The 2-pixel inflation makes edge-adjacent tiles overlap, so the Intersects tests in
			// Initialize find them as neighbors.
			area.Inflate(2, 2);
			collisionBounds = area;
			setOrigin(0f, 0f);
			ignoresCollision = true;
			spriteLayer = 1;
			SoundManager.CreateSound("Stream de luz", "Content/Sound/Level 4/Stream de luz.ogg", FMOD.MODE.LOOP_OFF | FMOD.MODE._2D);
		}

		/// <summary>
		/// AlienBlock.OnDestroy calls this again, which rebuilds all the lists from fresh queries.
		/// </summary>
		public override void Initialize() {
			_blocks = MelneTia.Scenes.Sandbox.Self.GetObjects<AlienBlock>();
			_nearPaths = MelneTia.Scenes.Sandbox.Self.GetObjects<AlienPath>();
			for (int i = _nearPaths.Count - 1; i >= 0; i--) {
				AlienPath alienPath = _nearPaths[i];
				if (!alienPath.collisionBounds.Intersects(collisionBounds) || alienPath == this) {
					_nearPaths.RemoveAt(i);
				}
			}
			_nearSockets = MelneTia.Scenes.Sandbox.Self.GetObjects<AlienSocket>();
			for (int i = _nearSockets.Count - 1; i >= 0; i--) {
				if (!_nearSockets[i].collisionBounds.Intersects(collisionBounds)) {
					_nearSockets.RemoveAt(i);
				}
			}
			List<AlienSource> objects = MelneTia.Scenes.Sandbox.Self.GetObjects<AlienSource>();
			// Touching any source at setup leaves the tile energized from the start.
			for (int i = objects.Count - 1; i >= 0; i--) {
				if (objects[i].collisionBounds.Intersects(collisionBounds)) {
					energized = true;
				}
			}
			_nearSmallCrystals = MelneTia.Scenes.Sandbox.Self.GetObjects<AlienCrystal>();
			for (int i = _nearSmallCrystals.Count - 1; i >= 0; i--) {
				if (!_nearSmallCrystals[i].collisionBounds.Intersects(collisionBounds)) {
					_nearSmallCrystals.RemoveAt(i);
				}
			}
		}

		public override void CalculateCollisionBounds() {
		}

		public override void Update(GameTime gameTime) {
			if (!energized) {
				int count = _blocks.Count;
				for (int i = 0; i < count; i++) {
					AlienBlock alienBlock = _blocks[i];
					if (alienBlock.isLit && alienBlock.circuitBounds.Intersects(collisionBounds)) {
						energized = true;
					}
				}
				int count2 = _nearPaths.Count;
				for (int j = 0; j < count2; j++) {
					// The first full neighbor energizes the tile, and its sound plays only when
					// the tile is on screen.
					if (!energized && _nearPaths[j].progress >= 1f) {
						energized = true;
						if (!onScreen)
							break;
						SoundManager.PlaySceneSoundFX("Stream de luz", false).setVolume(0.66f);
						break;
					}
				}
			}
			// Example: at 0.05 per frame, progress fills from 0 to 1 in about 20 frames, and both
			// the lit frame and the light scale with it.
			if (energized && progress < 1f) {
				progress += 0.05f;
			}
			if (progress >= 1f) {
				int count3 = _nearSockets.Count;
				for (int k = 0; k < count3; k++) {
					_nearSockets[k].connected = true;
				}
				int count4 = _nearSmallCrystals.Count;
				for (int l = 0; l < count4; l++) {
					AlienCrystal alienCrystal = _nearSmallCrystals[l];
					// One crystal per frame: the first unpowered one is energized and removed, and
					// the break stops the loop from walking the shifted list.
					if (!alienCrystal.energized) {
						alienCrystal.energized = true;
						SoundManager.PlaySceneSoundFX("Stream de luz", false).setVolume(1f);
						_nearSmallCrystals.RemoveAt(l);
						break;
					}
				}
			}
			UpdateLight();
			base.Update(gameTime);
		}

		public override void Draw(SpriteBatch spriteBatch) {
			spriteBatch.Draw(texture, Position, new Rectangle?(new Rectangle(0, 0, 32, 32)), Color.White);
			// Blends the lit frame over the base frame in proportion to progress.
			spriteBatch.Draw(texture, Position, new Rectangle?(new Rectangle(0, 32, 32, 32)), Color.White * progress);
		}

		public Light GetLight() {
			light.Color = new Color(128, 255, 255);
			light.Intensity = progress;
			light.SetScale = 64f;
			light.Enabled = true;
			light.ShadowType = MelneTia.Scenes.Sandbox.Self.shadowtype;
			return light;
		}

		public void UpdateLight() {
			if (MelneTia.Scenes.Sandbox.Self.EnableLighting) {
				light.Intensity = progress;
				light.Position = new Vector2(Position.X + 16f, (float)collisionBounds.Center.Y);
			}
		}
	}
}
