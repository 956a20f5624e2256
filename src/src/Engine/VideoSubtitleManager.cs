/*
 * Loads the subtitle entries for one video from an XML file, in the current language, and draws
 * those active at a given playback time, with linear fade-out, character-by-character reveal and
 * optional jitter.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using System.Xml.Serialization;
using DumaCommon.VideoTool;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using BmFont;
using MelneTia.Engine;

namespace MelneTia.src.Engine
{
    internal class VideoSubtitleManager
    {
        private bool _subtitlesLoaded = false;
        private List<VideoSubtitles.Subtitle> _subtitles;

        /// <summary>
        /// Builds the path as folder + name + extension, so "intro" becomes
        /// Content/Objects/Videos/Subtitles/intro.xml. Any failure, including a missing language
        /// group (First throws), is traced and leaves the manager drawing nothing.
        /// </summary>
        public VideoSubtitleManager(string fileName, string folderPath = "Content/Objects/Videos/Subtitles/", string extention = ".xml")
        {
            var s = new StringBuilder();
            s.Append(folderPath);
            s.Append(fileName);
            s.Append(extention);

            try
            {
                var serializer1 = new XmlSerializer(typeof(VideoSubtitles));
                var file = new StreamReader(s.ToString());
                var subg = ((VideoSubtitles)serializer1.Deserialize(file));
                _subtitles = subg.languageGroup.Where(lg => lg.Language == LanguageManager.GetCurrentLanguagePrefix(false)).First().Subtitles;
                _subtitlesLoaded = true;
            }
            catch (Exception e)
            {
                System.Diagnostics.Trace.WriteLine(e);
            }
        }

        public void DrawSubtitle(SpriteBatch spriteBatch, Vector2 position, FontRenderer font, int videoTimeMS, float alpha = 1f)
        {
            if (!_subtitlesLoaded)
            {
                return;
            }
            
            // An entry is active from TimeIn through TimeOut plus FadeOutTime, both ends
            // inclusive.
            var ss = _subtitles.Where(st => videoTimeMS >= st.TimeIn && !(videoTimeMS > (st.TimeOut + st.FadeOutTime))).ToArray();

            if (!(ss.Any()))
                return;

            for (int i = 0; i < ss.Count(); i++)
            {
                var st = ss[i];
                float fadeOutPower = 1f;
                if (videoTimeMS > st.TimeOut)
                {
                    // Fades linearly after TimeOut; with TimeOut 5000, FadeOutTime 500 and time
                    // 5250, the power is 0.5.
                    fadeOutPower = 1 - ((float)(videoTimeMS - st.TimeOut) / (float)st.FadeOutTime);   
                }

                // Grows past 1 once CharacterAppearingTime has elapsed; DrawText receives it as
                // the reveal amount.
                float appearProgress = (float)(videoTimeMS - st.TimeIn) / (float)st.CharacterAppearingTime;

                Vector2 vibLoc = Vector2.Zero;
                if (st.Vibrate)
                {
                    vibLoc = AddVibration(videoTimeMS);
                }

                font.DrawText(spriteBatch, position + new Vector2(st.offsetX, 0) + vibLoc, st.Text, new Color(st.R, st.G, st.B) * fadeOutPower * alpha, FontRenderer.TextAlignment.Center, 18, '|', appearProgress);
            }
        }

        /// <summary>
        /// Scales time by 0.015 and feeds its sine and cosine to Perlin noise, giving an offset of
        /// up to 1.5 times the noise value on each axis.
        /// </summary>
        private Vector2 AddVibration(float videoTimeMS)
        {
            videoTimeMS *= 0.015f;
            var tailTip = new Vector2(PerlinNoise.Noise((float)Math.Sin(videoTimeMS)), PerlinNoise.Noise((float)Math.Cos(-videoTimeMS))) * 1.5f;
            Console.WriteLine(tailTip);
            return tailTip;
        }
    }
}
