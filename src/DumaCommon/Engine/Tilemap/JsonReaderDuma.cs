using System.IO;
using System.Text.Json;

namespace DumaCommon.Engine.Tilemap
{
    public static class JsonReaderDuma
    {
        private static readonly JsonSerializerOptions options = new JsonSerializerOptions
        {
            IncludeFields = true,
            PropertyNameCaseInsensitive = true
        };

        // path relativo a pasta Content, sem extensao: "Levels/1/map1" -> Content/Levels/1/map1.json
        public static MapTemplate ReadMap(string path)
        {
            return JsonSerializer.Deserialize<MapTemplate>(File.ReadAllText(Path.Combine("Content", path + ".json")), options);
        }
    }
}
