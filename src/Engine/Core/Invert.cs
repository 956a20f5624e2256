/*
 * Each Prepare reads the 'OnSalaInvertida' switch and sends 1 to the effect's 'enabled' parameter
 * when it is set, 0 otherwise.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace MelneTia.Engine.Core
{
    internal class Invert : Shader
    {

        private readonly Switch _onSalaInvertida;

        private readonly EffectParameter _enabled;

        public Invert() : base("Shaders/Invert")
        {

            ShaderTarget = new RenderTarget2D(HeroGame.Self.GraphicsDevice, 853, 360);

            // Looked up once at construction; its value is read on every Prepare.
            _onSalaInvertida = SwitchManager.local.GetSwitch("OnSalaInvertida");

            _enabled = Effect.Parameters["enabled"];

        }

        public override void Prepare()
        {
            _enabled.SetValue(_onSalaInvertida.value ? 1f : 0f);
        }

    }
}
