/*
 * Plays a video that other code assigns to the static staticVideo field, shows timed subtitles,
 * and moves on to stage loading after a fixed 22 seconds. Start loads the subtitle data and font.
 * Update advances the clock and the video and triggers the scene switch. Draw renders into the HUD
 * render target, and Terminate disposes the shared video.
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
    internal class VideoEndDLCMortos : SceneBase
    {
        private Texture2D _pixel;
        /// <summary>
        /// Scene length in milliseconds; the switch happens when _autoTime reaches it, whatever the
        /// video's own length.
        /// </summary>
        private int _autoEndTime;
        private TimeSpan _autoTime;
        private FontRenderer _subtitleFont;
        private VideoSubtitleManager _videoSubtitle;

        /// <summary>
        /// Must be assigned before this scene updates, since it is used without any check;
        /// Terminate disposes it.
        /// </summary>
        public static Video staticVideo;
        
        public override void Start(params int[] parameters)
        {
            _autoTime = TimeSpan.FromMilliseconds(0);
            _autoEndTime = 22000;
            _pixel = Loader.LoadTexture("pixel", Loader.ContentGroup.LEVEL);
            _videoSubtitle = new VideoSubtitleManager("lightvilla", "Content/Objects/Videos/Subtitles/", ".xml");
            _subtitleFont = new FontRenderer(FontLoader.Load(new System.IO.StreamReader("Content/Fonts/iso8_16.fnt").BaseStream), Loader.LoadTexture("Fonts/iso8_16_0", Loader.ContentGroup.LEVEL));
        }

        public override void Update(GameTime gameTime)
        {
            _autoTime = _autoTime.Add(gameTime.ElapsedGameTime);
            // Resumes a paused video on every frame, so playback continues while this scene is
            // active.
            if (staticVideo.state == Video.State.Paused)
                staticVideo.Play();
            staticVideo.videoObject.alpha = 1f;
            staticVideo.Update(gameTime);
            if (this._autoTime.TotalMilliseconds >= (double)this._autoEndTime)
                SceneManager.SetScene((SceneBase)new StageLoading(), false, true, (int)0, (int)1, (int)1);

            UpdateTransition();
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            HeroGame.Self.GraphicsDevice.SetRenderTarget(HeroGame.Self.HudRenderTarget);
            HeroGame.Self.GraphicsDevice.Clear(Color.Black);
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp, (DepthStencilState)null, (RasterizerState)null, (Effect)null, new Matrix?());

            staticVideo.Draw(spriteBatch, 1f);
            // Subtitles are timed by the scene's elapsed time, not by the video's playback
            // position.
            DrawSubtitle(spriteBatch, (int)_autoTime.TotalMilliseconds);
            spriteBatch.End();
        }
        public void DrawSubtitle(SpriteBatch spriteBatch, int videoTimeMS, float alphaControl = 1f)
        {
            _videoSubtitle.DrawSubtitle(spriteBatch, new Vector2(423f, 177f), _subtitleFont, videoTimeMS, 1f);
        }

        /// <summary>
        /// Draws into a batch the caller has already begun: a black 853 by 360 backdrop, then the
        /// video and the subtitles.
        /// </summary>
        public void DrawInGame(SpriteBatch spriteBatch)
        {
            spriteBatch.Draw(_pixel, new Rectangle(0, 0, 853, 360), Color.Black);
            staticVideo.Draw(spriteBatch, 1f);
            DrawSubtitle(spriteBatch, (int)_autoTime.TotalMilliseconds, 1f);
        }

        public override void Terminate(bool releaseSounds, SceneBase nextScene)
        {
            staticVideo.Dispose();
            base.Terminate(releaseSounds, nextScene);
        }
    }
}
