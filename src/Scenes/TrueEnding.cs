/*
 * Plays the epilogue video with localised audio and subtitles between two three-second pauses,
 * then opens the full credits. Update moves through three phases. First it counts
 * _timeToStartVideo up from −3 s, then starts the video and sound. Next it advances the video and
 * the subtitle clock. After the video's end callback sets _videoEnded, it counts
 * _timeToRollCredits up from −3 s, sets Creditos.trueEnding and switches scenes. Draw shows the
 * video only once it plays, but draws subtitles on every frame from the subtitle clock.
 */
using BmFont;
using MelneTia.Core;
using MelneTia.Core.SceneManagement;
using MelneTia.Engine;
using MelneTia.Engine.Core;
using MelneTia.src.Engine;
using FMOD;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;
using System.IO;

namespace MelneTia.Scenes
{
    internal class TrueEndGame : SceneBase
    {
        private Video video;
        private VideoSubtitleManager _videoSubtitle;
        private FontRenderer _subtitleFont;
        private TimeSpan _videoTime;
        private TimeSpan _timeToStartVideo;
        private TimeSpan _timeToRollCredits;
        private bool _videoPlaying;
        private bool _videoEnded;

        public override void Start(params int[] parameters)
        {
            video = Video.Create("Content/Objects/Videos/", "Epilogo");
            video.VideoEnded = introEnd;
            _videoSubtitle = new VideoSubtitleManager("Epilogo", "Content/Objects/Videos/Subtitles/", ".xml");
            _subtitleFont = new FontRenderer(BmFont.FontLoader.Load(new StreamReader("Content/Fonts/iso8_16.fnt").BaseStream), Loader.LoadTexture("Fonts/iso8_16_0", Loader.ContentGroup.LEVEL));
            _videoTime = new TimeSpan();

            SoundManager.CreateSound("videoSound", "Content/Music/0/Act1/Epilogo" + LanguageManager.GetCurrentLanguagePrefix(true) + ".ogg", MODE.LOOP_OFF | MODE._2D);

            CutSceneManager.CurrentCutScene = null;

            // Both timers start at −3 s and count up with game time; each phase ends once its
            // timer passes 0.
            _timeToStartVideo = TimeSpan.FromSeconds(-3);
            _timeToRollCredits = TimeSpan.FromSeconds(-3);            
        }

        private void introEnd()
        {
            _videoEnded = true;
        }

        public override void Update(GameTime gameTime)
        {
            // The ended check comes first, so once introEnd has fired, neither the video nor
            // _videoTime advances.
            if (_videoEnded)
            {
                _timeToRollCredits = _timeToRollCredits.Add(gameTime.ElapsedGameTime);
                if (_timeToRollCredits.TotalMilliseconds > 0)
                {
                    // The flag is set before the scene is created because Creditos.Start reads it
                    // to choose the full credits.
                    Creditos.trueEnding = true;
                    SceneManager.SetScene(new Creditos());
                }
            }
            else if (!_videoPlaying)
            {
                _timeToStartVideo = _timeToStartVideo.Add(gameTime.ElapsedGameTime);
                if (_timeToStartVideo.TotalMilliseconds > 0)
                {
                    _videoPlaying = true;
                    video.Play();
                    // Video and audio start in the same update, with the audio at 0.6 volume.
                    SoundManager.PlaySound("videoSound", false, ChannelGroupManager.SceneMusic).setVolume(0.6f);
                }
            }
            else
            {
                video.Update(gameTime);
                _videoTime = _videoTime.Add(gameTime.ElapsedGameTime);
            }
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            HeroGame.Self.GraphicsDevice.SetRenderTarget(HeroGame.Self.HudRenderTarget);
            HeroGame.Self.GraphicsDevice.Clear(Color.Black);
            
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp);

            if (_videoPlaying)
            {
                video.Draw(spriteBatch);
            }
            // Before playback _videoTime is 0, so during the opening pause the subtitle manager is
            // asked for time 0.
            DrawSubtitle(spriteBatch, (int)_videoTime.TotalMilliseconds);

            spriteBatch.End();
        }

        public override void Terminate(bool releaseSounds, SceneBase nextScene)
        {
            video.Dispose();
            base.Terminate(releaseSounds, nextScene);
        }

        public void DrawSubtitle(SpriteBatch spriteBatch, int videoTimeMS, float alphaControl = 1f)
        {
            _videoSubtitle.DrawSubtitle(spriteBatch, new Vector2(423, 275), _subtitleFont, videoTimeMS);
        }
    }
}
