/*
 * Lays out and colors one row of a unit's stat display: a name label, a value label, a bonus
 * label, a background and a bar of small sprites. Awake attaches the row to the manager's shared
 * parent and records where the bar starts. Init then moves the row down by its index and colors
 * the boxes: blue for the current value, then green or grey for the part an upgrade adds. Enable
 * shows or hides the row.
 */
using UnityEngine;

namespace melritec.unity.cosmo.chooseUnitsScene
{
    public class UnitInfoLine : MonoBehaviour
    {
        public UILabel paramName;
        public UISprite Background;
        public UISprite BackgroundBorder;
        public UILabel InfoParam;
        public UILabel InfoBonus;
        public UISprite[] paramBox;

        /// <summary>
        /// Vertical gap between rows, set in Awake; row n sits n times this below row zero.
        /// </summary>
        float deltaLine;
        int maxBoxCount;
        Vector3 initTextPos;
        Vector3 initBoxPos;

        void Awake()
        {
            transform.parent = ChooseUnitsModelsManager.Instance.InfoLineParentObj.transform;
            transform.localScale = Vector3.one;
            transform.localPosition = Vector3.zero;
            deltaLine = 42;
            // The bar's capacity is the number of assigned sprites, so Init clamps both values to
            // it.
            maxBoxCount = paramBox.Length;
            for (int i = 0; i < maxBoxCount; i++)
            {
                paramBox[i].transform.localPosition = Vector3.zero;
                paramBox[i].SetDimensions(15, 18);
            }
            initBoxPos = paramBox[0].transform.localPosition;
            initTextPos = initBoxPos;
            initTextPos.x = -30;
        }
        public void Init(int line, string name, float fValue, float fUpValue, int upgradeCost, float paramValue)
        {
            float deltaLineWeapon = 0;
            int value = Mathf.RoundToInt(fValue);
            // A small positive value such as 0.3 rounds to 0 but still shows one box.
            if (value == 0 && fValue > 0)
                value = 1;

            if (line > 0)
                deltaLineWeapon = 0.8f;

            int upValue = Mathf.RoundToInt(fUpValue);
            if (value > maxBoxCount)
                value = maxBoxCount;
            if (upValue > maxBoxCount)
            {
                Log.error("UnitInfoLine.Init wrong upValue {0} fUpValue={1}", upValue, fUpValue);
                upValue = maxBoxCount;
            }

            Vector3 v3 = initTextPos;
            v3.y -= line * deltaLine;
            paramName.transform.localPosition = v3;
            paramName.text = name;
            InfoParam.transform.localPosition = new Vector3(InfoParam.transform.localPosition.x, v3.y, InfoParam.transform.localPosition.z);
            InfoBonus.transform.localPosition = new Vector3(InfoBonus.transform.localPosition.x, v3.y, InfoBonus.transform.localPosition.z);

            v3 = initBoxPos;
            v3.y -= line * deltaLine + deltaLineWeapon;
            for (int i = 0; i < maxBoxCount; i++)
            {
                // Boxes are placed left to right every 15 units, matching the 15-wide size set in
                // Awake.
                v3.x = initBoxPos.x + i * 15;
                paramBox[i].transform.localPosition = v3;
            }

            Background.transform.localPosition = new Vector3(Background.transform.localPosition.x, v3.y, Background.transform.localPosition.z);
            BackgroundBorder.transform.localPosition = new Vector3(BackgroundBorder.transform.localPosition.x, v3.y, BackgroundBorder.transform.localPosition.z);

            for (int i = 0; i < value; i++)
                paramBox[i].spriteName = "PowerBar - Blue";

            InfoParam.text = paramValue.ToString();

            // An upgrade value of zero means no upgrade part; setting it to value makes the final
            // loop clear only the boxes past the current value.
            if (upValue == 0)
                upValue = value;
            else
            {
                for (int i = value; i < upValue; i++)
                {
                    // Upgrade boxes are grey when the player's money is below the upgrade cost,
                    // otherwise green.
                    if (GameSettings.Instance.Money < upgradeCost)
                        paramBox[i].spriteName = "PowerBar - Grey";
                    else
                        paramBox[i].spriteName = "PowerBar - Green";
                }
                // When rounding hides a real gain, such as 2.6 to 3.4 where both give 3, the last
                // filled box is recolored to mark the upgrade.
                if (fUpValue > fValue && value == upValue)
                {
                    if (GameSettings.Instance.Money < upgradeCost)
                        paramBox[upValue - 1].spriteName = "PowerBar - Grey";
                    else
                        paramBox[upValue - 1].spriteName = "PowerBar - Green";
                }
            }
            // Clearing the rest of the bar stops sprite names left by an earlier Init call from
            // showing.
            for (int i = upValue; i < maxBoxCount; i++)
                paramBox[i].spriteName = "";
        }

        public void Enable(bool state)
        {
            gameObject.SetActive(state);
        }
    }
}
