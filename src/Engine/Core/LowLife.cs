/*
 * Pulses a tint effect. While Enabled, each Prepare call advances a sine phase and smooths the
 * result. It then sends that value to the effect together with two colour vectors and a clamped
 * effectiveness value.
 */
using MelneTia;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;

namespace MelneTia.Engine.Core
{
    internal class LowLifeShader : Shader
    {

        public Vector4 MultiplyColor, AddColor;
        private float _progress;
        private float _progressVariation;
        private float _smoothProgress;
        private float _effectiveness = 1;

        private readonly EffectParameter _progressParam;
        private readonly EffectParameter _colorParam;
        private readonly EffectParameter _addColorParam;
        private readonly EffectParameter _effectivenessParam;

        public LowLifeShader() : base("Shaders/LowLife")
        {

            MultiplyColor = new Vector4(-2f, 0.4f, 0.4f, 1);
            AddColor = new Vector4(1, -1.4f, -1.4f, 1);
            ShaderTarget = new RenderTarget2D(HeroGame.Self.GraphicsDevice, 853, 360);

            _colorParam = Effect.Parameters["color"];
            _progressParam = Effect.Parameters["progress"];
            _addColorParam = Effect.Parameters["addColor"];
            _effectivenessParam = Effect.Parameters["effectiveness"];
            Effect.Parameters["pi"].SetValue(3.14f);

        }

        public void Reset()
        {
            _progressVariation = 0;
            _smoothProgress = 0;
            // 1.3 is above the 0.9 cap applied when the value is sent, so the shader sees 0.9
            // until the stored value falls below it.
            _effectiveness = 1.3f;
        }

        public override void Prepare()
        {
            if (Enabled)
            {
                _effectiveness = _effectiveness.StepTowards(0.2f, 0.005f);
                // |sin| repeats every π, so at 0.04 per call one pulse takes about 79 calls.
                _progressVariation += 0.04f;
                _progress = Math.Abs((float)Math.Sin(_progressVariation));
                _progress = MathHelper.Clamp(_progress, 0, 0.9f);
                _progress *= 0.5f;
                // The result spans -0.05 to 0.4: an |sin| of 1 is capped to 0.9, halved to 0.45,
                // then reduced by 0.05.
                _progress -= 0.05f;
                // Moves 10% of the remaining gap per call, which softens the pulse.
                _smoothProgress = MathHelper.Lerp(_smoothProgress, _progress, 0.1f);
                _colorParam.SetValue(MultiplyColor);
                _addColorParam.SetValue(AddColor);
                _effectivenessParam.SetValue(MathHelper.Clamp(_effectiveness, 0.2f, 0.9f));
                _progressParam.SetValue(_smoothProgress);
            }
        }

    }
}
