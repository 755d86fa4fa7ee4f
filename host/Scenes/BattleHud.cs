using System.Collections.Generic;
using UnityEngine;
using melritec.unity.cosmo;

namespace Host
{
    // The battle's GUI: a UI root with its camera, placed at x = 10000 so that the main camera's
    // rays never meet its colliders. The squad panel (UIController) at the bottom left with the
    // Undo and Maximize buttons, the info bar (UIInfoBar) at the top, End turn and Pause
    // (UIMenuButtons) at the right. Coordinates are screen pixels from the centre.
    public static class BattleHud
    {
        public static readonly Vector3 Position = new Vector3(10000f, 0f, 0f);

        // Returns the inactive root; the caller activates it last.
        public static GameObject Build(InputManager input)
        {
            GameObject root = Ui.Root("GUI");
            root.transform.position = Position;
            GameObject guiCamera = root.transform.GetChild(0).gameObject;
            input.camera_ = guiCamera;

            float left = -Screen.width / 2f, bottom = -Screen.height / 2f;
            float right = Screen.width / 2f, top = Screen.height / 2f;

            // The squad panel: one slot for each of up to five units.
            GameObject panel = Ui.Node(root, "UnitsPanel", left, bottom);
            UIController controller = panel.AddComponent<UIController>();
            controller.UnitsPosition = new List<Vector3>();
            for (int i = 0; i < 5; i++)
                controller.UnitsPosition.Add(new Vector3(75 + 125 * i, 75, 0));
            controller.UnitPrefab = BattlePrefabs.UnitView;
            controller.BulletPrefab = BattlePrefabs.Bullet;
            controller.BulletOffsetX = 14f;
            controller.CellPrefab = BattlePrefabs.Cell;
            controller.ActiveIcon = Ui.Sprite(panel, "ActiveIcon", 0, 0, 120, 120).gameObject;
            controller.ActiveIcon.transform.localPosition = new Vector3(0, 0, -1);
            GameObject minimized = Ui.Node(panel, "MinimizedUnitView", 0, 0);
            controller.MinimizedUnitView = BattlePrefabs.FillUnitView(minimized);
            minimized.SetActive(false);

            // The menu buttons.
            GameObject menu = Ui.Node(root, "MenuButtons", 0, 0);
            UIMenuButtons buttons = menu.AddComponent<UIMenuButtons>();
            buttons.EndTurnButton = Ui.Button(menu, "EndTurn", "End turn", right - 100, bottom + 50, 180, 60);
            buttons.PauseButton = Ui.Button(menu, "Pause", "Pause", right - 60, top - 40, 100, 50);
            GameObject corner = Ui.Node(menu, "BottomLeft", left, bottom);
            buttons.Undo = Ui.Button(corner, "Undo", "Undo", 58, 170, 100, 44);
            buttons.Maximize = Ui.Button(corner, "Maximize", "<<", 680, 75, 60, 60);
            controller.MinimizeSprite = buttons.Maximize.GetComponent<UISprite>();
            buttons.GUICamera = guiCamera;
            buttons.WindowsManagerPrefab = Assets.WindowsManager;

            // The info bar: mission, round, money and the difficulty's star.
            GameObject bar = Ui.Node(root, "InfoBar", 0, top - 30);
            UIInfoBar info = bar.AddComponent<UIInfoBar>();
            info.CurrentMissionText = Ui.Label(bar, "MissionText", "", -300, 0);
            info.CurrentMission = Ui.Label(bar, "Mission", "", -220, 0);
            info.TurnNumberText = Ui.Label(bar, "RoundText", "", -60, 0);
            info.TurnNumber = Ui.Label(bar, "Round", "", 10, 0);
            info.Money = Ui.Label(bar, "Money", "", 200, 0);
            info.DiffucultStart = new GameObject[3];
            for (int i = 0; i < 3; i++)
            {
                info.DiffucultStart[i] = Ui.Sprite(bar, "Difficulty" + (i + 1), 300 + 30 * i, 0, 24, 24).gameObject;
                info.DiffucultStart[i].SetActive(false);
            }

            return root;
        }
    }
}
