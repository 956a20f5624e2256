/*
 * Provides an invisible object that only carries a red point light; GetLight sets every light
 * property again on each call, while Update moves the light to the object's Position whenever
 * lighting is enabled.
 */
using MelneTia;
using MelneTia.Engine.Core.Objects;
using MelneTia.Scenes;
using Microsoft.Xna.Framework;
using Penumbra;

namespace MelneTia.Objects
{
    class DummyLightObject : Object2D, ILightSource
    {
        /// <summary>
        /// One light instance, reused by every GetLight and UpdateLight call.
        /// </summary>
        private PointLight light = new PointLight();

        public bool isOn = false;

        /// <summary>
        /// Passes null to the base, so the object has no texture of its own.
        /// </summary>
        public DummyLightObject() : base(null)
        {

        }

        public override void Update(GameTime gameTime)
        {
            UpdateLight();
            base.Update(gameTime);
        }

        public Light GetLight()
        {
            light.Color = Color.Red;
            light.Intensity = 1f;
            light.SetScale = 40f;
            light.Enabled = true;
            light.Position = Position;
            light.ShadowType = Sandbox.Self.shadowtype;
            return light;
        }

        public void UpdateLight()
        {
            if (!Sandbox.Self.EnableLighting)
                return;

            light.Position = Position;
        }
    }
}
