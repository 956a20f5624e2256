/*
 * Drives a glitch effect whose box and line strengths rise and fall like thrown objects. A jump
 * sets a velocity, and each Prepare call pulls that velocity down by a fixed gravity and adds it
 * to the strength. The effect turns itself on while either strength is above zero. While on, it
 * re-randomizes its offsets, inversions, colour change and mask tiling every few calls. The jump
 * methods may be called at any time, and the change shows on the next Prepare.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace MelneTia.Engine.Core
{
    internal class GlitchShader : Shader
    {

        private Texture2D _glitchTexture;
        /// <summary>
        /// Z and W stay 1; only X and Y are randomized in Prepare.
        /// </summary>
        private Vector4 _glitchTiling;

        private readonly EffectParameter _glitchTilingParam;
        private readonly EffectParameter _BoxesLevelParam;
        private readonly EffectParameter _GreenLevelParam;
        private readonly EffectParameter _glitchnessBoxesParam;
        private readonly EffectParameter _glitchnessLinesParam;
        private readonly EffectParameter _BoxOffsetXParam;
        private readonly EffectParameter _BoxOffsetYParam;
        private readonly EffectParameter _InvertUVxParam;
        private readonly EffectParameter _InvertUVyParam;
        private readonly EffectParameter _changeColorsParam;
        private readonly EffectParameter _I1cxParam;
        private readonly EffectParameter _I1cyParam;
        private readonly EffectParameter _I2cxParam;
        private readonly EffectParameter _I2cyParam;

        /// <summary>
        /// Counts Prepare calls between re-randomizations; it starts at 0, so the first enabled
        /// call randomizes at once.
        /// </summary>
        private int _delayCounter;
        private float _glitchnessBoxes;
        private float _glitchnessLines;

        private float _boxesVelocity;
        private float _linesVelocity;
        private int _randomDelay = 10;

        /// <summary>
        /// Subtracted from both velocities on each Prepare call, then clamped to -1..1.
        /// </summary>
        private float _effectGravity = -0.003f;

        public GlitchShader() : base("Shaders/Glitch")
        {

            _glitchTexture = Loader.LoadTexture("Objects/Glitch", Loader.ContentGroup.LEVEL);
            _glitchTiling = new Vector4(0, 0, 1, 1);
            ShaderTarget = new RenderTarget2D(HeroGame.Self.GraphicsDevice, 853, 360);

            Effect.Parameters["MaskTexture"].SetValue(_glitchTexture);
            Effect.Parameters["_GreenLinesStrenght"].SetValue(0.03f);
            _BoxesLevelParam = Effect.Parameters["_BoxesLevel"];
            _GreenLevelParam = Effect.Parameters["_GreenLevel"];
            _BoxOffsetXParam = Effect.Parameters["_BoxOffsetX"];
            _BoxOffsetYParam = Effect.Parameters["_BoxOffsetY"];
            _InvertUVxParam = Effect.Parameters["_InvertUVx"];
            _InvertUVyParam = Effect.Parameters["_InvertUVy"];
            _changeColorsParam = Effect.Parameters["_changeColors"];
            _I1cxParam = Effect.Parameters["_I1cx"];
            _I1cyParam = Effect.Parameters["_I1cy"];
            _I2cxParam = Effect.Parameters["_I2cx"];
            _I2cyParam = Effect.Parameters["_I2cy"];
            _glitchnessBoxesParam = Effect.Parameters["_GlitchnessBoxes"];
            _glitchnessLinesParam = Effect.Parameters["_GlitchnessGreens"];
            _glitchTilingParam = Effect.Parameters["glitchTiling"];

        }

        /// <summary>
        /// Replaces the current velocity rather than adding to it, as JumpLineValue does for lines.
        /// </summary>
        public void JumpBoxesValue(float jumpValue)
        {
            _boxesVelocity = jumpValue;
        }

        public void JumpLineValue(float jumpValue)
        {
            _linesVelocity = jumpValue;
        }

        public override void Prepare()
        {

            // Example from rest with JumpBoxesValue(0.03): over ten calls the velocity goes 0.027,
            // 0.024 … 0 while the strength climbs to 0.135. The velocity then turns negative and
            // brings the strength back to 0 about nine calls later. After that the velocity keeps
            // falling to -1 while the strength stays clamped at 0.
            _boxesVelocity = MathHelper.Clamp(_boxesVelocity + _effectGravity, -1, 1);
            _linesVelocity = MathHelper.Clamp(_linesVelocity + _effectGravity, -1, 1);
            _glitchnessBoxes = MathHelper.Clamp(_glitchnessBoxes + _boxesVelocity, 0, 1);
            _glitchnessLines = MathHelper.Clamp(_glitchnessLines + _linesVelocity, 0, 1);

            // Recomputed on every call, so an Enabled value set from outside lasts only until the
            // next Prepare.
            Enabled = _glitchnessBoxes > 0 || _glitchnessLines > 0;

            if (Enabled)
            {

                _glitchnessBoxesParam.SetValue(_glitchnessBoxes);
                _glitchnessLinesParam.SetValue(_glitchnessLines);

                // The counter is compared before it drops, so with _randomDelay 10 the values
                // change on every eleventh enabled call; it does not tick while the effect is
                // disabled.
                if (_delayCounter-- <= 0)
                {

                    _delayCounter = _randomDelay;
                    _BoxesLevelParam.SetValue(RNG.NextFloat());
                    _GreenLevelParam.SetValue(RNG.NextFloat());
                    _BoxOffsetXParam.SetValue(RNG.NextFloat() - 0.5f);
                    _BoxOffsetYParam.SetValue(RNG.NextFloat() - 0.5f);
                    _InvertUVxParam.SetValue(RNG.NextFloat());
                    _InvertUVyParam.SetValue(RNG.NextFloat());
                    _changeColorsParam.SetValue(RNG.NextFloat());
                    _I1cxParam.SetValue(RNG.NextFloat());
                    _I1cyParam.SetValue(RNG.NextFloat());
                    _I2cxParam.SetValue(RNG.NextFloat());
                    _I2cyParam.SetValue(RNG.NextFloat());
                    _glitchTiling.X = RNG.NextFloat();
                    _glitchTiling.Y = RNG.NextFloat();
                    _glitchTilingParam.SetValue(_glitchTiling);

                }
            }

        }

    }
}
