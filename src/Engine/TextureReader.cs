using System.Collections.Generic;
using System.IO;
using Microsoft.Xna.Framework;

namespace MelneTia.Engine
{
    // Le as coordenadas de um atlas: uma linha "nome = x y largura altura" por recorte
    public class TextureReader
    {
        public struct TexNameAndCoord
        {
            public string name;
            public Rectangle coord;
        }

        private List<TexNameAndCoord> coords = new List<TexNameAndCoord>();

        // removeExtension: os nomes do arquivo vem com a extensao da imagem ("yeti_idle.png")
        public TextureReader(string path, bool removeExtension = false)
        {
            foreach (string line in File.ReadAllLines(path))
            {
                string[] parts = line.Split('=');
                if (parts.Length != 2)
                    continue;
                string name = parts[0].Trim();
                if (removeExtension)
                    name = Path.GetFileNameWithoutExtension(name);
                string[] n = parts[1].Split(new[] { ' ', '\t' }, System.StringSplitOptions.RemoveEmptyEntries);
                coords.Add(new TexNameAndCoord
                {
                    name = name,
                    coord = new Rectangle(int.Parse(n[0]), int.Parse(n[1]), int.Parse(n[2]), int.Parse(n[3]))
                });
            }
        }

        public Rectangle GetTxCoords(string name)
        {
            return coords.Find(c => c.name == name).coord;
        }

        public List<TexNameAndCoord> GetAllNamesAndCoords()
        {
            return coords;
        }
    }
}
