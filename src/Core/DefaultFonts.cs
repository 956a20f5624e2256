namespace MelneTia.Core
{
    // As fontes de Content/Fonts
    public enum DefaultFonts
    {
        Iso8_16,
        C64_8,
        OldWizard16,
        OldWizard16Pure,
        PixxlerRegular8
    }
}
