/*
 * Forwards to Unity's Debug.Log, LogWarning and LogError, formatting with string.Format first.
 */
namespace melritec.unity {
    using UnityEngine;

    public static class Log {
        public static void error(string format, params object[] args) {
            Debug.LogError(Format(format, args));
        }

        public static void message(string format, params object[] args) {
            Debug.Log(Format(format, args));
        }

        public static void warning(string format, params object[] args) {
            Debug.LogWarning(Format(format, args));
        }

        // Without arguments the text is taken as is, so pre-formatted text may hold braces.
        private static string Format(string format, object[] args) {
            // A null format becomes an empty message.
            if (format == null) {
                return string.Empty;
            }
            if (args == null || args.Length == 0) {
                return format;
            }
            // With arguments, literal braces in format must be doubled, or string.Format throws.
            return string.Format(format, args);
        }
    }
}
