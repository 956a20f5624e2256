/*
 * Manages voiced melody clips that play on their own FMOD channels, outside the music track, and
 * draws their timed subtitles in a translucent box. A level registers each clip by name with
 * CreateDisconectedMelodyEvent after Initialize has created the table and loaded the box textures.
 * PlayDisconectedEvent starts the clip and returns its channel. Update, called each frame,
 * refreshes the playing state that Draw checks before it draws a subtitle. ReleaseSounds clears
 * the channel callbacks, the static channel-handle index and the table, in that order.
 */
using FMOD;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace MelneTia.Engine.Music
{
    public static class DisconectedMelodyEventManager
    {
        /// <summary>
        /// Keyed by event name; rebuilt empty by each Initialize call, so events must be registered
        /// again after it.
        /// </summary>
        private static Dictionary<string, DisconectedMelodyEvent> _eventList;

        //disconnected melody overlay/bg
        private static List<Microsoft.Xna.Framework.Graphics.Texture2D> subBoxTextures;

        /// <summary>
        /// Must run before any other member, since every other method reads _eventList without a
        /// null check.
        /// </summary>
        public static void Initialize()
        {
            _eventList = new Dictionary<string, DisconectedMelodyEvent>();

            // The nine box textures are loaded only once, into the PERSISTENT group, and are kept
            // across later Initialize calls.
            if (subBoxTextures == null || subBoxTextures.Count == 0)
            {
                subBoxTextures = new List<Microsoft.Xna.Framework.Graphics.Texture2D>();

                // The order matters: DrawBG reads indices 0 to 8 as the corners, edges and centre
                // of a 3x3 box, with "pixel" at index 4 as the centre fill.
                subBoxTextures.Add(Loader.LoadTexture("Hud/SubtitleBox/topLeft", Loader.ContentGroup.PERSISTENT));
                subBoxTextures.Add(Loader.LoadTexture("Hud/SubtitleBox/top", Loader.ContentGroup.PERSISTENT));
                subBoxTextures.Add(Loader.LoadTexture("Hud/SubtitleBox/topRight", Loader.ContentGroup.PERSISTENT));
                subBoxTextures.Add(Loader.LoadTexture("Hud/SubtitleBox/left", Loader.ContentGroup.PERSISTENT));
                subBoxTextures.Add(Loader.LoadTexture("pixel", Loader.ContentGroup.PERSISTENT));
                subBoxTextures.Add(Loader.LoadTexture("Hud/SubtitleBox/right", Loader.ContentGroup.PERSISTENT));
                subBoxTextures.Add(Loader.LoadTexture("Hud/SubtitleBox/bottomLeft", Loader.ContentGroup.PERSISTENT));
                subBoxTextures.Add(Loader.LoadTexture("Hud/SubtitleBox/bottom", Loader.ContentGroup.PERSISTENT));
                subBoxTextures.Add(Loader.LoadTexture("Hud/SubtitleBox/bottomRight", Loader.ContentGroup.PERSISTENT));
            }
        }
        public static void CreateDisconectedMelodyEvent(string name, string soundPath)
        {
            // A repeat call with the same name and the same sound path returns early, so a level
            // may register one event more than once.
            if (_eventList.ContainsKey(name) && _eventList[name].SoundPath == soundPath) return;

            _eventList.Add(name, new DisconectedMelodyEvent(name, soundPath));
        }
        public static void Update()
        {
            #region update vars
            foreach (var melody in _eventList.Values)
            {
                melody.Update();
            }
            #endregion
        }
        /// <summary>
        /// The name must already be registered, or the dictionary indexer throws
        /// KeyNotFoundException.
        /// </summary>
        public static Channel PlayDisconectedEvent(string name, ChannelGroup group)
        {
            var melody = _eventList[name];
            melody.Play(group);

            // Returns the channel the event stored in Play, so callers can control or query that
            // same playback.
            return melody.melodyChannel;

        }
        /// <summary>
        /// Each event decides for itself whether it has a subtitle to show, so this can be called
        /// every frame whether or not anything is playing.
        /// </summary>
        public static void Draw(Microsoft.Xna.Framework.Graphics.SpriteBatch spriteBatch, BmFont.FontRenderer font)
        {
            foreach (var melody in _eventList.Values)
            {
                melody.DrawSubtitles(spriteBatch, font, subBoxTextures);
            }
        }
        public static void ReleaseSounds()
        {
            foreach (var melody in _eventList.Values)
            {
                melody.Dispose();
            }
            // The handle index is static and shared by all events, so it is cleared along with the
            // table.
            DisconectedMelodyEvent.disconnectedMelodyEventIndex.Clear();
            _eventList.Clear();
        }
        //define a melody
        private class DisconectedMelodyEvent : IDisposable
        {
            public bool Kill = false;
            
            /// <summary>
            /// Appended to the event name to form the language keys for the subtitle timings and
            /// the colours.
            /// </summary>
            private static string timesSuffix = "_subtitleTimes";
            private static string colorSuffix = "_color";

            /// <summary>
            /// The sound is registered under its file name without extension, and Play uses that
            /// same key. The subtitles come from three extra-voice strings: the text (name), the
            /// timings (name + "_subtitleTimes") and the colours (name + "_color"). For example,
            /// text "Hi|Bye" with times "0,2000|2000,4000" gives two lines, one shown from 0 to
            /// 2000 ms and one from 2000 to 4000 ms.
            /// </summary>
            public DisconectedMelodyEvent(string name, string soundpath)
            {
                SoundPath = soundpath;
                _soundName = Path.GetFileNameWithoutExtension(soundpath);
                SoundManager.CreateSound(_soundName, soundpath, MODE.LOOP_OFF | MODE._2D | MODE.LOWMEM);
                _subtitle = new MusicInfo.Subtitle();
                _subtitle.subTitlesLines = new List<MusicInfo.SubtitleLine>();

                string[] lines = Engine.LanguageManager.GetExtraVoiceString(name).Split('|');
                string[] lineTimes = Engine.LanguageManager.GetExtraVoiceString(name + timesSuffix).Split('|');
                _colors = ConvertColor(Engine.LanguageManager.GetExtraVoiceString(name + colorSuffix));
                // Each '|'-separated text entry needs exactly one timing entry, or construction
                // fails.
                if (lines.Length != lineTimes.Length)
                    throw new Exception($"ExtraVoices.{name + timesSuffix} has {lineTimes.Length} time defenitions \r\n                    while Disconected Melody Event {name} has {lines.Length} lines.\r\n                    Both lines and time definitions must be equals");

                for (int i = 0; i < lines.Length; i++)
                {
                    MusicInfo.SubtitleLine lineToAdd = new MusicInfo.SubtitleLine();
                    lineToAdd.lineText = lines[i];

                    // Each timing entry is "in,out" in milliseconds, matching the TIMEUNIT.MS
                    // position that DrawSubtitles reads.
                    string[] times = lineTimes[i].Split(',');
                    if (times.Length != 2)
                        throw new Exception($"Wrong number of time definitions in line {i} of ExtraVoices.{name}, it must be 2");

                    lineToAdd.timeIn = int.Parse(times[0]);
                    lineToAdd.timeOut = int.Parse(times[1]);

                    _subtitle.subTitlesLines.Add(lineToAdd);
                }
            }

            #region color converter
            /// <summary>
            /// Parses '|'-separated "r,g,b" entries into opaque colours. For example,
            /// "255,255,255|255,0,0" gives white and red. Each entry needs at least three integer
            /// fields, or int.Parse or the array index throws.
            /// </summary>
            private static Microsoft.Xna.Framework.Color[] ConvertColor(string colors)
            {
                #region Entering RGB
                
                string[] colorsSplit = colors.Split('|');
                Microsoft.Xna.Framework.Color[] colorOut = new Microsoft.Xna.Framework.Color[colorsSplit.Length];

                for (int i = 0; i < colorOut.Length; i++)
                {
                    string[] rgb = colorsSplit[i].Split(',');

                    int r = int.Parse(rgb[0]);
                    int g = int.Parse(rgb[1]);
                    int b = int.Parse(rgb[2]);
                    colorOut[i] = new Microsoft.Xna.Framework.Color(r, g, b, 255);
                }
                
                #endregion

                return colorOut;
            }

            #endregion
            //sound vars
            private bool _playing = false;
            /// <summary>
            /// Refreshed only by Update, so it can lag the channel by up to one frame.
            /// </summary>
            public bool Playing { get { return _playing; } }
            private CHANNELCONTROL_CALLBACK _callback;
            private MusicInfo.Subtitle _subtitle;
            private string _soundName;
            private Microsoft.Xna.Framework.Color[] _colors;

            /// <summary>
            /// A default value until Play runs; Update checks hasHandle before querying it.
            /// </summary>
            public Channel melodyChannel;

            public readonly string SoundPath;

            /// <summary>
            /// Maps a raw FMOD channel pointer back to its event, so the end-of-playback callback
            /// can find the event when FMOD passes only the pointer.
            /// </summary>
            public static System.Collections.Generic.IDictionary<IntPtr, DisconectedMelodyEvent> disconnectedMelodyEventIndex = new System.Collections.Generic.Dictionary<IntPtr, DisconectedMelodyEvent>();

            public void Update()
            {
                // Before the first Play there is no handle, and _playing keeps its last value.
                if (melodyChannel.hasHandle())
                {
                    melodyChannel.isPlaying(out _playing);
                }
            }

            /// <summary>
            /// Marks the event as finished when FMOD reports END for a channel found in the index.
            /// Any other callback type, or an unknown channel, is ignored, and RESULT.OK is
            /// returned in every case.
            /// </summary>
            public static RESULT ChannelCallback(IntPtr channelraw, CHANNELCONTROL_TYPE controltype, CHANNELCONTROL_CALLBACK_TYPE type, IntPtr commanddata1, IntPtr commanddata2)
            {
                DisconectedMelodyEvent melody = null;
                if (disconnectedMelodyEventIndex.TryGetValue(channelraw, out melody) && type == CHANNELCONTROL_CALLBACK_TYPE.END)
                {
                    melody.Kill = true;
                }
                return RESULT.OK;
            }
            /// <summary>
            /// The channel is added to the index before the callback is attached, so an END report
            /// can always find this event.
            /// </summary>
            public bool Play(ChannelGroup group)
            {
                melodyChannel = SoundManager.PlaySound(_soundName, false, group);
                disconnectedMelodyEventIndex.Add(melodyChannel.handle, this);
                // Kept in a field so the delegate stays referenced while FMOD holds a native
                // pointer to it.
                _callback = (channelraw, controltype, type, commanddata1, commanddata2) =>
                    {
                        DisconectedMelodyEvent melody = null;
                        if (disconnectedMelodyEventIndex.TryGetValue(channelraw, out melody) && type == CHANNELCONTROL_CALLBACK_TYPE.END)
                        {
                            melody.Kill = true;
                        }
                        return RESULT.OK;
                    };
                melodyChannel.setCallback(_callback);
                return true;
            }

            public void DrawSubtitles(Microsoft.Xna.Framework.Graphics.SpriteBatch spritebatch, BmFont.FontRenderer font, List<Microsoft.Xna.Framework.Graphics.Texture2D> boxTextures)
            {
                // Nothing is drawn when the player has subtitles turned off or the clip is not
                // playing.
                if (!Save.CurrentOptions.usesSubtitles) return;
                if (!Playing) return;
                if (_subtitle != null)
                {
                    //get position from music channel and compare it to subtitles timecodes
                    uint playbackTime = 0;
                    melodyChannel.getPosition(out playbackTime, TIMEUNIT.MS);
                    var currentSubtitle = FindSubtitle(playbackTime);

                    if (currentSubtitle != null)
                    {
                        Microsoft.Xna.Framework.Color currentColor;

                        // With more than one colour, the colour is picked by the line's position
                        // in the subtitle list, so there must be at least as many colours as
                        // lines. With a single colour, every line uses it.
                        if (_colors.Length > 1)
                        {
                            int lineIndex = _subtitle.subTitlesLines.IndexOf(currentSubtitle);
                            currentColor = _colors[lineIndex];
                        }
                        else
                        {
                            currentColor = _colors[0];
                        }

                        // A '#' inside a line's text splits it into rows drawn one under another.
                        string[] lines = currentSubtitle.lineText.Split('#');

                        Microsoft.Xna.Framework.Rectangle textArea = Microsoft.Xna.Framework.Rectangle.Empty;
                        // The box width is that of the widest row; the width starts at 0 from
                        // Rectangle.Empty.
                        foreach (var text in lines)
                        {
                            if (font.MeasureString(text) > textArea.Width)
                            {
                                textArea.Width = (int)font.MeasureString(text);
                            }
                        }

                        // The box is centred on x = 426. For two rows with a widest row of 200 px,
                        // the box gets X = 326, Y = 310 and Height = 40.
                        textArea.X = (426-textArea.Width/2);
                        textArea.Y = (lines.Length > 1) ? (310) : (320);
                        textArea.Height = (20 * lines.Length);

                        DrawBG(spritebatch, boxTextures, textArea);
                        for (int i = 0; i < lines.Length; i++)
                        {
                            // A single row is drawn at y = 320. With several rows, they start at
                            // 310 and step down by 21 px.
                            int yCoord = 320;
                            if (lines.Length > 1)
                            {
                                yCoord = 310 + (21 * i);
                            }

                            font.DrawText(spritebatch, new Microsoft.Xna.Framework.Vector2(437, yCoord), lines[i], currentColor, BmFont.FontRenderer.TextAlignment.Center, 0);
                        }
                    }
                }
            }
            /// <summary>
            /// Returns the first line whose window strictly contains the position. A line timed
            /// 1000,3000 shows from 1001 to 2999 ms and not at either bound, and when windows
            /// overlap the earlier line in the list wins.
            /// </summary>
            private MusicInfo.SubtitleLine FindSubtitle(uint currentPosition)
            {
                var subTitleCount = this._subtitle.subTitlesLines.Count;
                for (int subtitleIndex = 0; subtitleIndex < subTitleCount; subtitleIndex++)
                {
                    MusicInfo.SubtitleLine item = this._subtitle.subTitlesLines[subtitleIndex];
                    if (currentPosition > item.timeIn && currentPosition < item.timeOut)
                    {
                        return item;
                    }
                }
                return null;
            }
            private void DrawBG(Microsoft.Xna.Framework.Graphics.SpriteBatch spriteBatch, List<Microsoft.Xna.Framework.Graphics.Texture2D> textures, Microsoft.Xna.Framework.Rectangle area)
            {
                #region SubTitle overlay (bg)
                //draw box on top 
                if (!Save.CurrentOptions.usesSubtitles) return;
                // No box is drawn while a cutscene shows cinema bars, though DrawSubtitles still
                // draws the text.
                if (Engine.Core.CutSceneManager.onCutScene && Engine.Core.CutSceneManager.CurrentCutScene.ShowCinemaBars) return;

                // Shifts the box up and to the left of the text area to leave a margin around the
                // text.
                area.X -= 4;

                area.Y -= 2;
                Microsoft.Xna.Framework.Vector2 position = area.Location.ToVector2();
                int width = area.Width;

                // The 16 px corner rows take 32 px of the height, so the top row, middle strip and
                // bottom row add up to area.Height. Horizontally the box spans width + 32.
                int height = area.Height - 32;

                float alpha = 0.4f;
                int spriteLength = 16;
                spriteBatch.Draw(textures[0], position, Microsoft.Xna.Framework.Color.White * alpha);
                spriteBatch.Draw(textures[1], new Microsoft.Xna.Framework.Rectangle(position.intX() + spriteLength, position.intY(), width, spriteLength), Microsoft.Xna.Framework.Color.White * alpha);
                spriteBatch.Draw(textures[2], position + new Microsoft.Xna.Framework.Vector2(width + spriteLength, 0), Microsoft.Xna.Framework.Color.White * alpha);
                spriteBatch.Draw(textures[3], new Microsoft.Xna.Framework.Rectangle(position.intX(), position.intY() + spriteLength, spriteLength, height), Microsoft.Xna.Framework.Color.White * alpha);
                // The centre is tinted black and every edge piece white, all at 40% opacity.
                spriteBatch.Draw(textures[4], new Microsoft.Xna.Framework.Rectangle(position.intX() + spriteLength, position.intY() + spriteLength, width, height), Microsoft.Xna.Framework.Color.Black * alpha);
                spriteBatch.Draw(textures[5], new Microsoft.Xna.Framework.Rectangle(position.intX() + width + spriteLength, position.intY() + spriteLength, spriteLength, height), Microsoft.Xna.Framework.Color.White * alpha);
                spriteBatch.Draw(textures[6], new Microsoft.Xna.Framework.Rectangle(position.intX(), position.intY() + spriteLength + height, spriteLength, spriteLength), Microsoft.Xna.Framework.Color.White * alpha);
                spriteBatch.Draw(textures[7], new Microsoft.Xna.Framework.Rectangle(position.intX() + spriteLength, position.intY() + spriteLength + height, width, spriteLength), Microsoft.Xna.Framework.Color.White * alpha);
                spriteBatch.Draw(textures[8], new Microsoft.Xna.Framework.Rectangle(position.intX() + width + spriteLength, position.intY() + spriteLength + height, spriteLength, spriteLength), Microsoft.Xna.Framework.Color.White * alpha);
                #endregion
            }
            /// <summary>
            /// Only detaches the FMOD callback; ReleaseSounds clears the handle index separately.
            /// </summary>
            public void Dispose()
            {
                melodyChannel.setCallback(null);
            }
        }
    }
}
