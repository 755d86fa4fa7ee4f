/*
 * Persistent singleton that serves unit prefabs, unit background textures, font replacements and
 * per-stat tables. Awake publishes the instance, applies font replacements for the current
 * language, then groups the per-class arrays into jagged tables. The first index of each table is
 * the cast UnitClassType and the second is the level. Awake also stamps each prefab's Unit.level
 * with its array index. Every getter indexes by casting an enum to int, so enum order must match
 * the row order built in Awake and the column order of the stat arrays.
 */
using UnityEngine;
using melritec.unity.cosmo;
using melritec.unity;
using System;

public class PrefabsLibrary : MonoBehaviour
{
    public static PrefabsLibrary Instance;

    public GameObject TutorialManager;
    public GameObject endTurnPrefab;
    public GameObject healthBarPrefab;
    public GameObject HitAnimationPrefab;
    public GameObject fxDestination;
    public GameObject fxEnemyDestination;
    public GameObject AchivePrefab;
    public GameObject Versions;
    public GameObject FireEffect;
    public UIFont[] Fonts;
    public UIFont[] BaseFonts;
    public UIFont Chine;
    public UIFont Korean;

    public GameObject[] artileryPrefabs;
    public GameObject[] heavyPrefabs;
    public GameObject[] rangePrefabs;
    public GameObject[] scoutPrefabs;
    public GameObject[] shturmPrefabs;
    public GameObject[] supportPrefabs;

    public GameObject[] artileryEnemyPrefabs;
    public GameObject[] heavyEnemyPrefabs;
    public GameObject[] rangeEnemyPrefabs;
    public GameObject[] scoutEnemyPrefabs;
    public GameObject[] shturmEnemyPrefabs;
    public GameObject[] supportEnemyPrefabs;
    public GameObject[] laserTuretEnemyPrefabs;
    public GameObject[] gunTuretEnemyPrefabs;
    public GameObject[] transportEnemyPrefabs;

    public Texture[] artileryBG;
    public Texture[] heavyBG;
    public Texture[] rangeBG;
    public Texture[] scoutBG;
    public Texture[] shturmBG;
    public Texture[] supportBG;

    public MaterialManager materialManager;

    GameObject[][] unitLibraryPrefabs;
    GameObject[][] unitEnemyLibraryPrefabs;
    Texture[][] unitsBG;

    /// <summary>
    /// Upper bound per stat, indexed by UnitInfoParams in the same order as unitInfoParamNames;
    /// SetMaxParamValue can overwrite entries at runtime.
    /// </summary>
    private int[] maxParamsValues = new int[] { 150, 80, 8, 8, 8, 100 };

    private String[] unitInfoParamNames = { "health", "damage", "range", "move", "ammo", "restore" };
    /// <summary>
    /// Fraction of each base stat granted as a bonus; GetCapitanAndBaseBonuses truncates the
    /// product, so health 95 * 0.1 = 9.5 becomes 9.
    /// </summary>
    private float[] baseBonusPercent = new float[] { 0.1f, 0.05f, 0f, 0f, 0.5f, 0f };
    /// <summary>
    /// Flat bonuses, one row per UnitClassType and one column per stat in the maxParamsValues
    /// order.
    /// </summary>
    private int[][] captanBonus = new int[][] {
        new int[] { 5,  0,  1,  0,  0,  0 },
        new int[] { 10, 0,  0,  0,  0,  0 },
        new int[] { 10, 0,  0,  0,  0,  0 },
        new int[] { 0,  5,  0,  1,  0,  0 },
        new int[] { 0,  0,  1,  0,  1,  0 },
        new int[] { 0,  0,  0,  1,  0,  0 }
    };

    /// <summary>
    /// Stat modifiers per MissionDifficulty row; only the damage column is non-zero, at -30%, 0%
    /// and +30%.
    /// </summary>
    private float[][] difficultyAIPercentBonus = new float[][] {
        new float[] { 0f, -0.3f,    0f, 0f, 0f, 0f },
        new float[] { 0f, 0f,       0f, 0f, 0f, 0f },
        new float[] { 0f, 0.3f,     0f, 0f, 0f, 0f }
    };

    void Awake()
    {
        Instance = this;
        DontDestroyOnLoad(this);

        AtlasReplace();
        // This row order is what (int)UnitClassType indexes in GetUnitPrefab and GetUnitBG.
        unitLibraryPrefabs = new GameObject[][]{ scoutPrefabs, heavyPrefabs, rangePrefabs, shturmPrefabs,
            artileryPrefabs, supportPrefabs};
        // The enemy table has three more rows than the player table, at indices 6 to 8, for laser
        // turrets, gun turrets and transports.
        unitEnemyLibraryPrefabs = new GameObject[][] {
            scoutEnemyPrefabs, heavyEnemyPrefabs, rangeEnemyPrefabs, shturmEnemyPrefabs, artileryEnemyPrefabs, supportEnemyPrefabs, laserTuretEnemyPrefabs, gunTuretEnemyPrefabs,
            transportEnemyPrefabs };
        unitsBG = new Texture[][] { scoutBG, heavyBG, rangeBG, shturmBG, artileryBG, supportBG };

        // Only the first six enemy rows get levels stamped. The inner bound is the player row's
        // length, so each of those enemy rows needs at least as many prefabs as its player row.
        for (int i = 0; i < unitLibraryPrefabs.Length; i++)
        {
            for (int j = 0; j < unitLibraryPrefabs[i].Length; j++)
            {
                // Writes to the prefab asset itself, so instances later created from it start with
                // level equal to the prefab's position in its array.
                unitLibraryPrefabs[i][j].GetComponent<Unit>().level = j;
                unitEnemyLibraryPrefabs[i][j].GetComponent<Unit>().level = j;
            }
        }

    }

    public void AtlasReplace()
    {
        // Language 3 selects the Chine font and 7 the Korean one. Any other value restores each
        // font's counterpart from BaseFonts, which must be at least as long as Fonts.
        if (LocalizationManager.CurrentLanguage == 3)
        {
            for(int i=0;i<Fonts.Length;i++)
            {
                Fonts[i].replacement = Chine;
            }
        }
        else if(LocalizationManager.CurrentLanguage == 7)
        {
            for (int i = 0; i < Fonts.Length; i++)
            {
                Fonts[i].replacement = Korean;
            }
        }
        else
        {
            for (int i = 0; i < Fonts.Length; i++)
            {
                Fonts[i].replacement = BaseFonts[i];
            }
        }

    }

    public GameObject GetUnitPrefab(UnitClassType pType)
    {
        // Always reads the player table, at the level GameSettings currently holds for that class.
        return this.unitLibraryPrefabs[(int)pType][GameSettings.Instance.GetUnitLevel(pType)];
    }

    public GameObject GetUnitPrefab(UnitClassType pType, int level, Faction fact = Faction.Player)
    {
        // Only Faction.AI reads the enemy table, which also holds the turret and transport rows;
        // every other faction reads the player table.
        if (fact == Faction.AI)
        {
            return this.unitEnemyLibraryPrefabs[(int)pType][level];
        }
        else
        {
            return this.unitLibraryPrefabs[(int)pType][level];
        }

    }

    public Texture GetUnitBG(UnitClassType pType)
    {
        return this.unitsBG[(int)pType][GameSettings.Instance.GetUnitLevel(pType)];
    }

    public Texture GetUnitBG(UnitClassType pType,int level)
    {
        return this.unitsBG[(int)pType][level];
    }

    public int GetMaxParamValue(UnitInfoParams param)
    {
        return maxParamsValues[(int)param];
    }

    /// <summary>
    /// Takes a raw index rather than a UnitInfoParams value.
    /// </summary>
    public void SetMaxParamValue(int index, int param)
    {
        maxParamsValues[index] = param;
    }

    public string GetLocalizationParamName(UnitInfoParams param)
    {
        return LocalizationManager.GetText(unitInfoParamNames[(int)param]);
    }

    public string GetParamName(UnitInfoParams param)
    {
        return unitInfoParamNames[(int)param];
    }

    /// <summary>
    /// Returns per-stat bonuses, not final stats: each entry is the truncated base percentage plus
    /// the class's flat bonus. With health 120, ammo 5 and a class row of { 10, 0, 0, 0, 0, 0 },
    /// health gives 12 + 10 = 22 and ammo gives (int)2.5 = 2.
    /// </summary>
    public int[] GetCapitanAndBaseBonuses(Unit unit)
    {
        // Only Support units have a restore stat, read from their HealUnit component; every other
        // class uses 0.
        int restore = unit.unitType == UnitClassType.Support ? unit.GetComponent<HealUnit>().addHP : 0;
        int[] result = new int[] { unit.health, unit.damage, unit.shootRadius, unit.moveRadius, unit.ammo, restore };
        // Reads through the static Instance rather than this, so the table comes from whichever
        // library is registered.
        int[] captanBonus = PrefabsLibrary.Instance.GetCaptanBonuses(unit.unitType);

        for (int i = 0; i < baseBonusPercent.Length; i++)
        {
            result[i] = (int)(result[i] * baseBonusPercent[i]) + captanBonus[i];
        }

        return result;
    }

    public int[] GetCaptanBonuses(UnitClassType pType)
    {
        return this.captanBonus[(int)pType];
    }

    public float[] GetDifficultyAIPercentBonus(MissionDifficulty pDiffType)
    {
        return difficultyAIPercentBonus[(int)pDiffType];
    }
}
