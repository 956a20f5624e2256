/*
 * A switch-driven indicator lamp that fades a lit overlay and a green point light in and out as a
 * stage switch changes. It also copies that switch into the local switch of the same name on every
 * update. Update steps the brightness and pushes it to the light. GetLight configures the same
 * PointLight instance and returns it to the lighting system.
 */
using MelneTia.Engine.Core.Objects;
using MelneTia.Scenes;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Penumbra;

namespace MelneTia.Objects.GameObjects {
    class Greenlight : Object2D, ILightSource {
        public Greenlight(string targetSwitch) : base(Loader.LoadTexture("Objects/greenlight", Loader.ContentGroup.LEVEL)) {
            switchy = SwitchManager.stage.GetSwitch(targetSwitch);
            localSwitchy = SwitchManager.local.GetSwitch(targetSwitch);
            collidesWithSolid = false;
            isSolid = false;
        }

        public override void Update(GameTime gameTime) {
            // Brightness moves by 0.01 per update, so a full fade in either direction takes 100
            // updates.
            if (switchy.value && value < 1) value = value.StepTowards(1, 0.01f);
            else value = value.StepTowards(0, 0.01f);
            // Copied from stage to local on every update, so anything reading the local switch
            // follows the stage switch.
            localSwitchy.value = switchy.value;
            UpdateLight();
            base.Update(gameTime);
        }

        public override void Draw(SpriteBatch spriteBatch) {
            spriteBatch.Draw(texture, Position, new Rectangle(0, 0, 16, 16), Color.White);
            // The unlit frame is drawn first, then the lit frame on top, scaled by brightness.
            spriteBatch.Draw(texture, Position, new Rectangle(16, 0, 16, 16), Color.White * value);
        }

        // ---- LIGHTS ----

        Switch localSwitchy;
        Switch switchy;
        float value;

        PointLight light = new PointLight();

        public Light GetLight() {
            light.Color = Color.LightGreen;
            light.Intensity = value;
            light.SetScale = 80;
            light.Enabled = true;
            // The +8 centres the light on the 16 by 16 sprite.
            light.Position = new Vector2(Position.intX() + 8, Position.intY() + 8);
            light.ShadowType = Sandbox.Self.shadowtype;
            return light;
        }

        public void UpdateLight() {
            // Skipped when lighting is off; the brightness still fades for the overlay.
            if (!Sandbox.Self.EnableLighting) return;
            light.Intensity = value;
            light.Position = new Vector2(Position.intX() + 8, Position.intY() + 8);
        }
    }
}
