/*
 * Runs a glitch mask effect whose settings are re-rolled at random on countdowns counted in
 * Prepare calls. The constructor loads the mask texture, makes an 853x360 render target, sets a
 * fixed green-line strength and caches each parameter handle. Prepare turns the shader on only
 * while GlitchnessBoxes or GlitchnessLines is above zero. While on, it pushes both glitchness
 * values each call and runs two separate countdowns. The lines countdown re-rolls the green level.
 * The boxes countdown re-rolls the box level, offsets, UV inversions, colour change, the I1 and I2
 * values and the mask tiling.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace MelneTia.Engine.Core
{
    class GlitchAlphaShader : Shader
    {
        Texture2D _glitchTexture;
        /// <summary>
        /// Only X and Y are re-rolled; Z and W stay at 1.
        /// </summary>
        Vector4 _glitchTiling;

        private readonly EffectParameter _glitchTilingParam,_BoxesLevelParam,_GreenLevelParam,_glitchnessBoxesParam,_glitchnessLinesParam
            ,_BoxOffsetXParam,_BoxOffsetYParam,_InvertUVxParam,_InvertUVyParam,_changeColorsParam,_alphaControl,_alphaAditionBoxes,_alphaAditionLines,
            _I1cxParam,_I1cyParam,_I2cxParam,_I2cyParam;

        public float GlitchnessBoxes;
        public float GlitchnessLines;

        /// <summary>
        /// Both counters start at 0, so the first enabled Prepare re-rolls everything at once.
        /// </summary>
        int _delayCounter;
        int _delayCounterLines;
        /// <summary>
        /// With 10 the counter is reset to 10 and must count down to 0 before firing again, so a
        /// re-roll happens on every 11th enabled Prepare.
        /// </summary>
        public int RandomDelay=10;
        /// <summary>
        /// AlphaControlParam is sent on every enabled Prepare. The two addition values are sent
        /// only on a boxes re-roll, so a change to them shows up at the next re-roll.
        /// </summary>
        public float AlphaControlParam=2, AlphaAditionBoxesParam=-0.2f, AlphaAditionLinesParam = -0.2f;
        public int RandomDelayLines=10;
        
        public GlitchAlphaShader() : base("Shaders/GlitchAlpha")
        {
            _glitchTexture = Loader.LoadTexture("Objects/Glitch", Loader.ContentGroup.LEVEL);
            _glitchTiling = new Vector4(0, 0, 1, 1);
            
            ShaderTarget = new RenderTarget2D(HeroGame.Self.GraphicsDevice, 853, 360);

            Effect.Parameters["MaskTexture"].SetValue(_glitchTexture);
            Effect.Parameters["_GreenLinesStrenght"].SetValue(0.15f);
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
            _alphaControl = Effect.Parameters["_alphaControl"];
            _alphaAditionBoxes = Effect.Parameters["_alphaAditionBoxes"];
            _alphaAditionLines = Effect.Parameters["_alphaAditionLines"];
            _glitchnessBoxesParam = Effect.Parameters["_GlitchnessBoxes"];
            _glitchnessLinesParam = Effect.Parameters["_GlitchnessGreens"];
            _glitchTilingParam = Effect.Parameters["glitchTiling"];
        }

        public override void Prepare()
        {
            // While disabled nothing is pushed and neither counter moves, so the effect keeps its
            // last values until re-enabled.
            Enabled = GlitchnessBoxes > 0 || GlitchnessLines > 0;

            if (Enabled)
            {
                _glitchnessBoxesParam.SetValue(GlitchnessBoxes);
                _glitchnessLinesParam.SetValue(GlitchnessLines);

                // Post-decrement tests the value before it drops: a counter at 0 fires now and
                // goes back to RandomDelayLines.
                var _delCountBef = _delayCounterLines--;
                if (_delCountBef <= 0)
                {
                    _delayCounterLines = RandomDelayLines;
                    _GreenLevelParam.SetValue(RNG.NextFloat());
                }

                //define o aparecimento do mask _glitchTexture
                _alphaControl.SetValue(AlphaControlParam);

                var _delayCountBef = _delayCounter--;
                if (_delayCountBef <= 0)
                {
                    _delayCounter = RandomDelay;
                    _alphaAditionBoxes.SetValue(AlphaAditionBoxesParam);
                    _alphaAditionLines.SetValue(AlphaAditionLinesParam);
                    _BoxesLevelParam.SetValue(RNG.NextFloat());
                    // (x - 0.5) * 0.2 maps x from 0..1 to -0.1..0.1, so a box shifts by at most a
                    // tenth of the texture.
                    _BoxOffsetXParam.SetValue((RNG.NextFloat() - 0.5f) * 0.2f);
                    _BoxOffsetYParam.SetValue((RNG.NextFloat() - 0.5f) * 0.2f);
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
