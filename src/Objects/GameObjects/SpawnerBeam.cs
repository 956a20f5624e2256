/*
 * Plays a summoning beam. It picks a random 48x48 spot along the bottom of the given area, drops a
 * thin line from above the camera view down to it and widens the line. It spawns the named enemy
 * at frame 45, then fades and removes itself. The spot drifts one pixel right every other frame
 * throughout.
 */
using MelneTia.Core;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace MelneTia.Objects.GameObjects {
	internal class SpawnerBeam : Object2D {
		private int counter;

		private Rectangle drawRect;

		private Rectangle objBounds;

		private string enemyClass;

		public SpawnerBeam(Rectangle liftBounds, string enemyClass)
			: base(Loader.LoadTexture("Objects/redBeam", Loader.ContentGroup.LEVEL)) {
			this.enemyClass = enemyClass;
			// The spot stays at least 24 pixels inside each side, and its bottom sits 24 pixels
			// above the area's bottom.
			objBounds = new Rectangle(RNG.NextInt(liftBounds.Left + 24, liftBounds.Right - 24), liftBounds.Bottom - 72, 48, 48);
			spriteLayer = 4;
			lowPriority = true;
			SoundManager.CreateSound("Bolt summon", "Content/Sound/Level 7/Bolt summon.ogg",  FMOD.MODE.LOOP_OFF | FMOD.MODE._2D);
			  SoundManager.PlaySceneSoundFX("Bolt summon", false);
		}

		public override void Update(GameTime gameTime) {
			counter++;
			if (counter % 2 == 0) {
				objBounds.Location = new Point(objBounds.Location.X + 1, objBounds.Location.Y);
			}
			// Frames 1 to 24 grow a 2-pixel line downward over 25 frames, frames 25 to 44 widen it
			// from 4 pixels over 20 frames, and the fade phase holds the width at 74.
			if (counter < 25) {
				int beamHeight = objBounds.Bottom - MelneTia.Scenes.Sandbox.Self.camera.GetCameraBounds().Top + 4;
				beamHeight = (int)Tween.Linear(counter, 0.0, beamHeight, 25.0);
				drawRect = new Rectangle(objBounds.Center.X - 1, MelneTia.Scenes.Sandbox.Self.camera.GetCameraBounds().Top - 4, 2, beamHeight);
			}
			else if (counter < 45) {
				int beamWidth = (int)Tween.Linear(counter - 25, 4.0, 74.0, 20.0);
				drawRect = new Rectangle(objBounds.Center.X - beamWidth / 2, MelneTia.Scenes.Sandbox.Self.camera.GetCameraBounds().Top - 4, beamWidth, objBounds.Bottom - MelneTia.Scenes.Sandbox.Self.camera.GetCameraBounds().Top + 4);
			}
			else if (counter == 45) {
				// Only orc and goblin create an enemy, each named beamedEnemy; snake and any other
				// value spawn nothing.
				switch (enemyClass) {
				case "snake":
					break;
				case "orc":
					MelneTia.Scenes.Sandbox.Self.AddObject(new MelneTia.Objects.Enemies.Orc {
						Position = objBounds.Center.ToVector2(),
						name = "beamedEnemy"
					});
					break;
				case "goblin":
					MelneTia.Objects.Enemies.Goblin newGoblin = new MelneTia.Objects.Enemies.Goblin(objBounds.Center.ToVector2(), "");
					newGoblin.name = "beamedEnemy";
					MelneTia.Objects.Enemies.Goblin goblin = newGoblin;
					// The goblin is flipped when the hero stands to its right.
					goblin.SetFlipped((MelneTia.Scenes.Sandbox.Self.hero.Position.X <= goblin.Position.X) ? SpriteEffects.None : SpriteEffects.FlipHorizontally);
					MelneTia.Scenes.Sandbox.Self.AddObject(goblin);
					break;
				}
			}
			else {
				drawRect = new Rectangle(objBounds.Center.X - 37, MelneTia.Scenes.Sandbox.Self.camera.GetCameraBounds().Top - 4, 74, objBounds.Bottom - MelneTia.Scenes.Sandbox.Self.camera.GetCameraBounds().Top + 4);
				if (alpha > 0f) {
					alpha -= 0.02f;
				}
				else {
					kill = true;
				}
			}
			base.Update(gameTime);
		}

		public override void Draw(SpriteBatch spriteBatch) {
			spriteBatch.Draw(texture, drawRect, Color.White * alpha);
		}
	}
}
