using UnityEngine;
using melritec.unity.cosmo;

namespace Host
{
    // The battle's debug panel (PerformanceTest): a row of buttons along the top edge of the
    // screen, each switching its group off and on again: the animations, the lights, the units
    // and buildings, the GUI, the background, the decoration (the rocks) and the ground. The
    // panel has a UI root and camera of its own, at x = 20000, so that it stays when the GUI is
    // switched off.
    public static class BattleDebug
    {
        public static readonly Vector3 Position = new Vector3(20000f, 0f, 0f);

        public static void Build(GameObject gui, GameObject decoration, GameObject ground, GameObject background)
        {
            GameObject root = Ui.Root("PerformanceTest");
            root.transform.position = Position;
            PerformanceTest test = root.AddComponent<PerformanceTest>();

            // Above the map's far row and left of Pause; 120 x 24 pixels each.
            float x = -Screen.width / 2f + 130, y = Screen.height / 2f - 12;
            test.OffAnimationButtons = Ui.Button(root, "OffAnims", "Anims", x, y, 120, 24);
            test.OffLights = Ui.Button(root, "OffLights", "Lights", x + 130, y, 120, 24);
            test.OffUnits = Ui.Button(root, "OffUnits", "Units", x + 260, y, 120, 24);
            test.OffUIs = Ui.Button(root, "OffUI", "UI", x + 390, y, 120, 24);
            test.OffBGs = Ui.Button(root, "OffBG", "BG", x + 520, y, 120, 24);
            test.OffDecor = Ui.Button(root, "OffDecor", "Decor", x + 650, y, 120, 24);
            test.OffGroud = Ui.Button(root, "OffGround", "Ground", x + 780, y, 120, 24);

            test.UIRoot = gui;
            test.DecotarionRoot = decoration;
            test.GroundRoot = ground;
            test.BGRoot = background;
            root.SetActive(true);
        }
    }
}
