/*
 * Plays a timed splash sequence. Start loads three textures at zero alpha, then each Update call
 * advances a frame counter that fades them in and out one after another in staggered windows. Once
 * the counter passes 930, the scene switches to language selection, or to the menu if that throws.
 * Draw renders all three onto the HUD render target over black.
 */
using MelneTia.Core.SceneManagement;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;
using System.Diagnostics;

namespace MelneTia.Scenes
{
    internal class Logos : SceneBase
    {
        private Object2D logo1;
        private Object2D logo2;
        private Object2D logo3;
        /// <summary>
        /// Counts Update calls rather than elapsed time, so the sequence runs faster or slower with
        /// the update rate.
        /// </summary>
        private int counter;

        public override void Start(params int[] parameters)
        {
            logo1 = new Object2D(Loader.LoadTexture("Hud/logo2", Loader.ContentGroup.LEVEL));
            logo1.setOrigin(-0.15f, 0f);
            logo1.alpha = 0f;
            logo2 = new Object2D(Loader.LoadTexture("Hud/logo1", Loader.ContentGroup.LEVEL));
            logo2.setOrigin(-0.15f, 0f);
            logo2.alpha = 0f;
            logo3 = new Object2D(Loader.LoadTexture("Hud/logo3", Loader.ContentGroup.LEVEL));
            logo3.setOrigin(-0.15f, 0f);
            logo3.alpha = 0f;
        }

        public override void Update(GameTime gameTime)
        {
            counter++;

            if (counter.Between(30f, 200f))
            {
                // Lerp moves alpha 2% of the remaining distance toward 1 each frame, so after
                // about 170 frames it is near 1 - 0.98^170 ≈ 0.97.
                logo1.alpha = MathHelper.Lerp(logo1.alpha, 1f, 0.02f);
            }
            else if (counter.Between(200f, 930f))
            {
                // Fades out faster, at 5% of the remaining alpha per frame; each later logo's
                // windows start 300 frames after the previous logo's.
                logo1.alpha = MathHelper.Lerp(logo1.alpha, 0f, 0.05f);
            }

            if (counter.Between(330f, 500f))
            {
                logo2.alpha = MathHelper.Lerp(logo2.alpha, 1f, 0.02f);
            }
            else if (counter.Between(500f, 930f))
            {
                logo2.alpha = MathHelper.Lerp(logo2.alpha, 0f, 0.05f);
            }

            if (counter.Between(630f, 800f))
            {
                logo3.alpha = MathHelper.Lerp(logo3.alpha, 1f, 0.02f);
            }
            else if (counter.Between(800f, 930f))
            {
                logo3.alpha = MathHelper.Lerp(logo3.alpha, 0f, 0.05f);
            }

            if (counter > 930)
            {
                try
                {
                    SceneManager.SetScene(new LanguageSelection());
                }
                catch(Exception ex)
                {
                    // After tracing the error, the menu is opened with video loading turned off.
                    Trace.TraceError(ex.ToString());
                    Menu.LoadVideo = false;
                    SceneManager.SetScene(new Menu());
                }
            }
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            HeroGame.Self.GraphicsDevice.SetRenderTarget(HeroGame.Self.HudRenderTarget);
            // Clearing each frame gives the fading logos a black background.
            HeroGame.Self.GraphicsDevice.Clear(Color.Black);
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp, null, null, null);
            logo1.Draw(spriteBatch);
            logo2.Draw(spriteBatch);
            logo3.Draw(spriteBatch);
            spriteBatch.End();
        }

        public override void Terminate(bool releaseSounds, SceneBase nextScene)
        {
            base.Terminate(releaseSounds, nextScene);
        }
    }
}
