// Stand-in for the BmFont reader library: loads an AngelCode BMFont description (.fnt, XML format).
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;

namespace BmFont
{
    public static class FontLoader
    {
        private static readonly XmlSerializer Serializer = new XmlSerializer(typeof(FontFile));

        public static FontFile Load(Stream stream)
        {
            return (FontFile)Serializer.Deserialize(stream);
        }
    }

    [XmlRoot("font")]
    public class FontFile
    {
        [XmlElement("common")]
        public FontCommon Common { get; set; }

        [XmlArray("chars"), XmlArrayItem("char")]
        public List<FontChar> Chars { get; set; }
    }

    public class FontCommon
    {
        [XmlAttribute("lineHeight")] public int LineHeight { get; set; }
    }

    public class FontChar
    {
        [XmlAttribute("id")] public int ID { get; set; }
        [XmlAttribute("x")] public int X { get; set; }
        [XmlAttribute("y")] public int Y { get; set; }
        [XmlAttribute("width")] public int Width { get; set; }
        [XmlAttribute("height")] public int Height { get; set; }
        [XmlAttribute("xoffset")] public int XOffset { get; set; }
        [XmlAttribute("yoffset")] public int YOffset { get; set; }
        [XmlAttribute("xadvance")] public int XAdvance { get; set; }
    }
}
