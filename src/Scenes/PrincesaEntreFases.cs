/*
 * Plays a cutscene video full screen, with a border overlay, timed subtitles and a music track,
 * either as its own scene or drawn over gameplay. Start picks the video, subtitles and sound from
 * the first parameter. A single alphaControl value from 0 to 2 drives everything: 0 to 1 darkens
 * the game screen, and 1 to 2 fades the video in. In automatic mode, UpdateAutomatic fades the
 * video in, counts video time until a per-world end time, fades it back out and then switches to
 * the Map scene.
 */
using System;
using Microsoft.Xna.Framework.Graphics;
using MelneTia.Core.SceneManagement;
using System.IO;
using Microsoft.Xna.Framework;
using MelneTia.src.Engine;
using MelneTia.Engine;

namespace MelneTia.Scenes
{
    class PrincesaEntreFases : SceneBase
    {
        private Texture2D pixel;

        public bool ignoreChange;

        private Texture2D _margem;
        private bool automatic;
        private bool autoShowing;
        private bool autoDissapearing;
        /// <summary>
        /// Milliseconds of video time after which automatic mode starts fading out, set per world
        /// by SetAutomatic.
        /// </summary>
        private int autoEndTime;
        /// <summary>
        /// Video time only counts while alphaControl is above 1, so the time before the fade-in
        /// does not count toward autoEndTime or subtitle timing.
        /// </summary>
        private TimeSpan videoTime;
        /// <summary>
        /// Two ranges in one value: 0 to 1 is the opacity of the black overlay in DrawInGame, and 1
        /// to 2 maps through alphaControl - 1 to video opacity and, during fade-out, music volume.
        /// </summary>
        public float alphaControl = 0;
        public FMOD.Channel themeChannel;
        public Video video;
        private bool toCasaDoHeroi;

        private VideoSubtitleManager _videoSubtitle;
        private BmFont.FontRenderer _subtitleFont;

        private bool _containsMargem;

        private int id = 0;



        public override void Start(params int[] parameters)
        {
            // Ids 0, 1 and 73 reuse videos already owned by cutscene classes; any other id loads
            // the file named id + "princesa" and starts it invisible, with alpha 0.
            id = parameters[0];
            string margemPath = string.Empty;

            if (id == 0)
            {
                margemPath = "Objects/Videos/margem_princesa";
                video = Engine.Core.CutSceneVilaNpcs.staticVideo;
                video.videoObject.setOrigin(-0.15f, 0);
            }
            else if (id == 1)
            {
                margemPath = "Objects/Videos/margem_princesa";
                video = Engine.Core.CutSceneLagrimasDaMorena.staticVideo;
                video.videoObject.setOrigin(-0.15f, 0);
            }
            else if (id == 73)
            {
                margemPath = "Objects/Videos/margem_princesa";
                video = Engine.Core.Cutscene73SwordAndSorcery.staticVideo;
                video.videoObject.setOrigin(-0.15f, 0);
            }
            else
            {
                margemPath = "Objects/Videos/margem_princesa";
                video = Video.Create("Content/Objects/Videos", parameters[0] + "princesa");
                video.IsLooping = false;
                video.videoObject.setOrigin(-0.15f, 0);
                video.Play();
                video.videoObject.alpha = 0;
            }

            // margemPath is set in every branch above, so the border is always loaded.
            if (!String.IsNullOrEmpty(margemPath))
            {
                _containsMargem = true;
                _margem = Loader.LoadTexture(margemPath, Loader.ContentGroup.LEVEL);
            }

            // The subtitle file name uses the same id + "princesa" key as the video.
            _videoSubtitle = new VideoSubtitleManager(parameters[0] + "princesa", "Content/Objects/Videos/Subtitles/", ".xml");
            _subtitleFont = new BmFont.FontRenderer(BmFont.FontLoader.Load(new StreamReader("Content/Fonts/iso8_16.fnt").BaseStream), Loader.LoadTexture("Fonts/iso8_16_0", Loader.ContentGroup.LEVEL));

            this.toCasaDoHeroi = parameters[0] == 99;

            id = parameters[0];
            // For the existence check below, id 1 is folded onto 0.
            if (id == 1)
                id = 0;

            if (File.Exists("Content/Sound/princesa/" + id.ToString() + "princesa" + LanguageManager.GetCurrentLanguagePrefix(true) + ".ogg"))
            {
                SoundManager.CreateSound("princesatheme", "Content/Sound/princesa/" + parameters[0] + "princesa" + LanguageManager.GetCurrentLanguagePrefix(true) + ".ogg", FMOD.MODE.LOOP_OFF | FMOD.MODE._2D);
                themeChannel = SoundManager.PlaySound("princesatheme", false, ChannelGroupManager.SceneMusic);
            }
            else
            {
                SoundManager.CreateSound("princesatheme", "Content/Sound/All/Intro Reduzida.ogg", FMOD.MODE.LOOP_OFF | FMOD.MODE._2D);
                themeChannel = SoundManager.PlaySound("princesatheme", false, ChannelGroupManager.SceneMusic);
            }

            // These ids start with the music muted; for 73, Update raises the volume along with
            // the fade.
            if (id == 73 || id == 0 || id == 1)
            {
                themeChannel.setVolume(0f);
            }

            pixel = Loader.LoadTexture("pixel", Loader.ContentGroup.LEVEL);

            // id is set back to the raw parameter so that Update's check for 73 sees the real
            // value.
            id = parameters[0];
        }

        /// <summary>
        /// Starts at 1, so the screen is fully black and the video hidden, then fades in. For
        /// example, world 3 ends after 7400 ms of video time, and unknown worlds end after 10000
        /// ms.
        /// </summary>
        public void SetAutomatic(int world)
        {
            automatic = true;
            alphaControl = 1;
            autoShowing = true;
            videoTime = TimeSpan.FromMilliseconds(0);
            autoDissapearing = false;

            switch (world)
            {
                case 1:
                    autoEndTime = 22000;
                    break;
                case 2:
                    autoEndTime = 18300;
                    break;
                case 3:
                    autoEndTime = 7400;
                    break;
                case 4:
                    autoEndTime = 17200;
                    break;
                case 5:
                    autoEndTime = 19000;
                    break;
                case 6:
                    autoEndTime = 21000;
                    break;
                case 98:
                    autoEndTime = 45500;
                    break;
                case 99:
                    autoEndTime = 45500;
                    break;
                default:
                    autoEndTime = 10000;
                    break;
            }
        }

        public void UpdateAutomatic(GameTime gameTime)
        {
            if (!automatic) return;

            if (autoShowing)
            {
                // Fade-in from 1 to 2 in steps of 0.007, about 143 updates.
                alphaControl = alphaControl.StepTowards(2f, 0.007f);

                if (alphaControl >= 2f)
                {
                    autoShowing = false;
                }
            }

            // The alpha check keeps the fade-out from starting before the video has become
            // visible.
            if (alphaControl > 1f && videoTime.TotalMilliseconds >= autoEndTime)
            {
                autoDissapearing = true;
            }

            if (autoDissapearing)
            {
                // Fade-out in steps of 0.01; the music volume alphaControl - 1 falls from 1 to 0
                // along with the video.
                alphaControl = alphaControl.StepTowards(0f, 0.01f);

                if (!SoundManager.ChannellStopped(themeChannel))
                {
                    themeChannel.setVolume(alphaControl - 1f);
                }

                // Once alpha reaches 1 the video is hidden and the screen is still black, so the
                // Map scene takes over from black.
                if (alphaControl <= 1f)
                {
                    SceneManager.SetScene(new Map(), false, true);
                }
            }
        }

        public override void Update(GameTime gameTime)
        {
            UpdateAutomatic(gameTime);
            video.videoObject.alpha = alphaControl - 1;

            if (alphaControl > 1)
            {
                videoTime = videoTime.Add(gameTime.ElapsedGameTime);
                video.Update(gameTime);
            }

            // A stopped video is restarted whenever it is visible.
            if (alphaControl > 1f && video.state == Video.State.Stopped)
            {
                video.Play();
            }

            UpdateTransition();

            if (id == 73)
            {
                themeChannel.setVolume(alphaControl - 1f);
            }
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            // Renders into the HUD render target, cleared to black, rather than the back buffer.
            HeroGame.Self.GraphicsDevice.SetRenderTarget(HeroGame.Self.HudRenderTarget);
            HeroGame.Self.GraphicsDevice.Clear(Color.Black);

            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp, null, null);

            video.Draw(spriteBatch, alphaControl - 1);

            if (_containsMargem)
            {
                spriteBatch.Draw(_margem, Vector2.Zero, Color.White);
            }

            DrawSubtitle(spriteBatch, (int)videoTime.TotalMilliseconds, alphaControl - 1f);

            spriteBatch.End();
        }

        public void DrawInGame(SpriteBatch spriteBatch)
        {
            // 853 by 360 matches the screen area being darkened; values of alphaControl above 1
            // keep it fully black.
            spriteBatch.Draw(pixel, new Rectangle(0, 0, 853, 360), Color.Black * alphaControl);

            // Video, border and subtitles are drawn only once the black overlay is complete.
            if (alphaControl > 1)
            {
                video.Draw(spriteBatch, alphaControl - 1);

                if (_containsMargem)
                {
                    spriteBatch.Draw(_margem, Vector2.Zero, Color.White * alphaControl);
                }

                DrawSubtitle(spriteBatch, (int)videoTime.TotalMilliseconds, alphaControl - 1f);
            }
        }

        /// <summary>
        /// Subtitles are drawn at a fixed point with opacity 1, using the accumulated video time to
        /// choose the line.
        /// </summary>
        public void DrawSubtitle(SpriteBatch spriteBatch, int videoTimeMS, float alphaControl = 1f)
        {
            _videoSubtitle.DrawSubtitle(spriteBatch, new Vector2(423, 275), _subtitleFont, videoTimeMS, 1f);
        }

        public override void Terminate(bool releaseSounds, SceneBase nextScene = null)
        {
            // Disposes the video whether it was created here or taken from a cutscene's static
            // video.
            video.Dispose();
            base.Terminate(releaseSounds, nextScene);
        }
    }
}
