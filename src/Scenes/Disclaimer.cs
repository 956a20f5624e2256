/*
 * Shows a full-screen disclaimer image on the HUD target for a fixed number of updates, then
 * switches to InicioDemo.
 */
#region

using MelneTia.Core;
using MelneTia.Core.SceneManagement;
using MelneTia.Engine;
using FMOD;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

#endregion

namespace MelneTia.Scenes
{
    class Disclaimer : SceneBase
    {
        Texture2D texture;
        /// <summary>
        /// Counts updates since the scene started; nothing resets it.
        /// </summary>
        int counter;

        public override void Start(params int[] parameters)
        {
            texture = Loader.LoadTexture("disclaimer", Loader.ContentGroup.LEVEL);
        }

        public override void Update(GameTime gameTime)
        {
            // The post-increment compares the old value, so counts 0 through 720 fail and the
            // switch happens on the 722nd update.
            if (counter++ > 720)
            {
                SceneManager.SetScene(new InicioDemo());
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
