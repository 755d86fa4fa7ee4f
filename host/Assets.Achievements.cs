/*
 * Builds the achievement pop-up window and the prefab that holds every achievement, both from the
 * AchievementSpecs table. Each row becomes a child AchivementType whose name, goal, bonus, Google
 * Play ID and icon all come from that row. A zero counter is added beside each one. The holder
 * keeps a reference to the window, so the window is built first. The two sub-lists taken at the
 * end pick entries by position, so the order of the table matters.
 */
using System.Collections.Generic;
using UnityEngine;
using melritec.unity.cosmo.achivements;

namespace Host
{
    // "AchivePrefab": the Achivement singleton with its 20 achievements (children, one
    // AchivementType each, in the order that Achivement's setters index), and the pop-up window
    // it shows.
    public static partial class Assets
    {
        class AchievementSpec
        {
            public string Name;     // localisation key; "<Name>D" is its description
            public int Reach;       // the count to reach
            public float Bonus;     // percent added to the money won; the 20 add up to 25
            public AchievementSpec(string name, int reach, float bonus) { Name = name; Reach = reach; Bonus = bonus; }
        }

        /// <summary>
        /// The row order is also the order of allAchivements and currentAchiveValue, and the
        /// sub-lists at the end depend on it. Moving a row changes which achievement those
        /// positions refer to.
        /// </summary>
        static readonly AchievementSpec[] AchievementSpecs = {
            new AchievementSpec("KillUnits1", 10, 1),           // 0  killedUnits
            new AchievementSpec("KillUnits2", 50, 1),           // 1  killedUnits
            new AchievementSpec("KillUnits3", 100, 2),          // 2  killedUnits
            new AchievementSpec("KillWithFighter", 10, 1),      // 3  killedUnitsFighter
            new AchievementSpec("KillWithBackShoot", 5, 1),     // 4  killedUnitsBackShoot
            new AchievementSpec("KillWithArt", 10, 1),          // 5  killedUnitsArt
            new AchievementSpec("KillWithCaptain", 10, 1),      // 6  killedUnitsCaptain
            new AchievementSpec("FirstUpgrade", 1, 1),          // 7  firstUpgradeUnit
            new AchievementSpec("UpgradeAllUnits", 12, 2),      // 8  allUpgradeUnit: 6 classes x 2 upgrades
            new AchievementSpec("CompleteMissions", 13, 2),     // 9  completeMissions
            new AchievementSpec("CompleteWithoutLoss", 5, 2),   // 10 completeMissionsWithoutLost
            new AchievementSpec("CollectBonuses", 10, 1),       // 11 collectBonus
            new AchievementSpec("BuyBonuses", 5, 1),            // 12 buyPower
            new AchievementSpec("Teleportation", 5, 1),         // 13 teleport
            new AchievementSpec("Bomb", 5, 1),                  // 14 bomb
            new AchievementSpec("Hostage", 3, 1),               // 15 hostageMake
            new AchievementSpec("Caravan", 3, 1),               // 16 caravan
            new AchievementSpec("EarnMoney", 5000, 2),          // 17 earnMoney (money from kills)
            new AchievementSpec("DestroyBuildings", 5, 1),      // 18 building
            new AchievementSpec("SaveUnits", 10, 1),            // 19 save
        };

        static void BuildAchievements()
        {
            AchiveWindow = Engine.CreateAsset("AchiveWindow");
            // The manager's fields are filled from the labels and the texture made below. Each Ui
            // call returns the widget it creates under AchiveWindow.
            AchivementManager manager = AchiveWindow.AddComponent<AchivementManager>();
            Ui.Sprite(AchiveWindow, "BG", 0, 0, 500, 160);
            manager.icon = Ui.Texture(AchiveWindow, "Icon", -180, 0, 100, 100);
            manager.icon.material = Mat("AchiveIcon");
            manager.name_ = Ui.Label(AchiveWindow, "Name", "Achievement", 40, 40);
            manager.achivementValue = Ui.Label(AchiveWindow, "Description", "", 40, 0);
            manager.RewardTitle = Ui.Label(AchiveWindow, "RewardTitle", "", 40, -35);
            manager.Reach = Ui.Label(AchiveWindow, "Reach", "", 120, -35);
            manager.ColShader = Shader.Find("Unlit/Transparent Colored");
            // Clips registers the clip under its own name, so anim["AchiveAnimation"] finds it on
            // the next line.
            Animation anim = Clips(AchiveWindow, "AchiveAnimation", 0.5f);
            anim.clip = anim["AchiveAnimation"].clip;
            // With playAutomatically off, the pop-up does not animate when it is created.
            anim.playAutomatically = false;

            AchivePrefab = Engine.CreateAsset("AchivePrefab");
            Achivement achivement = AchivePrefab.AddComponent<Achivement>();
            achivement.achiveWindow = AchiveWindow;
            achivement.allAchivements = new List<AchivementType>();
            achivement.currentAchiveValue = new List<int>();
            foreach (AchievementSpec spec in AchievementSpecs)
            {
                // Each achievement is a child named after its key at the parent's origin, for
                // example "KillUnits1".
                AchivementType a = Child(AchivePrefab, spec.Name, 0, 0, 0).AddComponent<AchivementType>();
                a.achivementName = spec.Name;
                a.reachValue = spec.Reach;
                a.achiveValue = spec.Bonus;
                // For example, the first row gives "achievement_KillUnits1".
                a.googlePlayID = "achievement_" + spec.Name;
                a.texture = Tex(spec.Name + "Icon");
                achivement.allAchivements.Add(a);
                // This list runs in parallel with allAchivements: index i here is the counter of
                // allAchivements[i], starting at 0.
                achivement.currentAchiveValue.Add(0);
            }
            // GetRange(0, 3) returns a new list holding the same components as rows 0 to 2
            // (KillUnits1 to KillUnits3). These are the three rows counted on killedUnits.
            achivement.killedUnitAchivement = achivement.allAchivements.GetRange(0, 3);
            // Index 8 is the "UpgradeAllUnits" row.
            achivement.allUnitsUpgrade = new List<AchivementType> { achivement.allAchivements[8] };
        }
    }
}
