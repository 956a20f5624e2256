using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using MelneTia.Engine.Music;

namespace MelneTia.Engine
{
    // Textos por idioma: Content/Languages/<prefixo>/<tabela>.txt, uma linha "chave=texto" cada.
    // O primeiro idioma registrado e o original: seus arquivos nao levam sufixo.
    public static class LanguageManager
    {
        private static readonly string[] Tables = { "HUD", "NPC", "Shop", "Loading", "ExtraVoice" };

        private static List<string> names = new List<string>();
        private static List<string> prefixes = new List<string>();
        private static string currentName;
        private static string currentPrefix;
        private static Dictionary<string, Dictionary<string, string>> strings = new Dictionary<string, Dictionary<string, string>>();

        public static void RegisterLanguage(string name, string prefix)
        {
            names.Add(name);
            prefixes.Add(prefix);
        }

        public static void SetActualLanguage(string name)
        {
            currentName = name;
            currentPrefix = prefixes[names.IndexOf(name)];
            strings.Clear();
            foreach (string table in Tables)
            {
                var entries = new Dictionary<string, string>();
                foreach (string line in File.ReadAllLines("Content/Languages/" + currentPrefix + "/" + table + ".txt", Encoding.UTF8))
                {
                    int separator = line.IndexOf('=');
                    if (separator > 0)
                    {
                        entries[line.Substring(0, separator).Trim()] = line.Substring(separator + 1);
                    }
                }
                strings[table] = entries;
            }
        }

        public static string GetCurrentLanguage()
        {
            return currentName;
        }

        // fileSuffix: o sufixo dos arquivos dependentes de idioma ("" para o idioma original)
        public static string GetCurrentLanguagePrefix(bool fileSuffix = false)
        {
            if (fileSuffix && currentPrefix == prefixes[0])
            {
                return "";
            }
            return currentPrefix;
        }

        public static List<string> GetRegisteredLanguageNames()
        {
            return new List<string>(names);
        }

        public static string GetLanguageDependentFileName(string path)
        {
            return path + GetCurrentLanguagePrefix(true);
        }

        public static string GetMelodiesPath()
        {
            return "Melodies" + GetCurrentLanguagePrefix(true) + "/";
        }

        public static List<MusicInfo.Subtitle> GetLanguageDependentSubtitles(MusicInfo info, string eventID)
        {
            MusicInfo.SubtitleGroup group = info.subtitleGroups.FirstOrDefault(g => g.Language == currentPrefix);
            List<MusicInfo.Subtitle> subtitles = group != null ? group.Subtitles : info.subtitleInfo;
            return subtitles.Where(s => s.eventID == eventID).ToList();
        }

        public static string GetHUDString(string key)
        {
            return GetString("HUD", key);
        }

        public static string GetNPCString(string key)
        {
            return GetString("NPC", key);
        }

        public static string GetShopString(string key)
        {
            return GetString("Shop", key);
        }

        public static string GetLoadingString(string key)
        {
            return GetString("Loading", key);
        }

        public static string GetExtraVoiceString(string key)
        {
            return GetString("ExtraVoice", key);
        }

        private static string GetString(string table, string key)
        {
            string text;
            return strings[table].TryGetValue(key, out text) ? text : key;
        }
    }
}
