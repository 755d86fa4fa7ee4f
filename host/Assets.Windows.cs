/*
 * Builds the WindowsManager prefab and every window it points at. Each window starts from
 * Window<T>, which makes the asset, a background sprite and the component. The builders then add
 * labels, sprites and buttons and store them in that component's fields, hiding the slots that are
 * filled at run time. The left and right tutorial windows are kept in s_TutorialWindows so the
 * tutorial manager built later can reuse them. The version tool-tip is built before the result
 * screen, which holds its GameObject.
 */
using UnityEngine;
using melritec.unity.cosmo;
using melritec.unity.cosmo.tutorial;
using CosmoWindows = melritec.unity.cosmo.WindowsManager;

namespace Host
{
    // "WindowsManager" and its window prefabs, each a BaseWindow subclass with the fields its
    // class reads. UI coordinates are pixels from the window's centre.
    public static partial class Assets
    {
        // The unit info window's and the result screen's slots.
        const int InfoRows = 6;           // one per UnitInfoParams
        /// <summary>
        /// This is the number of objective rows on the result screen. Each row is hidden until it
        /// is filled.
        /// </summary>
        const int ObjectiveSlots = 4;     // one per mission objective
        /// <summary>
        /// This is the number of statistic key/value rows on the result screen.
        /// </summary>
        const int StatisticLines = 8;     // ResultScreen.ShowStisticLine 0..7

        // Left and right, made before the tutorial manager, which uses them too.
        static TutorialTextWindow[] s_TutorialWindows;

        static void BuildWindows()
        {
            // These two must exist before BuildTutorialManager runs. It reads s_TutorialWindows,
            // which stays null until this line.
            s_TutorialWindows = new[] { TutorialWindow("TutorialWndLeft"), TutorialWindow("TutorialWndRight") };

            WindowsManager = Engine.CreateAsset("WindowsManager");
            CosmoWindows wm = WindowsManager.AddComponent<CosmoWindows>();
            wm.SettingsPrefab = SettingsWindow();
            wm.TutorialWndLeftPrefab = s_TutorialWindows[0];
            wm.TutorialWndRightPrefab = s_TutorialWindows[1];
            wm.VersionToolTipPrefab = VersionToolTip();
            wm.PausePrefab = PauseWindow();
            wm.UnitInfoPrefab = UnitInfoWindow();
            wm.ToolTipPrefab = ToolTip();
            // VersionToolTipPrefab was assigned above, so its GameObject can be passed here.
            // Moving this line above that assignment would dereference null.
            wm.ResultScreenPrefab = ResultWindow(wm.VersionToolTipPrefab.gameObject);
        }

        /// <summary>
        /// Every window shares this start: an asset with a w x h background sprite "BG" at its
        /// centre, plus the component, which is returned.
        /// </summary>
        static T Window<T>(string name, int w, int h) where T : BaseWindow
        {
            GameObject go = Engine.CreateAsset(name);
            Ui.Sprite(go, "BG", 0, 0, w, h);
            return go.AddComponent<T>();
        }

        /// <summary>
        /// Expects Ui.Button to give the button a child named "Label". Transform.Find returns null
        /// when there is no such child.
        /// </summary>
        static UILabel LabelOf(UIButtonClick button)
        {
            return button.transform.Find("Label").GetComponent<UILabel>();
        }

        /// <summary>
        /// Returns the same label so that it can be hidden inline while it is stored.
        /// </summary>
        static UILabel Hidden(UILabel label)
        {
            label.gameObject.SetActive(false);
            return label;
        }

        static OptionsWindows SettingsWindow()
        {
            OptionsWindows wnd = Window<OptionsWindows>("SettingsWindow", 500, 400);
            Ui.Label(wnd.gameObject, "Title", "Settings", 0, 160);
            return wnd;
        }

        static TutorialTextWindow TutorialWindow(string name)
        {
            GameObject go = Engine.CreateAsset(name);
            TutorialTextWindow wnd = go.AddComponent<TutorialTextWindow>();
            // The frame takes the tap that closes the hint.
            wnd.ClickHandler = Ui.Button(go, "Frame", null, 0, 0, 420, 160);
            wnd.Text = Ui.Label(go, "Text", "Hint", 0, 0);
            // UIAnchor is the NGUI component that pins a widget to a screen edge or corner.
            wnd.Anchor = go.AddComponent<UIAnchor>();
            return wnd;
        }

        static VersionWindow VersionToolTip()
        {
            VersionWindow wnd = Window<VersionWindow>("VersionToolTip", 500, 300);
            GameObject go = wnd.gameObject;
            wnd.Title = Ui.Label(go, "Title", "Full version", 0, 110);
            wnd.Text = Ui.Label(go, "Text", "You have played every mission of this version.", 0, 40);
            wnd.Text1 = Ui.Label(go, "Text1", "Get the full game to play on!", 0, 0);
            wnd.ButtonClose = Ui.Button(go, "Close", "Close", -100, -100);
            wnd.Buy = Ui.Button(go, "Buy", "Buy", 100, -100);
            // This is the Buy button's own text label, so the window can change its wording.
            wnd.BuyTitle = LabelOf(wnd.Buy);
            return wnd;
        }

        static PauseScreen PauseWindow()
        {
            PauseScreen wnd = Window<PauseScreen>("PauseWindow", 400, 300);
            Ui.Label(wnd.gameObject, "Title", "Pause", 0, 100);
            wnd.resume = Ui.Button(wnd.gameObject, "Resume", "Resume", 0, 20);
            wnd.exit = Ui.Button(wnd.gameObject, "Exit", "Exit", 0, -60);
            return wnd;
        }

        static ToolTipWindow ToolTip()
        {
            ToolTipWindow wnd = Window<ToolTipWindow>("ToolTipWindow", 400, 150);
            Ui.Label(wnd.gameObject, "Text", "Tip", 0, 0);
            return wnd;
        }

        static UnitsInfoScreen UnitInfoWindow()
        {
            UnitsInfoScreen wnd = Window<UnitsInfoScreen>("UnitInfoWindow", 800, 560);
            GameObject go = wnd.gameObject;
            // The Close button goes in the top-right corner, at 320, 240.
            wnd.Close = Ui.Button(go, "Close", "Close", 320, 240, 120, 50);
            wnd.Title = Ui.Label(go, "Title", "Unit info", 0, 240);
            wnd.UnitIconBG = Ui.Sprite(go, "UnitIconBG", -260, 110, 200, 200);
            wnd.UnitIcon = Ui.Texture(go, "UnitIcon", -260, 110, 190, 190);
            wnd.UnitIcon.material = Mat("UnitIcon");
            wnd.CaptainStar = Ui.Sprite(go, "CaptainStar", -340, 190, 40, 40);
            wnd.UnitName = Ui.Label(go, "UnitName", "Unit", -260, -20);
            wnd.UnitLevel = Ui.Label(go, "UnitLevel", "I", -160, -20);
            wnd.health = Ui.Label(go, "HealthTitle", "Health", -300, -70);
            wnd.hValue = Ui.Label(go, "HealthValue", "", -200, -70);
            wnd.bonus = Ui.Label(go, "BonusTitle2", "Bonus", -300, -110);
            wnd.bValue = Ui.Label(go, "BonusValue", "", -200, -110);

            // Stat rows: name, value and the bonus in brackets; shown as SetUnit fills them.
            UnitInfoPrams rows = new UnitInfoPrams();
            rows.ParamNameLabels = new UILabel[InfoRows];
            rows.ParamValueLabels = new UILabel[InfoRows];
            rows.BonusValueLabels = new UILabel[InfoRows];
            // There are six rows, 40 px apart, at y 170, 130, 90, 50, 10 and -30. The columns for
            // name, value and bonus sit at x 0, 160 and 240.
            for (int i = 0; i < InfoRows; i++)
            {
                float y = 170 - i * 40;
                rows.ParamNameLabels[i] = Hidden(Ui.Label(go, "ParamName" + i, "Param", 0, y));
                rows.ParamValueLabels[i] = Hidden(Ui.Label(go, "ParamValue" + i, "0", 160, y));
                rows.BonusValueLabels[i] = Hidden(Ui.Label(go, "ParamBonus" + i, "(0)", 240, y));
            }
            wnd.InfoParams = rows;

            wnd.BonusTitle = Ui.Label(go, "BonusesTitle", "Bonuses", 0, -90);
            wnd.BonusInfo = Ui.Label(go, "BonusInfo", "Tap a bonus to buy it", 0, -240);
            wnd.BonusCells = new UICellBonus[BonusCellTypes.Length];
            // The cells follow BonusCellTypes, the same order used by Bonuses() and by
            // InfoBonusMaterials. For six cells, x is -300, -180, -60, 60, 180 and 300, all at y
            // -165.
            for (int i = 0; i < BonusCellTypes.Length; i++)
            {
                BonusInfoParam type = BonusCellTypes[i];
                UIButtonClick button = Ui.Button(go, "Bonus" + type, null, -300 + i * 120, -165, 110, 100);
                // The sprite name is built from the enum name, for example "Bonus Heal".
                button.GetComponent<UISprite>().spriteName = "Bonus " + type;
                UICellBonus cell = button.gameObject.AddComponent<UICellBonus>();
                cell.BonusType = type;
                // The cell's name label sits 30 px above the button centre. The cost background
                // and cost label sit 30 px below it.
                cell.Name = Ui.Label(button.gameObject, "Name", type.ToString(), 0, 30);
                cell.CostBG = Ui.Sprite(button.gameObject, "CostBG", 0, -30, 90, 30);
                cell.Cost = Ui.Label(button.gameObject, "Cost", "0", 0, -30);
                wnd.BonusCells[i] = cell;
            }
            return wnd;
        }

        static ResultScreen ResultWindow(GameObject versionToolTip)
        {
            ResultScreen wnd = Window<ResultScreen>("ResultScreen", 800, 600);
            GameObject go = wnd.gameObject;
            wnd.Title = Ui.Sprite(go, "Title", 0, 250, 500, 70);
            // Starts on the green title sprite. The failed-mission sprite below is hidden until
            // needed.
            wnd.Title.spriteName = "Title Green";
            wnd.TitleLabel = Ui.Label(go, "TitleLabel", "Mission complete", 0, 250);
            wnd.EndReasonLabel = Ui.Label(go, "EndReason", "", 0, 200);
            wnd.MissionFailedSprite = Ui.Sprite(go, "MissionFailed", 0, 130, 300, 60);
            wnd.MissionFailedSprite.gameObject.SetActive(false);

            // There are three stars at x -80, 0 and 80, all hidden. They are added to StarsLits,
            // which this code does not create, so the component must already hold the list.
            for (int i = 0; i < 3; i++)
            {
                GameObject star = Ui.Sprite(go, "Star" + (i + 1), -80 + i * 80, 160, 60, 60).gameObject;
                star.SetActive(false);
                wnd.StarsLits.Add(star);
            }

            wnd.ObjectivesInfo = new ObjectiveInfo[ObjectiveSlots];
            // The objectives use the left half of the screen, at y 100, 55, 10 and -35.
            // Background, label and status icon all start hidden.
            for (int i = 0; i < ObjectiveSlots; i++)
            {
                float y = 100 - i * 45;
                ObjectiveInfo info = new ObjectiveInfo();
                info.ObjectiveBG = Ui.Sprite(go, "ObjectiveBG" + i, -180, y, 360, 40).gameObject;
                info.ObjectiveBG.SetActive(false);
                info.Objectivelabel = Hidden(Ui.Label(go, "Objective" + i, "Objective", -200, y));
                info.Status = Ui.Sprite(go, "ObjectiveStatus" + i, -30, y, 29, 29);
                info.Status.gameObject.SetActive(false);
                wnd.ObjectivesInfo[i] = info;
            }

            wnd.InfoList = new Info[StatisticLines];
            // The statistics use the right half, at y 110 down to -135 in steps of 35. Keys are at
            // x 120 and values at x 320, and they stay visible.
            for (int i = 0; i < StatisticLines; i++)
            {
                float y = 110 - i * 35;
                Info info = new Info();
                info.InfoKey = Ui.Label(go, "InfoKey" + i, "-", 120, y);
                info.InfoValue = Ui.Label(go, "InfoValue" + i, "0", 320, y);
                wnd.InfoList[i] = info;
            }

            wnd.Close = Ui.Button(go, "Close", "Close", -220, -250);
            wnd.Replay = Ui.Button(go, "Replay", "Restart", 0, -250);
            wnd.Next = Ui.Button(go, "Next", "Next", 220, -250);
            // These are the Restart and Next buttons' own labels, taken from their "Label"
            // children.
            wnd.RestartLabel = LabelOf(wnd.Replay);
            wnd.NextLabel = LabelOf(wnd.Next);

            AudioSource source = go.AddComponent<AudioSource>();
            // The source stays silent when the screen appears. The two clips are only stored in
            // the window's fields.
            source.playOnAwake = false;
            wnd.clip1 = AudioClip.Create("WinJingle", 3f);
            wnd.clip2 = AudioClip.Create("LoseJingle", 3f);
            wnd.versionToolTip = versionToolTip;
            return wnd;
        }
    }
}
