/*
 * Wraps the Steamworks.NET API: Initialize checks the native binaries, may ask Steam to relaunch
 * the game, starts the API and registers a warning hook and an overlay callback. Most later calls
 * check the static initialized flag and do nothing, or return a fixed fallback, when the API is
 * not running. Update must be called regularly for queued callbacks to fire, and TurnOffAPI shuts
 * the API down.
 */
using System;
using System.Diagnostics;
using Steamworks;

namespace MelneTia
{
    internal class SteamManager
    {
        public static bool SkinsDosYoutubesAvaiable = true;
        public static bool ALendaDosMortosAvaiable = true;
        private static SteamAPIWarningMessageHook_t SteamAPIWarningMessageHook;
        static Callback<GameOverlayActivated_t> GameOverlayActivated;
        public static bool initialized;

        /// <summary>
        /// Passing true for j skips the relaunch check; a second call in one session throws, and a
        /// failed SteamAPI.Init throws rather than carrying on without Steam.
        /// </summary>
        public static void Initialize(bool j)
        {

            Trace.WriteLine("Steamworks Initialize began");
            SkinsDosYoutubesAvaiable = true;
            ALendaDosMortosAvaiable = true;
			if (initialized)
			{
				throw new Exception("Tried to Initialize the SteamAPI twice in one session!");
			}
			if (!Packsize.Test())
			{
                Trace.WriteLine("[Steamworks.NET] Packsize Test returned false, the wrong version of Steamworks.NET is being run in this platform.");
                HeroGame.Self.Exit();
            }

            Trace.WriteLine("Steamworks Package Test Successful");
            if (!DllCheck.Test())
			{
                Trace.WriteLine("[Steamworks.NET] DllCheck Test returned false, One or more of the Steamworks binaries seems to be the wrong version.");
                HeroGame.Self.Exit();
            }

            Trace.WriteLine("Steamworks DLL Test Successful");
            try
			{
				// When Steam reports the game was not started through it, RestartAppIfNecessary
				// returns true and the game exits so Steam can relaunch it.
				if (!j &&( SteamAPI.RestartAppIfNecessary((AppId_t)389170u)))
				{
                    Trace.WriteLine("Steamworks: Restart is Necessary");
                    HeroGame.Self.Exit();
                    return;
				}
            }
			catch (System.DllNotFoundException e)
			{
                Trace.WriteLine("[Steamworks.NET] Could not load [lib]steam_api.dll/so/dylib. It's likely not in the correct location. Refer to the README for more details.\n" + e);
                HeroGame.Self.Exit();
                return;
            }

            Trace.WriteLine("Steamworks Init began");
            initialized = SteamAPI.Init();
            if (!initialized)
			{
				throw new Exception("Falha ao iniciar a Steam API.");
			}
            if (initialized)
			{
                Trace.WriteLine("SteamWorks API successfully initialized!");
				// The delegate is kept in a static field so it is not garbage-collected while
				// native code still holds it; the overlay callback is kept in a field for the same
				// reason.
				if (SteamAPIWarningMessageHook == null)
				{
					SteamAPIWarningMessageHook = new SteamAPIWarningMessageHook_t(SteamAPIDebugTextHook);
					SteamClient.SetWarningMessageHook(SteamAPIWarningMessageHook);
				}
				SteamUserStats.RequestCurrentStats();
				GameOverlayActivated = Callback<GameOverlayActivated_t>.Create(new Callback<GameOverlayActivated_t>.DispatchDelegate(OnGameOverlayActivated));
                Trace.WriteLine("SteamWorks API successfully initialized!");
            }
		}


		public static void OfferBuyDLCLendaDosMortos()
		{
			OfferBuyDLC(729240u);
		}

		public static void OfferBuyDLCYouTubersBR()
		{
			OfferBuyDLC(554260u);
		}

		/// <summary>
		/// Opens the Steam overlay on the store page of the given app id; unlike most members here
		/// it does not check initialized.
		/// </summary>
		public static void OfferBuyDLC(uint appId)
		{
			SteamFriends.ActivateGameOverlayToStore(new AppId_t(appId), EOverlayToStoreFlag.k_EOverlayToStoreFlag_None);
		}

		private static void OnGameOverlayActivated(GameOverlayActivated_t pCallback)
		{
			if (pCallback.m_bActive != 0)
			{
                Trace.WriteLine("Steam Overlay has been activated");
            }
			else
			{
                Trace.WriteLine("Steam Overlay has been closed");
            }
		}

		/// <summary>
		/// Dispatches pending Steam callbacks, including OnGameOverlayActivated; nothing is
		/// delivered unless this runs regularly.
		/// </summary>
		public static void Update()
		{
			if (initialized)
			{
				SteamAPI.RunCallbacks();
			}
		}

		public static void ResetAchievements()
		{
			if (initialized)
			{
				// The true argument clears achievements as well as stats.
				SteamUserStats.ResetAllStats(true);
			}
		}

		private static void SteamAPIDebugTextHook(int nSeverity, System.Text.StringBuilder pchDebugText)
		{
            Trace.WriteLine("STEAM WARNING: " + pchDebugText);
        }

		public static void TurnOffAPI()
		{
			if (initialized)
			{
				SteamAPI.Shutdown();
			}
		}

		internal static void ToggleAchievement(string achievemevementName)
		{
			if (initialized)
			{
				SteamUserStats.SetAchievement(achievemevementName);
				SteamUserStats.StoreStats();
			}
		}

		/// <summary>
		/// Read-modify-write of an integer stat, e.g. a stored 4 becomes 5, and StoreStats then
		/// uploads it.
		/// </summary>
		internal static void IncrementStats(string statsName)
		{
			if (initialized)
			{
				int i = 0;
				SteamUserStats.GetStat(statsName, out i);

                TraceX.Write("Steam Stats {0} was updated from {1} to" ,new object[]{statsName, i });
				i++;
                SteamUserStats.SetStat(statsName, i);
                Trace.WriteLine(i);
                SteamUserStats.StoreStats();
			}
		}

        public static void FileWriteAsync()
        {
        }
        public static string GetUserName()
        {
            
            if (!SteamManager.initialized)
            {
                return "Sem Login?";
            }
            return SteamFriends.GetPersonaName();
        }

        /// <summary>
        /// Maps the Steam language setting to one of two names: "Portugues" for the Portuguese
        /// variants listed, "English" for everything else or when Steam is not initialized.
        /// </summary>
        public static string GetUserLanguage()
        {
            if (!SteamManager.initialized)
            {
                return "English";
            }
            string lang = SteamApps.GetCurrentGameLanguage();
            if (lang == "brazilian" || lang == "portuguese" || lang == "pt" || lang == "pt-BR")
                return "Portugues";
            return "English";
        }
    }
}
