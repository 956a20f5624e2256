/*
 * Keeps a grayscale blend factor that Prepare passes to the effect; SetFactor clamps it to 0..1
 * unless ClampFactor is false.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace MelneTia.Engine.Core
{
    internal class Grayscale : Shader
    {

        private readonly EffectParameter _grayscaleFactorParam;

        private float _factor;
        /// <summary>
        /// Checked only inside SetFactor, so turning it on later does not re-clamp the stored
        /// value.
        /// </summary>
        public bool ClampFactor = true;

        public Grayscale() : base("Shaders/Grayscale")
        {

            ShaderTarget = new RenderTarget2D(HeroGame.Self.GraphicsDevice, 853, 360);

            _grayscaleFactorParam = Effect.Parameters["factor"];
            // Luma weights for red, green and blue; they sum to 1, so white stays white.
            Effect.Parameters["grayscaleMultiplier"].SetValue(new Vector3(0.3f, 0.59f, 0.11f));

        }
       

        public override void Prepare()
        {
            _grayscaleFactorParam.SetValue(_factor);
        }

        public void SetFactor(float nf)
        {
            _factor = nf;
            if (ClampFactor)
                _factor = MathHelper.Clamp(_factor, 0, 1);
        }

        public float GetFactor()
        {
            return _factor;
        }

    }
}
