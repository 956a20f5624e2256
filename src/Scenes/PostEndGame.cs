/*
 * Post-ending sequence in two phases that share one frame counter. First a language-dependent text
 * image fades in, holds and fades out. When its alpha reaches 0 the counter resets and an audio
 * phase begins: a falling sound, then a looping push sound that pans gradually and fades. At frame
 * 700 of that phase the save is pointed at map position 1 and StageLoading starts with {0, 1, 2}.
 */
using MelneTia.Core;
using MelneTia.Core.SceneManagement;
using MelneTia.Engine;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace MelneTia.Scenes
{
    class PostEndGame : SceneBase
    {

        Object2D textImage;

        int counter;

        /// <summary>
        /// All timings are Update counts. The first two apply to the text phase, and the rest count
        /// from the reset that starts the audio phase.
        /// </summary>
        int timeToFadeIn = 50;
        int timeToFadeOut = 300;
        int timeToPlaySound1 = 50;
        int timeToPlaySound2 = 250;
        int timeToStop = 600;
        int timeToEnd = 700;

        /// <summary>
        /// False during the text fade; set once alpha drops to 0 or below.
        /// </summary>
        bool audioPart;

        float pushingPan;
        float pushingVolume;

        /// <summary>
        /// Channel of the looping push sound, assigned at timeToPlaySound2 and adjusted on later
        /// frames.
        /// </summary>
        FMOD.Channel pushingFx;

        public override void Start(params int[] parameters)
        {
            textImage = new Object2D(Loader.LoadLanguageDependentTexture("Menu/nova_aventura"));
            textImage.alpha = 0;
            textImage.Position = new Vector2(426, 180);
            textImage.Scale = new Vector2(.75f, .75f);

            SoundManager.CreateSound("fallingFx", "Content/Sound/Level 4/Heroi caindo 43.ogg", FMOD.MODE.LOOP_OFF | FMOD.MODE._2D);
            SoundManager.CreateSound("pushingFx", "Content/Sound/Level 4/Empurrar objeto.ogg", FMOD.MODE.LOOP_NORMAL | FMOD.MODE._2D);
        }

        public override void Update(GameTime gameTime)
        {
            counter++;

            if (!audioPart)
            {
                // Frames 51–299 add 0.01 per frame and frames from 301 on subtract it. The exact
                // boundary frames 50 and 300 change nothing.
                if (counter > timeToFadeIn && counter < timeToFadeOut)
                {
                    textImage.alpha += .01f;
                }
                else if (counter > timeToFadeOut)
                {
                    textImage.alpha -= .01f;

                    if(textImage.alpha <= 0)
                    {
                        audioPart = true;
                        // The reset makes the audio timings count from the moment the text has
                        // faded out.
                        counter = 0;
                    }
                }
            }
            else
            {
                if(counter == timeToPlaySound1)
                {
                    SoundManager.PlaySound("fallingFx", false, ChannelGroupManager.GlobalSound);
                }
                else if(counter == timeToPlaySound2)
                {
                    pushingFx = SoundManager.PlaySound("pushingFx", false, ChannelGroupManager.GlobalSound);
                    // The pan starts centred. Adding 0.003 on each of frames 251–599 (349 steps)
                    // brings it to about 1.05 by frame 599.
                    pushingPan = 0;
                    pushingVolume = 1;
                }
                else if(counter > timeToPlaySound2 && counter < timeToStop)
                {
                    pushingPan += .003f;
                    pushingFx.setPan(pushingPan);
                }
                else if(counter > timeToStop && counter < timeToEnd)
                {
                    // The volume drops 0.01 on each of frames 601–699 (99 steps), from 1 to about
                    // 0.01. Frame 600 matches no branch.
                    pushingVolume -= .01f;
                    pushingFx.setVolume(pushingVolume);
                }
                else if(counter == timeToEnd)
                {
                    // Only fills StageSave when it is empty; an existing one is kept.
                    if (Save.StageSave == null)
                        Save.StageSave = Save.CurrentSave;
                    Save.CurrentSave.saveInfo.heroPosOnMap = 1;
                    // Runs only when the counter equals 700 exactly; later frames match no branch.
                    SceneManager.SetScene(new StageLoading(), true, true, new int[] { 0, 1, 2 });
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
