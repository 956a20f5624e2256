/*
 * Draws a glowing object as a fixed base frame with a second frame pulsed over it, and drives a
 * point light whose brightness moves opposite to that pulse. Update advances the pulse value wut
 * and pushes it into the light through UpdateLight. GetLight fully configures the same light
 * instance and returns it.
 */
using System;
using MelneTia.Engine.Core.Objects;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MelneTia.Core;
using MelneTia.Scenes;
using MelneTia.Objects.Enemies;
using MelneTia.Engine;
using MelneTia.Engine.Core;
using Penumbra;

namespace MelneTia.Objects.GameObjects
{
    class AlienSource : Object2D, ILightSource
    {
        float counter = 0;
        float wut = 0;
        PointLight light = new PointLight();

        public AlienSource(Rectangle area) : base(Loader.LoadTexture("Objects/alien_source",Loader.ContentGroup.LEVEL))
        {
            this.setOrigin(0, 0);
            area.Inflate(2,2);
            // The stored bounds are the given area grown by 2 pixels on every side.
            // CalculateCollisionBounds is empty, so these bounds stay fixed.
            collisionBounds = area;
            collidesWithSolid = false;
            spriteLayer = 1;
        }

        public override void CalculateCollisionBounds()
        {

        }

        public override void Update(GameTime gameTime)
        {
            counter += 0.1f;
            // wut runs from 0 to 1. Because counter rises 0.1 per update, one full pulse takes
            // about 63 updates (2π / 0.1).
            wut = (float)(0.5 + Math.Sin(counter) * 0.5);
            
            UpdateLight();
            base.Update(gameTime);
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            spriteBatch.Draw(texture, Position, new Rectangle(0, 00, 32, 32),Color.White);
            spriteBatch.Draw(texture, Position, new Rectangle(0, 32, 32, 32), Color.White*wut);
        }
        
        public Light GetLight()
        {
            light.Color = new Color(128, 255, 255);
            // Intensity is 0.75 when wut is 0 and drops to 0.5 when wut is 1, so the light dims as
            // the overlay frame brightens.
            light.Intensity = 0.75f - (float)wut / 4;
            light.SetScale = 128;
            light.Enabled = true;
            light.Position = new Vector2(Position.X + 16, collisionBounds.Center.Y);
            light.ShadowType = Sandbox.Self.shadowtype;
            return light;
        }

        public void UpdateLight()
        {
            if (!Sandbox.Self.EnableLighting)
            {
                return;
            }

            light.Intensity = 0.75f - (float)wut / 4;
            light.Position = new Vector2(Position.X + 16, collisionBounds.Center.Y);
        }
    }
}
