using UnityEngine;
using melritec.unity;
using melritec.unity.cosmo;

namespace Host
{
    // Scene "StartScene": the first screen, with a button to the mission map and one to the
    // achievements screen. It holds the singleton "Versions" (the test-build gate), which lives
    // on into the map and the battles.
    public static class StartSceneBuilder
    {
        public static void Build()
        {
            Utils.createSingleton("Versions", Assets.Versions);
            GameObject root = Ui.Root("StartScene", true);
            StartScene start = root.AddComponent<StartScene>();
            start.parent = root;
            Ui.Label(root, "Title", "Cosmo", 0, 200);
            start.play = Ui.Button(root, "Play", "Play", 0, 0);
            start.achievements = Ui.Button(root, "Achievements", "Achievements", 0, -80);
            root.SetActive(true);
        }
    }
}
