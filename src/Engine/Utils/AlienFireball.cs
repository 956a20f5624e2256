using Steamworks;

namespace MelneTia.Engine.Utils
{
    /// <summary>
    /// Copy check: a copy the store does not own plays its melodies detuned (see MelodyEvent.TryPlay).
    /// </summary>
    public static class AlienFireball
    {
        public static bool Enabled;

        public static void Check()
        {
            Enabled = !SteamApps.BIsSubscribed();
        }
    }
}
