using UnityEngine;
using melritec.unity.cosmo;
using melritec.unity.cosmo.tutorial;

namespace Host
{
    // Scene "SelectMission": the mission map. The map (ScrollMap, tagged and named "Map", with the
    // collider the game's input reads) carries the 13 mission buttons, the selection marker and
    // the rewarded-video button; the info panel hangs on the right or left anchor; Back, the star
    // count and the unlock-all button sit in front. World units are screen pixels from the centre.
    public static class SelectMissionBuilder
    {
        // The map's local x range seen across ScrollMap's scroll range: the left edge of the
        // screen at the start (x = 825) and the right edge at the far end (x = -1197 at 16:9).
        const float MapLeft = -1470f;
        const float MapRight = 1840f;
        // UI in front of the map, so that its colliders take the taps first.
        const float FrontZ = -20f;

        static GameObject s_StarOn;
        static GameObject s_StarOff;
        static BaseWindow s_CloseMissionTextWnd;

        public static void Build()
        {
            GameObject root = Ui.Root("SelectMission", true);
            GameObject camObj = root.transform.GetChild(0).gameObject;
            Camera cam = camObj.GetComponent<Camera>();

            SelectMission sm = root.AddComponent<SelectMission>();
            sm.settingsPrefab = Assets.GameSettings;
            sm.prefabsLibraryPrefab = Assets.PrefabsLibrary;
            sm.MusicPrefab = Assets.Music;
            sm.WindowsManagerPrefab = Assets.WindowsManager;
            sm.closeMissionTextWndPrefab = CloseMissionTextWnd();
            sm.activeStar = StarOn();
            sm.notActStar = StarOff();
            sm.RootPanel = root.GetComponent<UIPanel>();
            sm.MainParent = root;
            sm.mapCameraPosition = Ui.Node(root, "MapCameraPosition", 0, 0);
            sm.mapCameraPosition.transform.localPosition = camObj.transform.localPosition;

            // The map.
            GameObject map = Ui.Texture(root, "Map", 825, 0, (int)(MapRight - MapLeft), Screen.height).gameObject;
            map.tag = "Map";
            BoxCollider mapCol = map.AddComponent<BoxCollider>();
            mapCol.center = new Vector3((MapLeft + MapRight) / 2f, 0, 10);
            mapCol.size = new Vector3(MapRight - MapLeft, Screen.height, 1);
            map.AddComponent<ScrollMap>();
            sm.map = map;

            for (int i = 0; i < MissionsInfo.missionsInfo.Length; i++)
                sm.Mission.Add(MissionButton(map, i));

            sm.selectionRam = Ui.Sprite(map, "Selection", -5000, 0, 140, 140).gameObject;
            sm.selectionRam.transform.localPosition = new Vector3(-5000, 0, 1);

            sm.CBMission = Ui.Button(map, "CBMission", "Watch a video", 0, 0, 180, 50);
            sm.CBMission.gameObject.SetActive(false);
            sm.CBPositions = new GameObject[3];
            for (int i = 0; i < sm.CBPositions.Length; i++)
                sm.CBPositions[i] = Ui.Node(map, "CBPosition" + (i + 1), -1220 + 1560 * i, -240);

            // The anchors at the screen's sides, with the info panel on the right one.
            sm.LeftAnchor = Anchor(root, "LeftAnchor", -Screen.width / 2f, cam);
            sm.RightAnchor = Anchor(root, "RightAnchor", Screen.width / 2f, cam);
            sm.sidePositions.Add(Ui.Node(sm.LeftAnchor.gameObject, "LeftSide", 330, 0));
            sm.sidePositions.Add(Ui.Node(sm.RightAnchor.gameObject, "RightSide", -330, 0));
            InfoPanel(sm, sm.RightAnchor.gameObject);

            // In front of the map: Back, the stars, the unlock-all button, hidden windows.
            sm.BackButtonParent = Ui.Node(root, "BackParent", 0, 0);
            sm.BackButtonParent.transform.localPosition = new Vector3(0, 0, FrontZ);
            sm.Back = Ui.Button(sm.BackButtonParent, "Back", "Back", -540, -310);

            GameObject front = Ui.Node(root, "Top", 0, 0);
            front.transform.localPosition = new Vector3(0, 0, FrontZ);
            Ui.Label(front, "Title", "Select a mission", 0, 320);
            Ui.Label(front, "StarIcon", "★", 500, 320);
            sm.allStars = Ui.Label(front, "AllStars", "0", 540, 320);
            Ui.Button(front, "UnlockAll", "Unlock all", 540, -310).gameObject.AddComponent<UnlockAllMissions>();

            sm.infoWindow = Ui.Node(front, "InfoWindow", 0, 0);
            sm.infoWindow.SetActive(false);
            sm.versionToolTip = VersionToolTip(front);

            root.SetActive(true);
        }

        // Mission button i: the button (param i, as OnMissionSelect reads it), the open look
        // (icon, number, dark back), the locked look (required stars "★ x N" and a lock that
        // shows the tooltip) and the path to the next mission, shown once this one is played.
        static UIButtonClick MissionButton(GameObject map, int i)
        {
            UIButtonClick button = Ui.Button(map, "Mission" + (i + 1), null, -1350 + 260 * i, i % 2 == 0 ? -80 : 100, 120, 120);
            button.param = i;
            GameObject go = button.gameObject;
            MissionBlock block = go.AddComponent<MissionBlock>();
            block.activeIcon = Ui.Sprite(go, "Icon", 0, 0, 100, 100).transform;
            block.black = Ui.Sprite(go, "Black", 0, -30, 40, 30).transform;
            block.mission = Ui.Label(go, "Title", (i + 1).ToString(), 0, -30).transform;
            block.missionClose = Ui.Sprite(go, "MissionClose", 0, -30, 40, 30).transform;
            block.star = Ui.Label(go, "Star", "★", -20, 0);
            block.x = Ui.Label(go, "X", "x", 0, 0);
            block.number = Ui.Label(go, "Number", "0", 20, 0);

            UIButtonClick locked = Ui.Button(go, "Locked", "locked", 0, 0, 120, 120);
            locked.transform.localPosition = new Vector3(0, 0, -1);
            locked.gameObject.SetActive(false);
            block.passiveIcon = locked;

            GameObject path = Ui.Sprite(go, "Path", 130, i % 2 == 0 ? 90 : -90, 140, 20).gameObject;
            path.SetActive(false);
            block.Path = path.transform;
            return button;
        }

        // The info panel: name, picture, objective, description, three difficulty buttons with
        // their star, the reward, Next, Close and the info button. A hidden window.
        static void InfoPanel(SelectMission sm, GameObject anchor)
        {
            UISprite bg = Ui.Sprite(anchor, "MissionInfo", -330, 0, 600, 660);
            GameObject panel = bg.gameObject;
            BoxCollider box = panel.AddComponent<BoxCollider>();
            box.size = new Vector3(600, 660, 1);
            SelectMissionInfo info = panel.AddComponent<SelectMissionInfo>();
            info.IsHiddenWindow = true;
            sm.MissionInfoParent = info;

            sm.missionName = Ui.Label(panel, "Name", "", 0, 290);
            sm.selectLevel = Ui.Texture(panel, "Picture", 0, 200, 260, 120);
            sm.missionObjectiveTitle = Ui.Label(panel, "ObjectiveTitle", "", 0, 120);
            sm.missionObjective = Ui.Label(panel, "Objective", "", 0, 90);
            sm.missionDesriptionTitle = Ui.Label(panel, "DescriptionTitle", "", 0, 40);
            sm.missionDescription = Ui.Label(panel, "Description", "", 0, 0);

            string[] names = { "Easy", "Normal", "Hard" };
            sm.DifficultyButtonsList = new ButtonDifficulty[names.Length];
            for (int i = 0; i < names.Length; i++)
            {
                ButtonDifficulty d = new ButtonDifficulty();
                GameObject b = Ui.Node(panel, names[i], -180 + 180 * i, -140);
                b.transform.localPosition = new Vector3(-180 + 180 * i, -140, -1);
                BoxCollider bbox = b.AddComponent<BoxCollider>();
                bbox.size = new Vector3(158, 66, 1);
                d.Button = b.AddComponent<UIButtonClick>();
                d.Button.param = i;
                d.BG = Ui.Sprite(b, "BG", 0, 0, 158, 52);
                d.Title = Ui.Label(b, "Title", "", 0, 0);
                d.Star = Ui.Label(b, "Star", "★", 60, 20).gameObject;
                sm.DifficultyButtonsList[i] = d;
            }

            sm.rewardKey = Ui.Label(panel, "RewardKey", "", -60, -220);
            sm.rewardValue = Ui.Label(panel, "RewardValue", "", 60, -220);

            sm.Next = Front(Ui.Button(panel, "Next", "Next", 170, -290));
            sm.NextLabel = sm.Next.transform.Find("Label").GetComponent<UILabel>();
            sm.CloseMissionInfo = Front(Ui.Button(panel, "Close", "X", 260, 290, 50, 50));
            sm.info = Front(Ui.Button(panel, "Info", "i", -260, 290, 50, 50));
        }

        // The test build's offer of the full version; the code shows it from WindowsManager's
        // prefab, this one stays hidden.
        static GameObject VersionToolTip(GameObject parent)
        {
            GameObject go = Ui.Sprite(parent, "VersionToolTip", 0, 0, 500, 300).gameObject;
            go.SetActive(false);
            VersionWindow wnd = go.AddComponent<VersionWindow>();
            wnd.Title = Ui.Label(go, "Title", "Full version", 0, 110);
            wnd.Text = Ui.Label(go, "Text", "", 0, 40);
            wnd.Text1 = Ui.Label(go, "Text1", "", 0, 0);
            wnd.ButtonClose = Ui.Button(go, "Close", "X", 220, 120, 50, 50);
            wnd.Buy = Ui.Button(go, "Buy", null, 0, -100);
            wnd.BuyTitle = Ui.Label(wnd.Buy.gameObject, "Label", "Buy", 0, 0);
            return go;
        }

        static UIButtonClick Front(UIButtonClick button)
        {
            Vector3 p = button.transform.localPosition;
            button.transform.localPosition = new Vector3(p.x, p.y, -1);
            return button;
        }

        static UIAnchor Anchor(GameObject root, string name, float x, Camera cam)
        {
            UIAnchor anchor = Ui.Add<UIAnchor>(root, name, x, 0);
            anchor.transform.localPosition = new Vector3(x, 0, FrontZ);
            anchor.uiCamera = cam;
            return anchor;
        }

        // The star icons that the map clones over each open mission: lit and dim.
        static GameObject StarOn()
        {
            if (s_StarOn == null)
                s_StarOn = StarAsset("StarOn", "★");
            return s_StarOn;
        }

        static GameObject StarOff()
        {
            if (s_StarOff == null)
                s_StarOff = StarAsset("StarOff", "☆");
            return s_StarOff;
        }

        static GameObject StarAsset(string name, string text)
        {
            GameObject go = Engine.CreateAsset(name);
            UILabel label = go.AddComponent<UILabel>();
            label.text = text;
            label.depth = 5;
            return go;
        }

        // A small text window with a tap-to-close area, as the map's tooltips are.
        static BaseWindow CloseMissionTextWnd()
        {
            if (s_CloseMissionTextWnd == null)
            {
                GameObject go = Engine.CreateAsset("CloseMissionTextWnd");
                UISprite bg = go.AddComponent<UISprite>();
                bg.SetDimensions(400, 160);
                TutorialTextWindow wnd = go.AddComponent<TutorialTextWindow>();
                GameObject text = Engine.CreateAsset("Text", go);
                wnd.Text = text.AddComponent<UILabel>();
                GameObject click = Engine.CreateAsset("Click", go);
                click.AddComponent<UISprite>().SetDimensions(400, 160);
                click.AddComponent<BoxCollider>().size = new Vector3(400, 160, 1);
                wnd.ClickHandler = click.AddComponent<UIButtonClick>();
                s_CloseMissionTextWnd = wnd;
            }
            return s_CloseMissionTextWnd;
        }
    }
}
