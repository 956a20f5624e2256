/*
 * A fixed energy source: CircuitPath.Initialize energizes any path that overlaps its area, which
 * is inflated 2 pixels per side so adjacent tiles count. It pulses a glow frame and a cyan light
 * in opposite phase.
 */
using MelneTia.Scenes;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Penumbra;
using System;

namespace MelneTia.Objects.GameObjects
{
    class CircuitSource : Object2D, Engine.Core.Objects.ILightSource
    {
        float counter;
        float wut;

        PointLight light = new PointLight();

        public CircuitSource(int textureID, Rectangle area) : base(Loader.LoadTexture("Objects/pyr_source_" + textureID, Loader.ContentGroup.LEVEL))
        {
            setOrigin(0, 0);

            area.Inflate(2, 2);

            collisionBounds = area;
            collidesWithSolid = false;
            spriteLayer = 1;
        }

        /// <summary>
        /// Left empty so the inflated area is never rebuilt from the position.
        /// </summary>
        public override void CalculateCollisionBounds()
        {

        }

        public override void Update(Microsoft.Xna.Framework.GameTime gameTime)
        {
            counter += 0.1f;

            // wut runs from 0 to 1 on a sine of counter; light intensity 0.75 - wut / 4 then runs
            // from 0.75 down to 0.5, so the light is brightest when the drawn glow is faintest.
            wut = (float)(0.5 + Math.Sin(counter) * 0.5f);
            UpdateLight();
            base.Update(gameTime);
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            spriteBatch.Draw(texture, Position, new Rectangle(0, 0, 32, 32), Color.White);
            spriteBatch.Draw(texture, Position, new Rectangle(0, 32, 32, 32), Color.White * wut);
        }

        public Penumbra.Light GetLight()
        {
            light.Color = new Color(128, 255, 255);
            light.Intensity = 0.75f - wut / 4f;
            light.SetScale = 128f;
            light.Enabled = true;
            light.Position = new Vector2(Position.X + 16, (float)collisionBounds.Center.Y);
            light.ShadowType = Sandbox.Self.shadowtype;

            return light;
        }

        public void UpdateLight()
        {
            if (!Sandbox.Self.EnableLighting)
            {
                return;
            }

            light.Intensity = 0.75f - wut / 4f;
            light.Position = new Vector2(Position.X + 16, (float)collisionBounds.Center.Y);
        }
    }
}
