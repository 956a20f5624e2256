using System.Collections.Generic;
using System.Globalization;
using Microsoft.Xna.Framework;

namespace DumaCommon.Engine.Tilemap
{
    // Forma de um mapa do Tiled (JSON) como o jogo o le
    public class MapTemplate
    {
        public int width, height, tileheight;
        public PropertyDict properties;
        public List<TilesetTemplate> tilesets;
        public List<LayerTemplate> layers;
    }

    public class LayerTemplate
    {
        public string type, name, data, image;
        public int width, height, x, y;
        public float offsetx, offsety, opacity = 1f;
        public PropertyDict properties;
        public List<ObjectTemplate> objects;
    }

    public class ObjectTemplate
    {
        public string name, type;
        public float x, y, width, height;
        public double rotation;
        public PropertyDict properties;
        public List<Vector2> Polyline;
        public List<Vector2> Polygon;

        public void InitKeys()
        {
            if (properties == null)
                properties = new PropertyDict();
        }

        public bool GetBool(string key)
        {
            return properties.ContainsKey(key) && properties[key] == "true";
        }

        public float GetFloat(string key)
        {
            return properties.GetAsFloat(key);
        }

        public int GetInt(string key)
        {
            return properties.ContainsKey(key) ? int.Parse(properties[key], CultureInfo.InvariantCulture) : 0;
        }
    }

    public class TilesetTemplate
    {
        public int firstgid, tilewidth, tileheight, margin, spacing;
        public string name, image;
        public Dictionary<string, TilePropertyTemplate> tileproperties;
        public Dictionary<string, TileTemplate> tiles;
    }

    public class TileTemplate
    {
        public FrameTemplate[] animation;
        public LayerTemplate objectgroup;
    }

    public class FrameTemplate
    {
        public int tileid, duration;
    }

    public class TilePropertyTemplate
    {
        public string solid, isIce, ignore, fullBounds, castShadow;
    }

    public class PropertyDict : Dictionary<string, string>
    {
        public float GetAsFloat(string key)
        {
            return ContainsKey(key) ? float.Parse(this[key], CultureInfo.InvariantCulture) : 0f;
        }
    }
}
