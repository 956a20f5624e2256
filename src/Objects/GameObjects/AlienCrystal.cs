/*
 * Represents an undrawn crystal that a circuit path energizes. Its energy then climbs by 0.05 per
 * Update, about 20 frames to full, and drives both a light's intensity and a named switch, which
 * turns on only once energy reaches 1.
 */
using MelneTia.Objects.Events;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Penumbra;

namespace MelneTia.Objects.GameObjects {
	internal class AlienCrystal : Object2D, MelneTia.Engine.Core.Objects.ILightSource {
		private PointLight light = new PointLight();

		private Color lightColor = new Color(128, 255, 255);

		public bool energized;

		private float energy;

		private Switch switchy;

		/// <summary>
		/// Light offset from Position; an X of 32 centers the light horizontally on the
		/// 64-pixel-wide bounds.
		/// </summary>
		private int Y = 0;
		private int X = 32;

		public AlienCrystal(Vector2 position, string targetSwitch)
			: base(Loader.LoadTexture("Objects/pyr_crystal_small", Loader.ContentGroup.LEVEL)) {
			Position = position;
			collisionBounds = new Rectangle(ExtensionMethods.intX(Position), ExtensionMethods.intY(Position), 64, 64);
			isSolid = false;
			collidesWithSolid = false;
			// The switch is looked up once by name here and then written every Update.
			switchy = SwitchManager.local.GetSwitch(targetSwitch);
			setOrigin(0f, 0f);
		}

		public override void Update(GameTime gameTime) {
			if (energized && energy < 1f) {
				energy += 0.05f;
			}
			switchy.value = (energy >= 1f);
			UpdateLight();
			base.Update(gameTime);
		}

		public override void CalculateCollisionBounds() {
			collisionBounds = new Rectangle(ExtensionMethods.intX(Position), ExtensionMethods.intY(Position), 64, 64);
		}

		public override void Draw(SpriteBatch spriteBatch) {
		}

		public Light GetLight() {
			light.Color = lightColor;
			light.Intensity = energy;
			// A wider radius than the path tiles' light, which uses 64.
			light.SetScale = 192f;
			light.Enabled = true;
			light.Position = new Vector2(Position.X + X, (float)(collisionBounds.Center.Y + Y));
			light.ShadowType = MelneTia.Scenes.Sandbox.Self.shadowtype;
			return light;
		}

		public void UpdateLight() {
			if (MelneTia.Scenes.Sandbox.Self.EnableLighting) {
				light.Intensity = energy;
				light.Position = new Vector2(Position.X + X, (float)(collisionBounds.Center.Y + Y));
			}
		}
	}
}
