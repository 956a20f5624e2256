/*
 * Draws a circuit indicator tile: while the target switch is on it shows its lit frame with a
 * full-strength point light, and while the switch is off it shows a dim frame at half light
 * intensity.
 */
using MelneTia.Core;
using MelneTia.Engine.Core.Objects;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Penumbra;

namespace MelneTia.Objects.GameObjects
{
    class SwitchCircuit : Object2D, ILightSource
    {
        private Switch switchy;

        // Lighting
        private readonly PointLight light = new PointLight();
        
        public SwitchCircuit(int textureID, Rectangle area, string targetSwitch)
            : base(Loader.LoadTexture("Objects/pyr_source_" + textureID, Loader.ContentGroup.LEVEL))
        {
            setOrigin(0, 0);
            // Grows the area by 2 units on each side, so a 32 by 32 area at (100, 200) becomes a
            // 36 by 36 rectangle at (98, 198).
            area.Inflate(2, 2);
            collisionBounds = area;
            collidesWithSolid = false;

            isSolid = false;

            spriteLayer = 4;

            switchy = SwitchManager.local.GetSwitch(targetSwitch);
        }

        /// <summary>
        /// Left empty so the bounds set in the constructor are kept.
        /// </summary>
        public override void CalculateCollisionBounds()
        {
        }

        public override void Update(GameTime gameTime)
        {
            UpdateLight();
            base.Update(gameTime);
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            if (switchy.value)
            {
                // The lower 32 by 32 frame is the on state and the top frame is the off state.
                spriteBatch.Draw(texture, Position, new Rectangle(0, 32, 32, 32), Color.White);
            }
            else
            {
                spriteBatch.Draw(texture, Position, new Rectangle(0, 0, 32, 32), Color.White);
            }
        }

        public Light GetLight()
        {
            light.Color = new Color(128, 255, 255);
            light.Intensity = switchy.value ? 1 : 0.5f;
            light.SetScale = 96;
            light.Enabled = true;
            // Half a tile right of Position, at the vertical center of the bounds.
            light.Position = new Vector2(Position.X + ObjectFramework.TILESIZE / 2, collisionBounds.Center.Y);
            light.ShadowType = Scenes.Sandbox.Self.shadowtype;

            return light;
        }

        public void UpdateLight()
        {
            if (!Scenes.Sandbox.Self.EnableLighting)
                return;

            light.Intensity = switchy.value ? 1 : 0.5f;
            light.Position = new Vector2(Position.X + ObjectFramework.TILESIZE / 2, collisionBounds.Center.Y);
        }
    }
}
