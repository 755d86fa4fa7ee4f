// Stand-in for the Unity engine's PlayerPrefs, kept in a plain text file (path from COSMO_PREFS,
// else ~/.cosmo_prefs), written for this project.
// File format, one key a line: <i|f|s> TAB <key> TAB <value>, with \\, \t, \n and \r escaped.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        static readonly Dictionary<string, KeyValuePair<char, string>> s_Values = new Dictionary<string, KeyValuePair<char, string>>();
        static string s_LoadedPath;

        static string PathNow
        {
            get
            {
                string p = Environment.GetEnvironmentVariable("COSMO_PREFS");
                if (!string.IsNullOrEmpty(p)) return p;
                string home = Environment.GetEnvironmentVariable("HOME");
                if (string.IsNullOrEmpty(home)) home = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);
                return System.IO.Path.Combine(home, ".cosmo_prefs");
            }
        }

        static void EnsureLoaded()
        {
            string path = PathNow;
            // The file is read again whenever COSMO_PREFS or HOME points to another path, which
            // Unity's store does not do.
            if (path == s_LoadedPath) return;
            s_LoadedPath = path;
            s_Values.Clear();
            if (!File.Exists(path)) return;
            foreach (string line in File.ReadAllLines(path))
            {
                string[] parts = line.Split('\t');
                if (parts.Length != 3 || parts[0].Length != 1) continue;
                s_Values[Unescape(parts[1])] = new KeyValuePair<char, string>(parts[0][0], Unescape(parts[2]));
            }
        }

        static void Write()
        {
            StringBuilder sb = new StringBuilder();
            foreach (KeyValuePair<string, KeyValuePair<char, string>> p in s_Values)
                sb.Append(p.Value.Key).Append('\t').Append(Escape(p.Key)).Append('\t').Append(Escape(p.Value.Value)).Append('\n');
            try
            {
                string dir = System.IO.Path.GetDirectoryName(s_LoadedPath);
                if (!string.IsNullOrEmpty(dir)) Directory.CreateDirectory(dir);
                File.WriteAllText(s_LoadedPath, sb.ToString());
            }
            catch (Exception e) { Debug.LogWarning("PlayerPrefs: cannot write " + s_LoadedPath + ": " + e.Message); }
        }

        static string Escape(string s)
        {
            return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r");
        }

        static string Unescape(string s)
        {
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < s.Length; i++)
            {
                char c = s[i];
                if (c != '\\' || i + 1 >= s.Length) { sb.Append(c); continue; }
                char n = s[++i];
                sb.Append(n == 't' ? '\t' : n == 'n' ? '\n' : n == 'r' ? '\r' : n);
            }
            return sb.ToString();
        }

        /// <summary>
        /// Each Set, and each DeleteKey that removes a key, rewrites the whole file at once, unlike
        /// Unity, which keeps changes in memory until Save or quit.
        /// </summary>
        static void Set(string key, char type, string value)
        {
            EnsureLoaded();
            s_Values[key] = new KeyValuePair<char, string>(type, value);
            Write();
        }

        static bool TryGet(string key, char type, out string value)
        {
            EnsureLoaded();
            KeyValuePair<char, string> v;
            if (key != null && s_Values.TryGetValue(key, out v) && v.Key == type) { value = v.Value; return true; }
            value = null;
            return false;
        }

        // Drops what was read, so the next use reads the file again.
        internal static void Forget()
        {
            s_LoadedPath = null;
            s_Values.Clear();
        }

        public static void SetInt(string key, int value) { Set(key, 'i', value.ToString(CultureInfo.InvariantCulture)); }

        public static int GetInt(string key) { return GetInt(key, 0); }

        public static int GetInt(string key, int defaultValue)
        {
            string s;
            int v;
            return TryGet(key, 'i', out s) && int.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out v) ? v : defaultValue;
        }

        public static void SetFloat(string key, float value) { Set(key, 'f', value.ToString("R", CultureInfo.InvariantCulture)); }

        public static float GetFloat(string key) { return GetFloat(key, 0f); }

        public static float GetFloat(string key, float defaultValue)
        {
            string s;
            float v;
            return TryGet(key, 'f', out s) && float.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out v) ? v : defaultValue;
        }

        public static void SetString(string key, string value) { Set(key, 's', value ?? ""); }

        public static string GetString(string key) { return GetString(key, ""); }

        public static string GetString(string key, string defaultValue)
        {
            string s;
            return TryGet(key, 's', out s) ? s : defaultValue;
        }

        public static bool HasKey(string key)
        {
            EnsureLoaded();
            return key != null && s_Values.ContainsKey(key);
        }

        public static void DeleteKey(string key)
        {
            EnsureLoaded();
            if (key != null && s_Values.Remove(key)) Write();
        }
    }
}
