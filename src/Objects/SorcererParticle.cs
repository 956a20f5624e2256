/*
 * A particle that also emits a reddish point light whose intensity follows the particle's alpha,
 * so the glow fades along with it. Update syncs the light before the base particle update runs.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MelneTia;
using MelneTia.Engine.Core.Particles;
using Penumbra;
using MelneTia.Engine.Core.Objects;
using MelneTia.Scenes;

namespace MelneTia.Objects
{
    class SorcererParticle : Particle, ILightSource
    {
        private PointLight light = new PointLight();

        public SorcererParticle(Texture2D texture, Vector2 pos) : base(texture, pos)
        {

        }
        
        /// <summary>
        /// The light is synced before base.Update, so it carries the alpha and position from before
        /// this update's base step.
        /// </summary>
        public override void Update()
        {
            UpdateLight();
            base.Update();
        }
        
        public Light GetLight()
        {
            light.Color = new Color(255, 80, 80);
            // Alpha drives brightness, so a fully faded particle gives zero light.
            light.Intensity = alpha;
            light.SetScale = 96f;
            light.Enabled = true;
            light.Position = position;
            light.ShadowType = Sandbox.Self.shadowtype;
            return light;
        }

        public void UpdateLight()
        {
            if (!Sandbox.Self.EnableLighting)
                return;

            light.Intensity = alpha;
            light.Position = position;
        }
    }
}
