/*
 * Opening cutscene scene for level 9. When Menu.LoadVideo is set, Start creates a
 * language-specific non-looping video, subtitles, and separate music and voice tracks. After 152
 * seconds Update switches to StageLoading with parameters 9, 1, 0. Otherwise Start makes that
 * switch immediately. Update, Draw and Terminate check Menu.LoadVideo again, because the video and
 * subtitles exist only on that path.
 */
using MelneTia.Core;
using MelneTia.Core.SceneManagement;
using MelneTia.Engine;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;

using BmFont;
using MelneTia.src.Engine;

namespace MelneTia.Scenes
{
    internal class VideoStartDLCMortos : SceneBase
    {
        private Texture2D _pixel;
        private int _autoEndTime;
        private TimeSpan _autoTime;
        private FontRenderer _subtitleFont;
        private VideoSubtitleManager _videoSubtitle;

        public Video video;

        public override void Start(params int[] parameters)
        {
            if (Menu.LoadVideo)
            {
                // Picks the file name for the current language from the level 9 content folder.
                this.video = Video.Create("Content/Levels/9/", LanguageManager.GetLanguageDependentFileName("darkvilla"));
                this.video.IsLooping = false;
                this.video.Play();
                this.video.videoObject.Position = Vector2.Zero;
                this.video.videoObject.setOrigin(-0.15f, 0.0f);
                // Starts invisible; the first Update sets alpha to 1.
                this.video.videoObject.alpha = 0.0f;
                _videoSubtitle = new VideoSubtitleManager("darkvila", "Content/Objects/Videos/Subtitles/", ".xml");
                _subtitleFont = new FontRenderer(FontLoader.Load(new System.IO.StreamReader("Content/Fonts/iso8_16.fnt").BaseStream), Loader.LoadTexture("Fonts/iso8_16_0", Loader.ContentGroup.LEVEL));
                this._autoTime = new TimeSpan(0L);

                // Music and voices are separate non-looping sounds on different channel groups;
                // the voice file name carries the current language prefix.
                SoundManager.CreateSound("darkVila", "Content/Music/9/DarkVila/darkvila.ogg", FMOD.MODE.LOOP_OFF | FMOD.MODE._2D);
                SoundManager.CreateSound("voices", "Content/Music/9/DarkVila/vozes" + LanguageManager.GetCurrentLanguagePrefix(true) + ".ogg", FMOD.MODE.LOOP_OFF | FMOD.MODE._2D);
                SoundManager.PlaySound("darkVila", false, ChannelGroupManager.SceneMusic);
                SoundManager.PlaySound("voices", false, ChannelGroupManager.MusicVoices);
                // After 152 seconds, Update loads stage 9.
                this._autoEndTime = 152000;
                this._pixel = Loader.LoadTexture("pixel", Loader.ContentGroup.LEVEL);
            }
            else
                SceneManager.SetScene((SceneBase)new StageLoading(), false, true, (int)9, (int)1, (int)0);
        }

        public override void Update(GameTime gameTime)
        {
            // The clock runs even without a video; the end check below compares it with
            // _autoEndTime.
            this._autoTime = this._autoTime.Add(gameTime.ElapsedGameTime);
            if (Menu.LoadVideo)
            {
                this.video.videoObject.alpha = 1f;
                this.video.Update(gameTime);
            }
            if (this._autoTime.TotalMilliseconds >= (double)this._autoEndTime)
                SceneManager.SetScene((SceneBase)new StageLoading(), false, true, (int)9, (int)1, (int)0);
            this.UpdateTransition();
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            HeroGame.Self.GraphicsDevice.SetRenderTarget(HeroGame.Self.HudRenderTarget);
            HeroGame.Self.GraphicsDevice.Clear(Color.Black);
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp, (DepthStencilState)null, (RasterizerState)null, (Effect)null, new Matrix?());
            if (Menu.LoadVideo)
            {
                this.video.Draw(spriteBatch, 1f);
                DrawSubtitle(spriteBatch, (int)_autoTime.TotalMilliseconds);
            }

            spriteBatch.End();

        }

        public void DrawSubtitle(SpriteBatch spriteBatch, int videoTimeMS, float alphaControl = 1f)
        {
            // Placed at a fixed screen point and timed by the scene's elapsed milliseconds.
            _videoSubtitle.DrawSubtitle(spriteBatch, new Vector2(423f, 275f), _subtitleFont, videoTimeMS, 1f);
        }

        public override void Terminate(bool releaseSounds, SceneBase nextScene)
        {
            // Disposes the video only when Start created it.
            if (Menu.LoadVideo)
                this.video.Dispose();
            base.Terminate(releaseSounds, nextScene);
        }
    }
}
