namespace MelneTia.Engine.Music
{
    internal static class SoundExtention
    {
        public const string ogg = ".ogg";
    }
}
