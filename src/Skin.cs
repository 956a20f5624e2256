using MelneTia;
using MelneTia.Engine;
using Microsoft.Xna.Framework.Graphics;

// Um visual do heroi; as texturas ficam em Content/Skins/<pasta>/. Fica salvo nas opcoes pelo nome.
public class Skin
{
    public string name;
    public string folder;
    public bool youtuber;

    public Skin()
    {
    }

    public Skin(string name, string folder, bool youtuber)
    {
        this.name = name;
        this.folder = folder;
        this.youtuber = youtuber;
    }

    public string GetName()
    {
        return name;
    }

    // Folha de sprites do heroi, recortada pelas coordenadas de heroi.txt
    public Texture2D MainTexture => Load("heroi");
    public Texture2D BodyTexture => Load("corpo");
    public Texture2D HeadTexture => Load("cabeca");
    public Texture2D PreviewTexture => Load("preview");
    public Texture2D MapaTexture => Load("mapa");
    public Texture2D SSJTexture => Load("ssj");
    public Texture2D SuperHeroDashTexture => Load("super_dash");
    public Texture2D CartTexture => Load("carrinho");
    public Texture2D BoomerangTexture => Load("bestarangue");
    public Texture2D HookchainTexture => Load("corrente");
    public Texture2D EspadaGirando => Load("espada_girando");
    public Texture2D EspadaEncravada1 => Load("espada_encravada1");

    public TextureReader TextureReader()
    {
        return new TextureReader("Content/Skins/" + folder + "/heroi.txt");
    }

    private Texture2D Load(string texture)
    {
        return Loader.LoadTexture("Skins/" + folder + "/" + texture, Loader.ContentGroup.PERSISTENT);
    }
}
