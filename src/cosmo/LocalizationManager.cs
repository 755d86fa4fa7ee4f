using System;
using System.Collections.Generic;
using System.IO;

namespace melritec.unity.cosmo
{
    // The game's texts, read once from Resources/Localization.txt beside the program: one
    // "key=text" a line, "\n" in a text is a line break, lines starting with # are comments.
    public static class LocalizationManager
    {
        // 0 is English, the only language shipped; PrefabsLibrary swaps fonts for 3 and 7.
        public static int CurrentLanguage = 0;

        private static Dictionary<string, string> m_Texts;

        // An unknown key gives the key itself.
        public static string GetText(string key)
        {
            if (m_Texts == null)
            {
                m_Texts = Load(Path.Combine(AppContext.BaseDirectory, "Resources", "Localization.txt"));
            }
            string text;
            return m_Texts.TryGetValue(key, out text) ? text : key;
        }

        private static Dictionary<string, string> Load(string path)
        {
            var texts = new Dictionary<string, string>();
            if (!File.Exists(path))
            {
                Log.error("LocalizationManager: no texts at {0}", path);
                return texts;
            }
            foreach (string line in File.ReadAllLines(path))
            {
                int eq = line.IndexOf('=');
                if (eq <= 0 || line.StartsWith("#"))
                {
                    continue;
                }
                texts[line.Substring(0, eq)] = line.Substring(eq + 1).Replace("\\n", "\n");
            }
            return texts;
        }
    }
}
