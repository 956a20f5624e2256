/*
 * A flickering point light that feeds a Penumbra light into the scene's lighting. GetLight builds
 * the Penumbra.PointLight from this object's fields and keeps it. Each Update then rewrites that
 * same light through UpdateLight, so GetLight has to run before any Update while Sandbox lighting
 * is enabled. Intensity and range both swing with the sine of counter, and Trigger toggles whether
 * the light is on.
 */
namespace MelneTia.Objects.LightSources
{
    using System;
    using MelneTia.Engine.Core.Objects;
    using MelneTia.Scenes;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;
    using Penumbra;

    internal class PointLight : Object2D, ILightSource
    {
        public float lightRange;
        public float lightIntensity;
        protected Color lightColor;
        protected bool active;
        public float counter;
        public float rangeVariance;

        public float intensityVariance;
        public float lightOffset;
        private float fov;
        private float angle;
        public bool deactivate;
        private Penumbra.PointLight light;

        public PointLight(Rectangle bounds, float intensity, int R, int G, int B, bool active, float offset, float fov = 360, double rotation = 0, bool deactivate = false)
            : base(null)
        {
            this.lightIntensity = intensity;
            // The range is half the bounds width; for example, a 100-wide rectangle gives 50.
            this.lightRange = bounds.Width / 2;
            this.lightColor = new Color(R, G, B);
            this.active = active;
            this.intensityVariance = 0.09f;
            this.rangeVariance = 2f;
            this.lightOffset = offset;
            // A random starting phase, so lights placed together do not flicker in step.
            this.counter = RNG.NextFloat(0f, 1.5f);
            this.visible = true;
            this.collidesWithSolid = false;
            this.ignoresCollision = true;
            if (fov == 0)
            {
                fov = 360;
            }

            this.deactivate = deactivate;
            this.fov = MathHelper.ToRadians(fov);
            this.angle = MathHelper.ToRadians((float)-rotation);
        }

        public override void Trigger()
        {
            this.active = !this.active;
        }

        public override void Update(GameTime gameTime)
        {
            this.UpdateLight();

            base.Update(gameTime);
        }

        public Light GetLight()
        {
            this.light = new Penumbra.PointLight();
            this.light.Color = this.lightColor;
            this.light.Intensity = this.lightIntensity + (float)(Math.Sin(this.counter) * this.intensityVariance);
            this.light.SetScale = (this.lightRange + (float)(Math.Sin(this.counter) * this.rangeVariance)) * 2;
            // Shows only when active and not deactivated; Trigger flips active but leaves
            // deactivate untouched.
            this.light.Enabled = this.active && !this.deactivate;
            this.light.AutoControlEnabled = true;
            // Offsets the light by lightRange on both axes, plus lightOffset on X.
            this.light.Position = new Vector2(this.Position.X + this.lightOffset + this.lightRange, this.Position.Y + this.lightRange);
            this.light.ShadowType = Sandbox.Self.shadowtype;
            this.light.OverrideDisabledWhenDistant = true;
            return this.light;
        }

        public void UpdateLight()
        {
            // With lighting disabled, the light is not rewritten and counter does not advance, so
            // the flicker pauses.
            if (!Sandbox.Self.EnableLighting)
            {
                return;
            }

            this.light.Color = this.lightColor;
            // With intensity 1 and variance 0.09, the value swings between 0.91 and 1.09. The
            // scale swings by ±2 around the diameter, e.g. 96..104 for range 50.
            this.light.Intensity = this.lightIntensity + (float)(Math.Sin(this.counter) * this.intensityVariance);
            this.light.SetScale = (this.lightRange + (float)(Math.Sin(this.counter) * this.rangeVariance)) * 2;
            this.light.Enabled = this.active && !this.deactivate;
            this.light.Position = new Vector2(this.Position.X + this.lightOffset + this.lightRange, this.Position.Y + this.lightRange);
            // At 0.05 per update, one full flicker cycle takes about 126 updates (2π / 0.05).
            this.counter += 0.05f;
        }
    }
}
