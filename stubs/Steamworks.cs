// Stand-in for Steamworks.NET (namespace Steamworks), the Steam client's sign-in, store and achievement service.
// The API starts without a Steam client; achievements and stats are kept in memory while the game runs.
// The store owns nothing: this copy and every DLC answer "not owned", and no store overlay opens.
using System;
using System.Collections.Generic;
using System.Text;

namespace Steamworks
{
    [Serializable]
    public struct AppId_t
    {
        public uint m_AppId;

        public AppId_t(uint value)
        {
            m_AppId = value;
        }

        public static explicit operator AppId_t(uint value)
        {
            return new AppId_t(value);
        }
    }

    public enum EOverlayToStoreFlag
    {
        k_EOverlayToStoreFlag_None = 0,
    }

    public struct GameOverlayActivated_t
    {
        public byte m_bActive;
    }

    public delegate void SteamAPIWarningMessageHook_t(int nSeverity, StringBuilder pchDebugText);

    public static class Packsize
    {
        public static bool Test()
        {
            return true;
        }
    }

    public static class DllCheck
    {
        public static bool Test()
        {
            return true;
        }
    }

    public static class SteamAPI
    {
        internal static bool initialized;

        public static bool RestartAppIfNecessary(AppId_t unOwnAppID)
        {
            return false;
        }

        public static bool Init()
        {
            initialized = true;
            return true;
        }

        public static void Shutdown()
        {
            initialized = false;
        }

        // No Steam client runs here, so no callback ever arrives.
        public static void RunCallbacks()
        {
        }
    }

    public sealed class Callback<T>
    {
        public delegate void DispatchDelegate(T param);

        // No Steam client runs here, so the callback is never dispatched.
        public static Callback<T> Create(DispatchDelegate func)
        {
            return new Callback<T>();
        }
    }

    public static class SteamClient
    {
        // No Steam client runs here, so no warning ever comes.
        public static void SetWarningMessageHook(SteamAPIWarningMessageHook_t pFunction)
        {
        }
    }

    public static class SteamUserStats
    {
        private static readonly Dictionary<string, int> stats = new Dictionary<string, int>();
        private static readonly HashSet<string> achievements = new HashSet<string>();

        public static bool RequestCurrentStats()
        {
            return SteamAPI.initialized;
        }

        public static bool GetStat(string pchName, out int pData)
        {
            stats.TryGetValue(pchName, out pData);
            return SteamAPI.initialized;
        }

        public static bool SetStat(string pchName, int nData)
        {
            if (!SteamAPI.initialized)
                return false;
            stats[pchName] = nData;
            return true;
        }

        public static bool GetAchievement(string pchName, out bool pbAchieved)
        {
            pbAchieved = achievements.Contains(pchName);
            return SteamAPI.initialized;
        }

        public static bool SetAchievement(string pchName)
        {
            if (!SteamAPI.initialized)
                return false;
            achievements.Add(pchName);
            return true;
        }

        public static bool StoreStats()
        {
            return SteamAPI.initialized;
        }

        public static bool ResetAllStats(bool bAchievementsToo)
        {
            if (!SteamAPI.initialized)
                return false;
            stats.Clear();
            if (bAchievementsToo)
                achievements.Clear();
            return true;
        }
    }

    public static class SteamFriends
    {
        public static string GetPersonaName()
        {
            return Environment.UserName;
        }

        // The store is not open here: the overlay does not come up.
        public static void ActivateGameOverlayToStore(AppId_t nAppID, EOverlayToStoreFlag eFlag)
        {
        }
    }

    public static class SteamApps
    {
        public static bool BIsSubscribed()
        {
            return false;
        }

        public static string GetCurrentGameLanguage()
        {
            return "english";
        }
    }
}
