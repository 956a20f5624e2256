/*
 * Demo start screen. Start loads the splash texture, loads save slot 0 and creates a fresh
 * SwitchManager stage. Each Update, while A is held on the current gamepad or any keyboard key is
 * down, it switches to the Sandbox scene with parameters {1, 1, 0}. Draw clears the HUD render
 * target to black and draws the splash over it.
 */
using MelneTia.Core.SceneManagement;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace MelneTia.Scenes
{
    class InicioDemo : SceneBase
    {
        Texture2D texture;
        public override void Start(params int[] parameters)
        {
            texture = Loader.LoadTexture("telaInicioDemo");
            Save.LoadGame(0);
            SwitchManager.stage = new SwitchManager();
        }
        public override void Update(GameTime gameTime)
        {
            // These are held-state checks, not new-press checks, so a key already down when the
            // scene starts triggers on the first Update.
            if (Core.Controller.currentGamepad.IsButtonDown(Microsoft.Xna.Framework.Input.Buttons.A) || Core.Controller.currentKeyboardState.GetPressedKeys().Length != 0)
            {
                SceneManager.SetScene(new Sandbox(), true, true, new int[] { 1, 1, 0 });
            }
             
        }


        public override void Draw(SpriteBatch spriteBatch)
        {
            HeroGame.Self.GraphicsDevice.SetRenderTarget(HeroGame.Self.HudRenderTarget);
            HeroGame.Self.GraphicsDevice.Clear(Color.Black);
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp);
            spriteBatch.Draw(texture, Vector2.Zero, Color.White);
            spriteBatch.End();
        }

        public override void Terminate(bool releaseSounds, SceneBase nextScene)
        {
            base.Terminate(releaseSounds, nextScene);

        }
    }
}
