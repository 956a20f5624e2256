/*
 * Title screen. Three copies of the intro video play with different origins, and when the intro
 * ends the scene swaps in a matching set of looping videos with their own sound cues. A frame
 * counter first starts the logo fade and later enables a pulsing "press any button" prompt. A
 * newly pressed key or gamepad input then switches to the Menu scene and sets the input type.
 * Terminate disposes all six video objects through separately kept references.
 */
using MelneTia.Core.SceneManagement;
using MelneTia.Engine;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;
using BmFont;
using System.IO;
using System.Linq;
using MelneTia.Core;

namespace MelneTia.Scenes
{
    class Intro: SceneBase
    {
        public Video video;
        public Video video2;
        FontRenderer subtitleFont;
        FontRenderer definitiveEditionFont;
        Object2D _definitiveEdition;
        /// <summary>
        /// Frame counter. It gates the logo fade and the input check in Update, and it is advanced
        /// twice per frame until the input phase begins.
        /// </summary>
        uint countCanPlay;
        float textAlpha;
        float logoAlpha;
        /// <summary>
        /// Phase of the sine wave that makes the prompt pulse.
        /// </summary>
        float alphaVariation;
        public Video videoL;
        public Video videoR;
        public Video video2L;
        public Video video2R;
        /// <summary>
        /// The intro videos are kept here because introEnd reassigns video, videoL and videoR to
        /// the loop videos. Terminate uses these references to dispose the intro copies.
        /// </summary>
        private Video videoIntro;
        private Video videoIntroL;
        private Video videoIntroR;

        public override void Start(params int[] parameters)
        {
            _definitiveEdition = new Object2D(Loader.LoadLanguageDependentTexture("Menu/definitiveW"));

            // The logo's vertical position depends on the current language.
            if (LanguageManager.GetCurrentLanguage() == "Portugues")
                _definitiveEdition.Position = new Vector2(426, 175);
            else
                _definitiveEdition.Position = new Vector2(426, 182);

            subtitleFont = new FontRenderer(FontLoader.Load(new StreamReader(@"Content/Fonts/iso8_16.fnt").BaseStream), Loader.LoadTexture(@"Fonts/iso8_16_0"));
            definitiveEditionFont = new FontRenderer(FontLoader.Load(new StreamReader(@"Content/Fonts/iso8_16.fnt").BaseStream), Loader.LoadTexture(@"Fonts/iso8_16_0"));
            videoL = Video.Create("Content/Objects/Videos/", LanguageManager.GetLanguageDependentFileName("TITULO"));
            // The three copies use origins 0, -1.15 and -0.15 so they are drawn at different
            // horizontal offsets; the loop copies below reuse the same three origins.
            videoL.videoObject.setOrigin(0, 0);

            // All three intro copies use introEnd as their end handler.
            videoL.VideoEnded = introEnd;
            videoL.Play();
            videoR = Video.Create("Content/Objects/Videos/", LanguageManager.GetLanguageDependentFileName("TITULO"));
            videoR.videoObject.setOrigin(-1.15f, 0);

            videoR.VideoEnded = introEnd;
            videoR.Play();
            video = Video.Create("Content/Objects/Videos/", LanguageManager.GetLanguageDependentFileName("TITULO"));
            video.videoObject.setOrigin(-.15f, 0);

            video.VideoEnded = introEnd;
            video.Play();

            this.video2L = Video.Create("Content/Objects/Videos/", LanguageManager.GetLanguageDependentFileName("TITULO_LOOP"));
            // The loop copies are created here but not played until introEnd. Each time one loops,
            // videoLooped replays the glow sound.
            video2L.IsLooping = true;
            video2L.videoObject.setOrigin(0, 0);

            this.video2L.VideoLooped = videoLooped;

            this.video2R = Video.Create("Content/Objects/Videos/", LanguageManager.GetLanguageDependentFileName("TITULO_LOOP"));
            video2R.IsLooping = true;
            video2R.videoObject.setOrigin(-1.15f, 0);

            this.video2R.VideoLooped = videoLooped;

            this.video2 = Video.Create("Content/Objects/Videos/", LanguageManager.GetLanguageDependentFileName("TITULO_LOOP"));
            video2.IsLooping = true;
            video2.videoObject.setOrigin(-.15f, 0);

            this.video2.VideoLooped = videoLooped;
            videoIntro = video;
            videoIntroL = videoL;
            videoIntroR = videoR;
            textAlpha = 0;
            logoAlpha = 0;

            SoundManager.CreateSound("video1", "Content/Sound/All/LDH_TITULO_ANIM_ENTRADA.wav", FMOD.MODE.LOOP_OFF | FMOD.MODE._2D);
            SoundManager.CreateSound("video2", "Content/Sound/All/LDH_TITULO_LOOP_BRILHO.wav", FMOD.MODE.LOOP_OFF | FMOD.MODE._2D);
            SoundManager.CreateSound("startmusic", "Content/Sound/All/Start.ogg", FMOD.MODE.LOOP_OFF | FMOD.MODE._2D);
            // Only the entrance sound starts now; "video2" and "startmusic" wait for introEnd.
            SoundManager.PlaySound("video1", false, ChannelGroupManager.SceneMusic);
        }

        private void introEnd()
        {
            // Update and Draw always read video, videoL and videoR, so reassigning them switches
            // both updating and drawing to the loop set.
            video = video2;
            video.Play();
            videoL = video2L;
            videoL.Play();
            videoR = video2R;
            videoR.Play();
            SoundManager.PlaySound("video2", false, ChannelGroupManager.SceneMusic);
            SoundManager.PlaySound("startmusic", false, ChannelGroupManager.SceneMusic);

        }

        private void videoLooped()
        {
            SoundManager.PlaySound("video2", false, ChannelGroupManager.SceneMusic);
        }

        public override void Update(GameTime gameTime)
        {
            video.Update(gameTime);
            videoL.Update(gameTime);
            videoR.Update(gameTime);

            // Postfix: the old value is compared, then incremented, and the else branch increments
            // again. If frame k starts at 2k, the logo fade starts at frame 60 (120 > 120 is
            // false, but 121 > 120 is true). This branch first runs at frame 91, where the counter
            // is 182.
            if (countCanPlay++ > 180)
            {
                alphaVariation += 0.05f;
                // Eases 5% per frame toward 1 + 0.4·sin(phase). The prompt fades in from 0 and
                // then oscillates around a target between 0.6 and 1.4.
                textAlpha = MathHelper.Lerp(textAlpha, 1f + (float)Math.Sin(alphaVariation) * 0.4f, 0.05f);

                // A key counts only if it is down now and was not down last frame, so keys held
                // from earlier do not skip the title.
                Microsoft.Xna.Framework.Input.Keys[] mDown = Controller.previousKeyboardState.GetPressedKeys();

                foreach (var k in Controller.currentKeyboardState.GetPressedKeys())
                {
                    if (!mDown.Contains(k))
                    {
                        SceneManager.SetScene(new Menu(), false, true, new int[] { });
                        Controller.currentInput = Controller.InputType.KEYBOARD;
                        // Returning at once stops this Update from also reacting to gamepad input
                        // after the scene change.
                        return;
                    }
                }

                // The gamepad path sets the input type before the scene switch, while the keyboard
                // path above sets the currentInput field after it.
                if (Controller.GetGamePadPressed() != Core.GamePadAction.GamePadInputs.NONE)
                {
                    Controller.SetCurrentInputType(Controller.InputType.CONTROLLER);
                    SceneManager.SetScene(new Menu(), false, true, new int[] { });
                    return;
                }
            }
            else
            {
                if (countCanPlay++ > 120)
                {
                    logoAlpha += 0.1f;
                }
            }




        }
        public override void Draw(SpriteBatch spriteBatch)
        {
            HeroGame.Self.GraphicsDevice.SetRenderTarget(HeroGame.Self.HudRenderTarget);
            HeroGame.Self.GraphicsDevice.Clear(Color.Black);
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp);
            // Draw order: the left and right copies first, then the main copy on top, followed by
            // the prompt.
            videoL.Draw(spriteBatch, 1f);
            videoR.Draw(spriteBatch, 1f);
            video.Draw(spriteBatch, 1f);
            subtitleFont.DrawText(spriteBatch, new Vector2(426,250), LanguageManager.GetHUDString("pressAnyButtom"), Color.White * textAlpha, FontRenderer.TextAlignment.Center);
            _definitiveEdition.color = Color.White * logoAlpha;
            spriteBatch.End();
        }

        public override void Terminate(bool releaseSounds, SceneBase nextScene)
        {
            // The disposal goes through the kept intro references and the loop fields, because
            // video, videoL and videoR may point at either set. Each is null-checked first.
            if(videoIntro != null)
                videoIntro.Dispose();
            if (videoIntroL != null)
                videoIntroL.Dispose();
            if (videoIntroR != null)
                videoIntroR.Dispose();
            if(video2 != null)
                video2.Dispose();
            if (video2L != null)
                video2L.Dispose();
            if (video2R != null)
                video2R.Dispose();
            base.Terminate(releaseSounds, nextScene);

        }
    }
}
