using System.Collections.Generic;

namespace DumaCommon.VideoTool
{
    // Legendas de um video (XML), um grupo por idioma
    public class VideoSubtitles
    {
        public class LanguageGroup
        {
            public string Language;
            public List<Subtitle> Subtitles = new List<Subtitle>();
        }

        public class Subtitle
        {
            public string Text;
            public int TimeIn, TimeOut, FadeOutTime, CharacterAppearingTime;
            public bool Vibrate;
            public float offsetX;
            public int R = 255, G = 255, B = 255;
        }

        public List<LanguageGroup> languageGroup = new List<LanguageGroup>();
    }
}
