/*
 * Shows the end-of-demo image for a fixed number of updates, then returns to InicioDemo through
 * the longer SetScene overload.
 */
#region

using BmFont;
using MelneTia.Core;
using MelneTia.Core.SceneManagement;
using MelneTia.Engine;
using MelneTia.src.Engine;
using FMOD;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

#endregion

namespace MelneTia.Scenes
{
    class FimDemo : SceneBase
    {
        Texture2D texture;
        int counter;

        public override void Start(params int[] parameters)
        {      
            texture = Loader.LoadTexture("telaFimDemo", Loader.ContentGroup.LEVEL);
            // counter counts down from 500. The post-decrement tests the old value, so 500 through
            // 0 fail and the switch comes on the 502nd update.
            counter = 500;
        }

        public override void Update(GameTime gameTime)
        {
            if (counter-- < 0)
            {
                SceneManager.SetScene(new InicioDemo(), false, true, 1, 1, 0);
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
    }
}
