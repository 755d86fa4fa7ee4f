/*
 * Builds the achievements screen in code and reports each row's state as text. Build fills an
 * AchivementWindow's fields directly and creates Count rows by cloning a single template block
 * made by BlockPrefab. It activates the root last, once every field and row is in place. Append
 * later reads the window's Instance and the rows that Build added, in index order.
 */
using System.Text;
using UnityEngine;
using melritec.unity.cosmo.achivements;

namespace Host
{
    // Scene "Achivements": the achievements screen. AchivementWindow fills one AchiveBlock for
    // each of Achivement's 20 achievements (AchivementsList[i] goes with allAchivements[i]), made
    // from a block prefab under the list parent; Back returns to StartScene.
    public static class AchivementsBuilder
    {
        /// <summary>
        /// The rows are indexed 0 to Count-1, and their order in AchivementsList equals their
        /// index.
        /// </summary>
        public const int Count = 20;
        /// <summary>
        /// One value sets the window's progress texture width, each block's BarSize and the
        /// foreground sprite width, so all three agree.
        /// </summary>
        const float BarSize = 300f;

        public static void Build()
        {
            GameObject root = Ui.Root("Achivements", true);
            AchivementWindow window = root.AddComponent<AchivementWindow>();
            // The UIRoot is read from the same object that the window was added to.
            window.root = root.GetComponent<UIRoot>();
            // The Achivement singleton with its 20 achievements, made by the window's Awake.
            PrefabsLibrary library = Assets.PrefabsLibrary != null ? Assets.PrefabsLibrary.GetComponent<PrefabsLibrary>() : null;
            // If either the library asset or its component is missing, AchivePrefab stays null.
            window.AchivePrefab = library != null ? library.AchivePrefab : null;
            window.title = Ui.Sprite(root, "TitleBar", 0, 320, 600, 60);
            window.title.spriteName = "Achivement Title";
            window.TitleLabel = Ui.Label(root, "Title", "", 0, 320);
            window.TotalUnlockedLabel = Ui.Label(root, "TotalUnlocked", "", -300, -320);
            window.TotalBonusLabel = Ui.Label(root, "TotalBonus", "", 100, -320);
            window.Back = Ui.Button(root, "Back", "Back", -540, -320);
            window.ProgressBarTexture = new Texture2D((int)BarSize, 16);
            window.BodyReachTexture = new Texture2D(128, 128);
            // Shader.Find returns null for a shader not included in the build, so either shader
            // field can end up null.
            window.grayScaleShader = Shader.Find("Unlit/Transparent Colored Grayscale");
            window.ColShader = Shader.Find("Unlit/Transparent Colored");

            window.parent = Ui.Node(root, "List", 0, 260);
            // The template is built once, and each row below is an Instantiate copy of it.
            GameObject blockPrefab = BlockPrefab();
            for (int i = 0; i < Count; i++)
            {
                GameObject block = Object.Instantiate(blockPrefab) as GameObject;
                // The "00" format pads the number, so i = 0 gives "Block01" and i = 19 gives
                // "Block20".
                block.name = "Block" + (i + 1).ToString("00");
                block.transform.parent = window.parent.transform;
                // Rows step 110 units down from the list parent, so row 19 sits at local y -2090.
                block.transform.localPosition = new Vector3(0, -i * 110, 0);
                // The scale is set after reparenting so that every row keeps a scale of one under
                // the list.
                block.transform.localScale = Vector3.one;
                AchiveBlock ab = block.GetComponent<AchiveBlock>();
                // The index links the row to the achievement at the same position.
                ab.index = i;
                window.AchivementsList.Add(ab);
            }
            root.SetActive(true);
        }

        // One row: icon, open mark, title plate, name, description, reward and a progress bar
        // whose light moves along BarSize; active and inactive borders.
        static GameObject BlockPrefab()
        {
            GameObject block = Engine.CreateAsset("AchiveBlock");
            AchiveBlock ab = block.AddComponent<AchiveBlock>();
            ab.BarSize = BarSize;
            ab.Title = Part<UISprite>(block, "TitlePlate", -100, 30);
            ab.Title.spriteName = "Achivement Title";
            ab.AchivementIcon = Part<UITexture>(block, "Icon", -420, 0);
            ab.AchivementIcon.material = new Material(Shader.Find("Unlit/Transparent Colored"));
            ab.AchivementOpenIcon = Part<UISprite>(block, "OpenIcon", -380, -30);
            ab.AchivementOpenIcon.spriteName = "Achivement Open";
            ab.AchivementName = Part<UILabel>(block, "Name", -100, 30);
            ab.AchivementDescription = Part<UILabel>(block, "Description", -100, 0);
            ab.RewardTitle = Part<UILabel>(block, "RewardTitle", 300, 20);
            ab.RewardDescription = Part<UILabel>(block, "Reward", 300, -10);
            ab.ProgressBarFG = Part<UISprite>(block, "ProgressBarFG", -250, -35);
            ab.ProgressBarFG.SetDimensions((int)BarSize, 16);
            ab.ProgressBarFG.spriteName = "Progress Bar FG";
            ab.ProgressBarLight = Part<UISprite>(block, "ProgressBarLight", 0, -35);
            ab.ProgressBarLight.spriteName = "Progress Bar Light";
            ab.BorderActive = Engine.CreateAsset("BorderActive", block);
            ab.BorderNotActive = Engine.CreateAsset("BorderNotActive", block);
            // At first only the active border is visible.
            ab.BorderNotActive.SetActive(false);
            return block;
        }

        /// <summary>
        /// Creates a named child of the block, places it in the block's local space, then adds and
        /// returns a component of type T.
        /// </summary>
        static T Part<T>(GameObject block, string name, float x, float y) where T : Component
        {
            GameObject go = Engine.CreateAsset(name, block);
            go.transform.localPosition = new Vector3(x, y, 0);
            return go.AddComponent<T>();
        }

        // What a player sees of each row besides its labels: how far its bar is filled and whether
        // it carries the open mark.
        public static void Append(StringBuilder sb)
        {
            AchivementWindow window = AchivementWindow.Instance;
            // Nothing is written when there is no window or it is not active in the hierarchy.
            if (window == null || !window.gameObject.activeInHierarchy)
                return;
            foreach (AchiveBlock block in window.AchivementsList)
            {
                if (block == null || !block.gameObject.activeInHierarchy)
                    continue;
                // fillAmount runs from 0 to 1, so 0.456 rounds to 46%. A row counts as unlocked
                // when its open icon is itself active.
                sb.Append("achievement ").Append(block.AchivementName.text)
                  .Append(": progress ").Append(Mathf.RoundToInt(block.ProgressBarFG.fillAmount * 100)).Append('%')
                  .Append(block.AchivementOpenIcon.gameObject.activeSelf ? ", unlocked" : ", locked").Append('\n');
            }
        }
    }
}
