/*
 * Plays the ending video with a language-specific audio track, a frame overlay and timed
 * subtitles, then hands over to the short credits. Start launches the video and the sound
 * together. Update advances the video and a separate game-time clock, which Draw passes to the
 * subtitle manager in milliseconds. When the video reports its end, IntroEnd clears
 * Creditos.trueEnding and opens Creditos.
 */
#region

using System;
using System.IO;
using BmFont;
using MelneTia.Core;
using MelneTia.Core.SceneManagement;
using MelneTia.Engine;
using MelneTia.src.Engine;
using FMOD;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

#endregion

namespace MelneTia.Scenes
{
    internal class EndGame : SceneBase
    {
        private Texture2D _margem;
        private Video video;
        private VideoSubtitleManager _videoSubtitle;
        /// <summary>
        /// Game time gathered since the first Update. It is used only to choose which subtitle to
        /// draw.
        /// </summary>
        private TimeSpan _videoTime;
        private FontRenderer _font;

        public override void Start(params int[] parameters)
        {
            video = Video.Create("Content/Objects/Videos/", "end");
            video.VideoEnded = IntroEnd;
            video.videoObject.setOrigin(-0.15f, 0);
            video.Play();

            SoundManager.CreateSound("video1", "Content/Objects/end" + LanguageManager.GetCurrentLanguagePrefix(true) + ".ogg", MODE._2D);
            // The track plays at 0.6 volume on the scene music group, separately from the video
            // object.
            SoundManager.PlaySound("video1", false, ChannelGroupManager.SceneMusic).setVolume(0.6f);

            _videoSubtitle = new VideoSubtitleManager("End", "Content/Objects/Videos/Subtitles/", ".xml");
            _margem = Loader.LoadTexture("Objects/Videos/margem_final", Loader.ContentGroup.LEVEL);
            _videoTime = new TimeSpan();
            _font = new FontRenderer(BmFont.FontLoader.Load(new StreamReader("Content/Fonts/iso8_16.fnt").BaseStream), Loader.LoadTexture("Fonts/iso8_16_0", Loader.ContentGroup.LEVEL));
        }

        public void IntroEnd()
        {
            // The flag must be set before the scene is created, because Creditos.Start reads it to
            // choose the short credits.
            Creditos.trueEnding = false;
            SceneManager.SetScene(new Creditos());
        }

        void videoLooped()
        {
            SoundManager.PlaySound("video2", false, ChannelGroupManager.SceneMusic);
        }

        public override void Update(GameTime gameTime)
        {
            video.Update(gameTime);
            _videoTime = _videoTime.Add(gameTime.ElapsedGameTime);
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            HeroGame.Self.GraphicsDevice.SetRenderTarget(HeroGame.Self.HudRenderTarget);
            HeroGame.Self.GraphicsDevice.Clear(Color.Black);

            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp);


            video.Draw(spriteBatch);

            // The overlay is drawn after the video so it covers the video's edges. Subtitles go on
            // top at (423, 275).
            spriteBatch.Draw(_margem, Vector2.Zero, Color.White);

            _videoSubtitle.DrawSubtitle(spriteBatch, new Vector2(423, 275), _font, (int)_videoTime.TotalMilliseconds);

            spriteBatch.End();
        }

        public override void Terminate(bool releaseSounds, SceneBase nextScene)
        {
            // The video is disposed before the base scene teardown.
            video.Dispose();
            base.Terminate(releaseSounds, nextScene);
        }
    }

}
