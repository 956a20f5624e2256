/*
 * Runs a two-pass blur effect over a texture at a fixed 853x360 resolution, with Progress and R,
 * G, B fed to the effect by Prepare. Pass 0 writes into ShaderTarget, and pass 1 reads that back
 * into a second target, which both Apply and Apply2 return. Apply2 first copies its input into a
 * private target. Dispose releases the two extra targets before calling the base class.
 */
using MelneTia;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace MelneTia.Engine.Core
{
    internal class GBlur : Shader
    {

        /// <summary>
        /// Holds the second-pass result and is what both Apply methods return, not ShaderTarget.
        /// </summary>
        private readonly RenderTarget2D _verticalBlurRTs;
        private readonly RenderTarget2D _tempRt;
        public float Progress, R, G, B;

        private readonly EffectParameter _gblurProgressParam, _gblurRParam, _gblurGParam, _gblurBParam;

        public GBlur() : base("Shaders/gBlur")
        {

            ShaderTarget = new RenderTarget2D(HeroGame.Self.GraphicsDevice, 853, 360);
            _verticalBlurRTs = new RenderTarget2D(HeroGame.Self.GraphicsDevice, 853, 360);
            _tempRt = new RenderTarget2D(HeroGame.Self.GraphicsDevice, 853, 360);

            // All four start at 1 and reach the effect only when Prepare is called.
            R = G = B = Progress = 1;

            // Set once here; Prepare does not change it.
            Effect.Parameters["TexSize"].SetValue(new Vector2(1f / 360, 1f / 640));

            _gblurProgressParam = Effect.Parameters["progress"];
            _gblurRParam = Effect.Parameters["r"];
            _gblurGParam = Effect.Parameters["g"];
            _gblurBParam = Effect.Parameters["b"];
        }

        public override void Prepare()
        {
            _gblurProgressParam.SetValue(Progress);
            _gblurRParam.SetValue(R);
            _gblurGParam.SetValue(G);
            _gblurBParam.SetValue(B);
        }

        public override RenderTarget2D Apply(SpriteBatch spriteBatch, Texture2D texture)
        {

            HeroGame.Self.GraphicsDevice.SetRenderTarget(ShaderTarget);
            HeroGame.Self.GraphicsDevice.Clear(Color.Black);
            // Immediate mode keeps the pass applied just before Draw in force for that draw.
            spriteBatch.Begin(SpriteSortMode.Immediate, BlendState.AlphaBlend);
            Effect.Techniques[0].Passes[0].Apply();
            spriteBatch.Draw(texture, Vector2.Zero, Color.White);
            spriteBatch.End();

            HeroGame.Self.GraphicsDevice.SetRenderTarget(_verticalBlurRTs);
            HeroGame.Self.GraphicsDevice.Clear(Color.Black);
            spriteBatch.Begin(SpriteSortMode.Immediate, BlendState.AlphaBlend);
            Effect.Techniques[0].Passes[1].Apply();
            spriteBatch.Draw(ShaderTarget, Vector2.Zero, Color.White);
            spriteBatch.End();

            // The render target is still set to _verticalBlurRTs on return, unlike Bloom.Apply,
            // which unbinds it.
            return _verticalBlurRTs;
        }

        public RenderTarget2D Apply2(SpriteBatch spriteBatch, Texture2D texture)
        {

            // Copying the input into _tempRt first means the passes read only from this class's
            // own targets, so texture may even be this shader's ShaderTarget, which pass 0 then
            // overwrites.
            HeroGame.Self.GraphicsDevice.SetRenderTarget(_tempRt);
            HeroGame.Self.GraphicsDevice.Clear(Color.Black);
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend);
            spriteBatch.Draw(texture, Vector2.Zero, Color.White);
            spriteBatch.End();


            HeroGame.Self.GraphicsDevice.SetRenderTarget(ShaderTarget);
            HeroGame.Self.GraphicsDevice.Clear(Color.Black);
            spriteBatch.Begin(SpriteSortMode.Immediate, BlendState.AlphaBlend);
            Effect.Techniques[0].Passes[0].Apply();
            spriteBatch.Draw(_tempRt, Vector2.Zero, Color.White);
            spriteBatch.End();

            HeroGame.Self.GraphicsDevice.SetRenderTarget(_verticalBlurRTs);
            HeroGame.Self.GraphicsDevice.Clear(Color.Black);
            spriteBatch.Begin(SpriteSortMode.Immediate, BlendState.AlphaBlend);
            Effect.Techniques[0].Passes[1].Apply();
            spriteBatch.Draw(ShaderTarget, Vector2.Zero, Color.White);
            spriteBatch.End();


            return _verticalBlurRTs;
        }

        public override void Dispose()
        {
            // A second call returns here before touching the targets.
            if (IsDisposed)
                return;

            _verticalBlurRTs.Dispose();
            _tempRt.Dispose();
            base.Dispose();
        }

    }
}
