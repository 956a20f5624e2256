/*
 * Builds a bloom image in two stages. A bright-pass effect draws the input into a chain of render
 * targets, each half the size of the last. The chain is then walked from the smallest level to the
 * largest: each level is blurred with two blur passes and added, doubled in size, onto the next
 * larger level. Finally the blurred largest level is drawn at 80% opacity over the original into
 * ShaderTarget, which Apply returns. All targets are created once in the constructor and released
 * in Dispose.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;
using System.Collections.Generic;

namespace MelneTia.Engine.Core
{
    internal class Bloom : Shader
    {

        private readonly Effect _blurEffect;

        /// <summary>
        /// Level i of each list is the ShaderTarget size divided by 2^(i+1) with integer division;
        /// for a 1280x720 target and numSamples 3 that gives 640x360, 320x180 and 160x90.
        /// </summary>
        private List<RenderTarget2D> _downSamplesRTs;
        /// <summary>
        /// _resultRTs holds numSamples-1 targets, and _resultRTs[i] matches the size of level i,
        /// because only levels that receive an upsampled smaller level need one.
        /// </summary>
        private List<RenderTarget2D> _horizontalBlurRTs, _verticalBlurRTs, _resultRTs;

        private readonly EffectParameter _bloomFactorParam;
        /// <summary>
        /// Apply needs at least 1 here, because its last step reads _verticalBlurRTs[0].
        /// </summary>
        private readonly int _numSamples;

        /// <summary>
        /// Reaches the bright-pass 'factor' parameter only through Prepare, so a change has no
        /// effect until Prepare is called.
        /// </summary>
        public float LightnessThreashold;

        public Bloom(int numSamples) : base("Shaders/BrightPass")
        {
            ShaderTarget = new RenderTarget2D(HeroGame.Self.GraphicsDevice, HeroGame.Self.Graphics.PreferredBackBufferWidth, HeroGame.Self.Graphics.PreferredBackBufferHeight);
            LightnessThreashold = 0.75f;

            _numSamples = numSamples;
            _downSamplesRTs = new List<RenderTarget2D>();
            _horizontalBlurRTs= new List<RenderTarget2D>();
            _verticalBlurRTs = new List<RenderTarget2D>();
            _resultRTs = new List<RenderTarget2D>();

            for (var i = 0; i < numSamples; i++)
            {
                _horizontalBlurRTs.Add(new RenderTarget2D(HeroGame.Self.GraphicsDevice, ShaderTarget.Width / (int)Math.Pow(2, i + 1), ShaderTarget.Height / (int)Math.Pow(2, i + 1)));
                _verticalBlurRTs.Add(new RenderTarget2D(HeroGame.Self.GraphicsDevice, ShaderTarget.Width / (int)Math.Pow(2, i + 1), ShaderTarget.Height / (int)Math.Pow(2, i + 1)));
                _downSamplesRTs.Add(new RenderTarget2D(HeroGame.Self.GraphicsDevice, ShaderTarget.Width / (int)Math.Pow(2, i + 1), ShaderTarget.Height / (int)Math.Pow(2, i + 1)));
                if (i < numSamples-1)
                    _resultRTs.Add(new RenderTarget2D(HeroGame.Self.GraphicsDevice, ShaderTarget.Width / (int)Math.Pow(2, i + 1), ShaderTarget.Height / (int)Math.Pow(2, i + 1)));
            }

            // In Apply, pass 0 of this effect fills _horizontalBlurRTs and pass 1 fills
            // _verticalBlurRTs.
            _blurEffect = Loader.Load<Effect>("Shaders/Blur", Loader.ContentGroup.LEVEL);
            _bloomFactorParam = Effect.Parameters["factor"];

        }

        public override void Prepare()
        {
            _bloomFactorParam.SetValue(LightnessThreashold);
        }

        public override RenderTarget2D Apply(SpriteBatch spriteBatch, Texture2D texture)
        {

            // Each level is drawn straight from the full input, scaled by 1/2^(i+1) so it fills
            // its target, with the bright pass applied; Immediate mode keeps the pass applied
            // before Draw in force for that draw.
            for (int i = 0; i < _numSamples; i++)
            {

                HeroGame.Self.GraphicsDevice.SetRenderTarget(_downSamplesRTs[i]);
                HeroGame.Self.GraphicsDevice.Clear(Color.Transparent);

                spriteBatch.Begin(SpriteSortMode.Immediate, BlendState.AlphaBlend);
                Effect.CurrentTechnique.Passes[0].Apply();
                spriteBatch.Draw(texture, Vector2.Zero, null, Color.White, 0f, Vector2.Zero, 1f / (float)Math.Pow(2, i + 1), 0, 0.5f);
                spriteBatch.End();

            }

            // Walks from the smallest level up, so each level's blur already includes every
            // smaller level.
            for (int i = _numSamples - 1; i >= 0; i--)
            {

                HeroGame.Self.GraphicsDevice.SetRenderTarget(_horizontalBlurRTs[i]);
                HeroGame.Self.GraphicsDevice.Clear(Color.Transparent);

                spriteBatch.Begin(SpriteSortMode.Immediate, BlendState.AlphaBlend);
                _blurEffect.CurrentTechnique.Passes[0].Apply();
                spriteBatch.Draw(_downSamplesRTs[i], Vector2.Zero, Color.White);
                spriteBatch.End();

                HeroGame.Self.GraphicsDevice.SetRenderTarget(_verticalBlurRTs[i]);
                HeroGame.Self.GraphicsDevice.Clear(Color.Transparent);

                spriteBatch.Begin(SpriteSortMode.Immediate, BlendState.AlphaBlend);
                _blurEffect.CurrentTechnique.Passes[1].Apply();
                spriteBatch.Draw(_horizontalBlurRTs[i], Vector2.Zero, Color.White);
                spriteBatch.End();

                // The largest level (i = 0) has no larger neighbour; its blur is used in the final
                // composite instead.
                if (i - 1 >= 0)
                {

                    HeroGame.Self.GraphicsDevice.SetRenderTarget(_resultRTs[i-1]);
                    HeroGame.Self.GraphicsDevice.Clear(Color.Transparent);

                    spriteBatch.Begin(SpriteSortMode.Immediate, BlendState.AlphaBlend);
                    // Drawn at scale 2 so the smaller blurred level covers the next level's full
                    // size, then that level's bright-pass image is alpha-blended over it.
                    spriteBatch.Draw(_verticalBlurRTs[i], Vector2.Zero, null, Color.White, 0f, Vector2.Zero, 2f, 0, 0.5f);
                    spriteBatch.Draw(_downSamplesRTs[i - 1], Vector2.Zero, Color.White);
                    spriteBatch.End();

                    // The sum goes through _resultRTs and is copied back here because a target
                    // cannot be drawn into while it is being read; the next iteration then blurs
                    // this combined image.
                    HeroGame.Self.GraphicsDevice.SetRenderTarget(_downSamplesRTs[i - 1]);
                    HeroGame.Self.GraphicsDevice.Clear(Color.Transparent);

                    spriteBatch.Begin(SpriteSortMode.Immediate, BlendState.AlphaBlend);
                    spriteBatch.Draw(_resultRTs[i-1], Vector2.Zero, null, Color.White, 0f, Vector2.Zero, 1f, 0, 0.5f);
                    spriteBatch.End();

                }


            }

            // The target is cleared to black, then the original input is drawn with the doubled
            // level-0 blur at 0.8 opacity on top.
            HeroGame.Self.GraphicsDevice.SetRenderTarget(ShaderTarget);
            HeroGame.Self.GraphicsDevice.Clear(Color.Black);

            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend);
            spriteBatch.Draw(texture, Vector2.Zero, Color.White);
            spriteBatch.Draw(_verticalBlurRTs[0], Vector2.Zero, null, Color.White*0.8f, 0f, Vector2.Zero, 2f, 0, 0.5f);
            spriteBatch.End();

            // Unbinding the target lets the caller sample ShaderTarget.
            HeroGame.Self.GraphicsDevice.SetRenderTarget(null);

            return ShaderTarget;

        }

        public override void Dispose()
        {
            // Repeated calls return here; on the first call the lists are nulled after their
            // targets are released.
            if (IsDisposed)
                return;

            foreach (RenderTarget2D rt in _downSamplesRTs)
                rt.Dispose();
            _downSamplesRTs = null;

            foreach (RenderTarget2D rt in _horizontalBlurRTs)
                rt.Dispose();
            _horizontalBlurRTs = null;

            foreach (RenderTarget2D rt in _verticalBlurRTs)
                rt.Dispose();
            _verticalBlurRTs = null;

            foreach (RenderTarget2D rt in _resultRTs)
                rt.Dispose();
            _resultRTs = null;

            base.Dispose();

        }

    }
}
