/*
 * Fades a localised thank-you image in and out, then moves to Logos. At start it sets the
 * thanksForPlaying switch and saves the game.
 */
#region

using BmFont;
using MelneTia.Core;
using MelneTia.Core.SceneManagement;
using MelneTia.Engine;
using FMOD;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

#endregion

namespace MelneTia.Scenes
{
    internal class ThanksForPlaying : SceneBase
    {
        private Object2D textImage;        
        /// <summary>
        /// Timings are counted in updates. Fade-in runs while counter is 51 to 299 and fade-out
        /// from 301; at exactly 300 alpha does not change.
        /// </summary>
        int counter, timeToFadeIn = 50, timeToFadeOut = 300;
        private bool quit;


        public override void Start(params int[] parameters)
        {
            textImage = new Object2D(Loader.LoadLanguageDependentTexture("Objects/thanks", Loader.ContentGroup.LEVEL));
            textImage.alpha = 0;
            textImage.Position = new Vector2(426, 180);
            textImage.Scale = new Vector2(0.75f, 0.75f);

            // The switch is saved at once, before any of the fade plays.
            Save.CurrentSave.saveInfo.globalSwitches.SetSwitch("thanksForPlaying", true);
            Save.SaveGame();
        }

        public override void Update(GameTime gameTime)
        {
            counter++;
            if (counter > timeToFadeIn && counter < timeToFadeOut)
            {
                textImage.alpha += 0.01f;
            }
            else if (counter > timeToFadeOut)
            {
                textImage.alpha -= 0.01f;
                // quit makes the scene switch happen only once, although this branch keeps running
                // on later updates.
                if (textImage.alpha <= 0 && !quit)
                {
                    quit = true;

                    // StageSave falls back to the current save when it is unset, and the hero's
                    // map position is set to 1 before Logos opens.
                    if (Save.StageSave == null)
                    {
                        Save.StageSave = Save.CurrentSave;
                    }

                    Save.CurrentSave.saveInfo.heroPosOnMap = 1;

                    SceneManager.SetScene(new Logos(), true, true, 0, 1, 2);
                }
            }
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            HeroGame.Self.GraphicsDevice.SetRenderTarget(HeroGame.Self.HudRenderTarget);
            HeroGame.Self.GraphicsDevice.Clear(Color.Black);
            
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp);

            textImage.Draw(spriteBatch);

            spriteBatch.End();
        }

        public override void Terminate(bool releaseSounds, SceneBase nextScene)
        {
            base.Terminate(releaseSounds, nextScene);
        }

       
    }
}
