using System.Collections.Generic;
using MelneTia;

public static class SkinManager
{
    private static List<Skin> skins = new List<Skin>();
    private static Skin current;

    public static int Count
    {
        get { return skins.Count; }
    }

    public static void Initialize()
    {
        skins.Clear();
        skins.Add(new Skin("Herói", "Heroi", false));
        skins.Add(new Skin("Herói Sombrio", "HeroiSombrio", false));
        skins.Add(new Skin("Herói Dourado", "HeroiDourado", true));
        current = skins[0];
    }

    public static Skin GetDefaultSkin()
    {
        return skins[0];
    }

    public static Skin GetCurrentSkin()
    {
        return current;
    }

    public static void SetCurrentSkin(Skin skin)
    {
        current = ValidateSkin(skin);
    }

    // O visual registrado com o mesmo nome, ou o padrao se nao existe ou nao pode ser usado
    public static Skin ValidateSkin(Skin skin)
    {
        Skin registered = skin == null ? null : skins.Find(s => s.name == skin.name);
        if (registered == null || !PlayerCanUseSkin(registered))
        {
            return GetDefaultSkin();
        }
        return registered;
    }

    public static Skin GetSkin(int index)
    {
        return skins[index.Loop(skins.Count - 1)];
    }

    public static int GetSkinIndex(Skin skin)
    {
        return skins.IndexOf(ValidateSkin(skin));
    }

    // Os visuais dos YouTubers vem no DLC
    public static bool PlayerCanUseSkin(Skin skin)
    {
        return !skin.youtuber || SteamManager.SkinsDosYoutubesAvaiable;
    }
}
