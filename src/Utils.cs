namespace melritec.unity {
    using UnityEngine;

    public static class Utils {
        private static bool s_LogStarted;

        public static void InitLog() {
            if (s_LogStarted) {
                return;
            }
            s_LogStarted = true;
            Log.message("Log started");
        }

        // Instantiates the prefab once under that name and keeps it across scene loads. It is
        // synchronous: the instance's Awake has run when this returns.
        public static GameObject createSingleton(string name, GameObject prefab) {
            GameObject existing = GameObject.Find(name);
            if (existing != null) {
                return existing;
            }
            if (prefab == null) {
                Log.error("Utils.createSingleton: no prefab for {0}", name);
                return null;
            }
            GameObject obj = UnityEngine.Object.Instantiate(prefab) as GameObject;
            obj.name = name;
            UnityEngine.Object.DontDestroyOnLoad(obj);
            return obj;
        }

        // The first Renderer on the transform or below it, depth first.
        public static Renderer GetRendererRecursively(Transform t) {
            if (t == null) {
                return null;
            }
            Renderer r = t.GetComponent<Renderer>();
            if (r != null) {
                return r;
            }
            for (int i = 0; i < t.childCount; i++) {
                r = GetRendererRecursively(t.GetChild(i));
                if (r != null) {
                    return r;
                }
            }
            return null;
        }

        // "m:ss", or "h:mm:ss" from one hour on.
        public static string TimeToString(float seconds) {
            int total = seconds > 0 ? (int)seconds : 0;
            int h = total / 3600;
            int m = total / 60 % 60;
            int s = total % 60;
            if (h > 0) {
                return string.Format("{0}:{1:00}:{2:00}", h, m, s);
            }
            return string.Format("{0}:{1:00}", m, s);
        }
    }
}
