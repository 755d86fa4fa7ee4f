using System.Collections.Generic;
using UnityEngine;
using melritec.unity.cosmo;
using melritec.unity.cosmo.chooseUnitsScene;

namespace Host
{
    // Scene "ChooseUnitsScene": the squad screen, in the version of ChooseUnitsManager (on the
    // root), ChooseUnitsModelsManager (node "Models", the 3D unit models) and UnitPlace (the
    // slots, made from the three slot prefabs under "Squad"). World units are screen pixels from
    // the centre, and the UI camera (MainCamera) is also the camera that the models manager ray
    // casts with, so a model's collider and a slot share one screen space:
    //   models (collider 160 x 160 around each): Airplane (230, 554), MeleeTank (406, 550),
    //   RangeTank (590, 550), Fighter (250, 366), Arta (430, 378), Support (610, 378);
    //   slots (170 x 150): (290 + 175 i, 145) for i = 0..4, slot 0 the captain's.
    public static class ChooseUnitsSceneBuilder
    {
        // ChooseUnitsModelsManager's model positions (unitVehiclesPos, local to "Models"),
        // indexed by UnitClassType.
        static readonly Vector3[] ModelPos =
        {
            new Vector3(-40, 16, -60), new Vector3(4, 15, -60), new Vector3(50, 15, -60),
            new Vector3(-35, -31, -60), new Vector3(10, -28, -60), new Vector3(55, -28, -60),
        };
        // "Models" sits behind the UI and scales the models' table up: local 1 = 4 pixels.
        static readonly Vector3 ModelsPos = new Vector3(-250, 130, 300);
        const float ModelsScale = 4f;
        // A model's collider, local to "Models": a bit in front of the model, 160 x 160 pixels.
        const float ColliderZ = -70f;
        const float ColliderSize = 40f;

        const int SlotWidth = 170;
        const int SlotHeight = 150;
        const int ParamBoxes = 8;

        static UnitPlace s_EmptyCell;
        static UnitPlace s_CaptainCell;
        static UnitPlace s_ClosedCell;
        static GameObject s_InfoLine;

        public static void Build()
        {
            GameObject root = Ui.Root("ChooseUnitsScene", true);

            ChooseUnitsManager cu = root.AddComponent<ChooseUnitsManager>();
            cu.settingsPrefab = Assets.GameSettings;
            cu.prefabsLibraryPrefab = Assets.PrefabsLibrary;
            cu.AchivePrefab = Assets.AchivePrefab;
            cu.WindowsManagerPrefab = Assets.WindowsManager;
            cu.EmptyCellPrefab = EmptyCell();
            cu.CaptainCellPrefab = CaptainCell();
            cu.ClosedCellPrefab = ClosedCell();

            // The achievement pop-up's camera: windows come down from above it.
            cu.AchivementCamera = Ui.Camera(root, "AchivementCamera", 2, 2000f);

            AudioSource sound = Ui.Node(root, "AddRemoveUnitSound", 0, 0).AddComponent<AudioSource>();
            sound.playOnAwake = false;
            cu.AddRemoveUnitSound = sound;

            // Top: Back, title, money.
            cu.ButtonBack = Ui.Button(root, "Back", "Back", -540, 320);
            cu.TitleLabel = Ui.Label(root, "Title", "", 0, 320);
            cu.TotalMoneyLabel = Ui.Label(root, "Money", "", 540, 320);

            // The squad: slots come from the prefabs; the frame marks the selected slot.
            GameObject squad = Ui.Node(root, "Squad", 0, 0);
            cu.MainParentObj = squad;
            GameObject frame = Ui.Sprite(squad, "SlotSelection", 0, -215, SlotWidth + 10, SlotHeight + 10).gameObject;
            frame.transform.localPosition = new Vector3(0, -215, -5);
            frame.SetActive(false);
            cu.UnitCellSelectionObj = frame;

            // The models, their colliders (PositionInArray = index in display order, as
            // UnitObjList) and the stock label under each.
            GameObject models = Ui.Node(root, "Models", 0, 0);
            models.transform.localPosition = ModelsPos;
            models.transform.localScale = Vector3.one * ModelsScale;
            ChooseUnitsModelsManager mm = models.AddComponent<ChooseUnitsModelsManager>();
            GameObject ring = Ui.Sprite(models, "UnitSelection", 0, 0, 40, 40).gameObject;
            mm.UnitSelectionObj = ring;
            mm.UnitObjCollidersList = new List<BoxCollider>();
            GameObject counts = Ui.Node(root, "Stock", 0, 0);
            cu.UnitsCountLabels = new UILabel[(int)ChooseUnitsModelsManager.ShowUnitsOrder.Max];
            for (int i = 0; i < (int)ChooseUnitsModelsManager.ShowUnitsOrder.Max; i++)
            {
                string name = ((ChooseUnitsModelsManager.ShowUnitsOrder)i).ToString();
                Vector3 p = ModelPos[(int)mm.ConvertUnitType(i)];
                GameObject colliderObj = Ui.Node(models, name, p.x, p.y);
                colliderObj.transform.localPosition = new Vector3(p.x, p.y, ColliderZ);
                BoxCollider box = colliderObj.AddComponent<BoxCollider>();
                box.size = new Vector3(ColliderSize, ColliderSize, 10);
                colliderObj.AddComponent<PositionInArray>().arrayPosition = i;
                mm.UnitObjCollidersList.Add(box);
                cu.UnitsCountLabels[i] = Ui.Label(counts, name, "", ModelsPos.x + p.x * ModelsScale, ModelsPos.y + p.y * ModelsScale - 70);
            }

            // The selected class: name, description, stat lines, upgrade.
            cu.UnitNameLabel = Ui.Label(root, "UnitName", "", 350, 260);
            mm.InfoLineParentObj = Ui.Node(root, "Stats", 250, 200);
            mm.UnitInfoLinePrefab = InfoLine();
            cu.CapStarObj = Ui.Label(root, "CaptainBonus", "Captain", 250, 230).gameObject;
            cu.UnitDescriptionLabel = Ui.Label(root, "Description", "", 350, -20);
            cu.ButtonUpgrade = Ui.Button(root, "Upgrade", "", 300, -80);
            cu.ButtonUpgradeLabel = Label(cu.ButtonUpgrade.gameObject);
            cu.ButtonUpgradeNotActive = Ui.Sprite(root, "UpgradeOff", 300, -80, 160, 50).gameObject;
            cu.ButtonUpgradeLabelNotActive = Ui.Label(cu.ButtonUpgradeNotActive, "Label", "", 0, 0);
            cu.UpgradeCostLabel = Ui.Label(root, "UpgradeCost", "", 440, -80);

            // Play, on only with every open slot filled.
            cu.ButtonPlay = Ui.Button(root, "Play", "", 540, -320);
            cu.ButtonPlayLabel = Label(cu.ButtonPlay.gameObject);
            cu.ButtonPlayNotActive = Ui.Sprite(root, "PlayOff", 540, -320, 160, 50).gameObject;
            cu.ButtonPlayLabelNotActive = Ui.Label(cu.ButtonPlayNotActive, "Label", "", 0, 0);

            // The icon that follows a drag, in front of everything.
            UITexture drag = Ui.Texture(root, "DragIcon", 0, 0, 120, 120);
            drag.transform.localPosition = new Vector3(0, 0, -50);
            drag.material = new Material(Shader.Find("Unlit/Transparent Colored"));
            drag.enabled = false;
            mm.DragUnitObj = drag;

            root.SetActive(true);
        }

        static UILabel Label(GameObject button)
        {
            return button.transform.Find("Label").GetComponent<UILabel>();
        }

        // Slot prefabs: a tappable frame (UIButtonClick, collider) with the unit's icon, its level
        // and the "opens at mission" text; the captain's slot has a star.
        static UnitPlace EmptyCell()
        {
            if (s_EmptyCell == null)
                s_EmptyCell = Cell("EmptyCell", false);
            return s_EmptyCell;
        }

        static UnitPlace CaptainCell()
        {
            if (s_CaptainCell == null)
                s_CaptainCell = Cell("CaptainCell", true);
            return s_CaptainCell;
        }

        static UnitPlace ClosedCell()
        {
            if (s_ClosedCell == null)
                s_ClosedCell = Cell("ClosedCell", false);
            return s_ClosedCell;
        }

        static UnitPlace Cell(string name, bool captain)
        {
            GameObject go = Engine.CreateAsset(name);
            UnitPlace place = go.AddComponent<UnitPlace>();
            place.Icon = go.AddComponent<UISprite>();
            place.Icon.SetDimensions(SlotWidth, SlotHeight);
            go.AddComponent<BoxCollider>().size = new Vector3(SlotWidth, SlotHeight, 1);
            go.AddComponent<UIButtonClick>();
            place.PlusIcon = AssetNode(go, "Plus", 0, 0).AddComponent<UISprite>();
            place.UnitIcon = AssetNode(go, "UnitIcon", 0, 0).AddComponent<UITexture>();
            place.UnitIcon.SetDimensions(120, 120);
            place.UnitIcon.enabled = false;
            place.LevelLabel = AssetNode(go, "Level", 60, -55).AddComponent<UILabel>();
            place.OpenMission = AssetNode(go, "OpenMission", 0, 0).AddComponent<UILabel>();
            if (captain)
                place.CaptainStar = AssetNode(go, "CaptainStar", -60, 55).AddComponent<UISprite>();
            return place;
        }

        // A stat line: name, bar of boxes, value and the captain's bonus.
        static GameObject InfoLine()
        {
            if (s_InfoLine != null)
                return s_InfoLine;
            GameObject go = Engine.CreateAsset("UnitInfoLine");
            UnitInfoLine line = go.AddComponent<UnitInfoLine>();
            line.paramName = AssetNode(go, "Name", -30, 0).AddComponent<UILabel>();
            line.Background = AssetNode(go, "Background", 60, 0).AddComponent<UISprite>();
            line.BackgroundBorder = AssetNode(go, "BackgroundBorder", 60, 0).AddComponent<UISprite>();
            line.InfoParam = AssetNode(go, "Value", 150, 0).AddComponent<UILabel>();
            line.InfoBonus = AssetNode(go, "Bonus", 200, 0).AddComponent<UILabel>();
            line.paramBox = new UISprite[ParamBoxes];
            for (int i = 0; i < ParamBoxes; i++)
                line.paramBox[i] = AssetNode(go, "Box" + i, 0, 0).AddComponent<UISprite>();
            s_InfoLine = go;
            return go;
        }

        static GameObject AssetNode(GameObject parent, string name, float x, float y)
        {
            GameObject go = Engine.CreateAsset(name, parent);
            go.transform.localPosition = new Vector3(x, y, 0);
            return go;
        }
    }
}
