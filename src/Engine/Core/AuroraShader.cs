/*
 * Draws a texture through the aurora effect into its own 853x360 render target. The constructor
 * binds three textures once and caches the Time and PosX parameter handles. Prepare copies the
 * public Time and CameraPositionX fields into those parameters, so callers set the fields and call
 * Prepare before Apply. Apply renders into ShaderTarget, switches back to the back buffer and
 * returns the target for later drawing.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace MelneTia.Engine.Core
{
    class AuroraShader : Shader
    {
        public float CameraPositionX;
        public float Time;
        private EffectParameter _TimeParameter;
        private readonly EffectParameter _PositionX;

        public AuroraShader(Texture2D tex1, Texture2D tex2, Texture2D tex3)
            : base("Shaders/AuroraBorealis")
        {
            ShaderTarget = new RenderTarget2D(HeroGame.Self.GraphicsDevice, 853, 360);
            Effect.Parameters["Texture1"].SetValue(tex1);
            Effect.Parameters["Texture2"].SetValue(tex2);
            Effect.Parameters["Texture3"].SetValue(tex3);
            _TimeParameter = Effect.Parameters["Time"];
            _PositionX = Effect.Parameters["PosX"];
        }

        public override void Prepare()
        {
            _TimeParameter.SetValue(Time);
            // The camera X is divided by the target width, so a camera at 1706 gives PosX 2.0 and
            // one at 426.5 gives 0.5.
            _PositionX.SetValue(CameraPositionX / 853f);
        }
                
        public override RenderTarget2D Apply(SpriteBatch spriteBatch, Texture2D texture)
        {
            HeroGame.Self.GraphicsDevice.SetRenderTarget(ShaderTarget);
            HeroGame.Self.GraphicsDevice.Clear(Color.Black);
            spriteBatch.Begin(SpriteSortMode.Immediate, BlendState.AlphaBlend);
            // In Immediate mode Begin applies its states at once, so setting samplers 0 to 2 here
            // overrides them for the three textures this draw uses.
            HeroGame.Self.GraphicsDevice.SamplerStates[0] = SamplerState.LinearClamp;
            HeroGame.Self.GraphicsDevice.SamplerStates[1] = SamplerState.LinearClamp;
            HeroGame.Self.GraphicsDevice.SamplerStates[2] = SamplerState.LinearClamp;
            var temp = HeroGame.Self.GraphicsDevice.Textures;
            // The pass is applied after Begin, so the effect's shader, not the SpriteBatch
            // default, draws the sprite below.
            Effect.Techniques[0].Passes[0].Apply();
            spriteBatch.Draw(texture, Vector2.Zero, Color.White);
            spriteBatch.End();
            
            // Rendering returns to the back buffer; otherwise later draws that frame would also
            // land in ShaderTarget.
            HeroGame.Self.GraphicsDevice.SetRenderTarget(null);
            return ShaderTarget;
        }
    }
}
