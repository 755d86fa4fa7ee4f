using System;
using Host;
using UnityEngine;
using melritec.unity;
using melritec.unity.cosmo;
using melritec.unity.cosmo.achivements;
using Xunit;

namespace Cosmo.Tests
{
    // Achievements (their pop-up and the achievements screen), the windows that Escape closes,
    // the battle's debug panel and the fonts picked by language.
    public class WindowsAndAchievementsTests
    {
        [Fact]
        public void TheTenthKillShowsItsPopUpWhichHoldsTheInputAndTheAchievementsScreenShowsItUnlocked()
        {
            // A player with nine kills; the enemy scout, hit before, falls to one shot.
            Session s = Game.WeakEnemyScout("killedUnits", 9);
            s.Execute("cell 2 4");
            s.Run(2f);
            s.Execute("cell 2 3");
            s.Run(2f);

            AchivementType hunter = Achivement.Instance.allAchivements[0];
            Assert.Contains("GUI/Camera/AchiveWindow(Clone)/Name: " + LocalizationManager.GetText(hunter.achivementName), s.Execute("show"));
            Assert.False(InputManager.Instance.EnableMovingInput);
            Assert.Equal(hunter.achiveValue, PlayerPrefs.GetFloat("achivementBonus"));
            // Google Play is never connected: the unlock is not sent.
            Assert.Empty(SA_Singleton<GooglePlayManager>.instance.unlockedAchievements);
            s.Run(5f);
            Assert.DoesNotContain("AchiveWindow", s.Execute("show"));
            Assert.True(InputManager.Instance.EnableMovingInput);

            s.Execute("key Escape");
            s.Execute("click Exit");
            s.Execute("click Back");
            s.Execute("click Achievements");
            string shown = s.Execute("show");
            Assert.Contains("achievement " + LocalizationManager.GetText(hunter.achivementName) + ": progress 100%, unlocked", shown);
            Assert.Contains("Achivements/TotalBonus: Bonus [10d919]" + hunter.achiveValue + "% ", shown);
            s.Execute("key Escape");
            Assert.Equal("StartScene", Application.loadedLevelName);
            Assert.Empty(Engine.Exceptions);
        }

        // A player with four back-shot kills; the enemy scout, hit before, shoots the player's
        // scout and falls to its return fire.
        [Fact]
        public void AReturnShotThatDestroysTheAttackerCountsForTheBackShotAchievement()
        {
            Session s = Game.WeakEnemyScout("m_killedUnitsWithBackShoot", 4);
            Unit enemy = Game.Enemy("Scout1_AI");
            s.Execute("click EndTurn");
            for (int i = 0; i < 60 && Session.Find("AchiveWindow(Clone)") == null; i++)
                s.Run(0.5f);

            AchivementType backShot = Achivement.Instance.allAchivements[4];
            Assert.Contains("GUI/Camera/AchiveWindow(Clone)/Name: " + LocalizationManager.GetText(backShot.achivementName), s.Execute("show"));
            Assert.Equal(5, PlayerPrefs.GetInt("m_killedUnitsWithBackShoot"));
            Game.WaitForPlayer(s);
            Assert.True(enemy.IsDead);
            s.Execute("key Escape");
            s.Execute("click Exit");
            s.Execute("click Back");
            s.Execute("click Achievements");
            Assert.Contains("achievement " + LocalizationManager.GetText(backShot.achivementName) + ": progress 100%, unlocked", s.Execute("show"));
            Assert.Empty(Engine.Exceptions);
        }

        // A counter opens its achievement on the report that reaches the mark and never again;
        // achievements reached together show one after another.
        [Fact]
        public void AnAchievementOpensOnceAtItsMarkAddsItsBonusOnceAndQueuedOnesShowInTurn()
        {
            Session s = Game.Battle(0, UnitClassType.Airplane);
            AchivementType fighter = Achivement.Instance.allAchivements[3];
            for (int i = 1; i < fighter.reachValue; i++)
                Achivement.Instance.killedUnitsFighter = 1;
            s.Run(0.5f);
            Assert.Null(Session.Find("AchiveWindow(Clone)"));
            Assert.Equal(0f, PlayerPrefs.GetFloat("achivementBonus"));

            Achivement.Instance.killedUnitsFighter = 1;
            Achivement.Instance.killedUnitsFighter = 1;
            AchivementType art = Achivement.Instance.allAchivements[5];
            PlayerPrefs.SetInt("m_killedUnitsWithArt", art.reachValue - 1);
            Achivement.Instance.killedUnitsArt = 1;
            Assert.Equal(fighter.achiveValue + art.achiveValue, PlayerPrefs.GetFloat("achivementBonus"));

            s.Run(1f);
            Assert.Contains("AchiveWindow(Clone)/Name: " + LocalizationManager.GetText(fighter.achivementName), s.Execute("show"));
            s.Run(5f);
            Assert.Contains("AchiveWindow(Clone)/Name: " + LocalizationManager.GetText(art.achivementName), s.Execute("show"));
            s.Run(5f);
            Assert.Null(Session.Find("AchiveWindow(Clone)"));
            Assert.Empty(Achivement.Instance.achivStack);
            Assert.Equal(fighter.achiveValue + art.achiveValue, PlayerPrefs.GetFloat("achivementBonus"));

            // The money counter passes its mark while another pop-up is up, and opens only once.
            AchivementType bomb = Achivement.Instance.allAchivements[14];
            AchivementType money = Achivement.Instance.allAchivements[17];
            PlayerPrefs.SetInt("m_bomb", bomb.reachValue - 1);
            Achivement.Instance.bomb = 1;
            Achivement.Instance.earnMoney = money.reachValue;
            Achivement.Instance.earnMoney = 1;
            Assert.Equal(fighter.achiveValue + art.achiveValue + bomb.achiveValue + money.achiveValue, PlayerPrefs.GetFloat("achivementBonus"));
            Assert.Empty(Engine.Exceptions);
        }

        // The tenth kill wins mission 2, and the player leaves through the pause while its pop-up
        // is up.
        static Session LeaveTheWonBattleDuringItsPopUp()
        {
            Session s = Game.Start();
            Game.PassTutorials();
            PlayerPrefs.SetInt("killedUnits", 9);
            Game.Battle(s, 1, UnitClassType.Airplane);
            Game.Kill(Mission.Instance.missionObjectives[0].units[0]);
            s.Run(0.2f);
            Mission.Instance.CheckMissionStatus(null);
            s.Run(0.5f);
            Assert.NotNull(Session.Find("AchiveWindow(Clone)"));
            s.Execute("click Pause");
            s.Execute("click Exit");
            return s;
        }

        // The first upgrade's pop-up on the squad screen then closes with no result screen.
        [Fact]
        public void APopUpLeftWithTheWonBattleBringsNoResultScreenToTheSquadScreen()
        {
            Session s = LeaveTheWonBattleDuringItsPopUp();
            s.Execute("click Mission1");
            s.Execute("click Next");
            s.Execute("click Upgrade");
            s.Run(1f);
            Assert.Contains("AchiveWindow(Clone)/Name: " + LocalizationManager.GetText("FirstUpgrade"), s.Execute("show"));
            s.Run(7f);
            string shown = s.Execute("show");
            Assert.Equal("ChooseUnitsScene", Application.loadedLevelName);
            Assert.DoesNotContain("AchiveWindow", shown);
            Assert.DoesNotContain("ResultScreen", shown);
            Assert.Empty(Engine.Exceptions);
        }

        // The next won mission shows its result screen.
        [Fact]
        public void APopUpLeftWithItsBattleKeepsTheNextWinFromWaiting()
        {
            Session s = LeaveTheWonBattleDuringItsPopUp();
            Game.Battle(s, 1, UnitClassType.Airplane);
            Game.Kill(Mission.Instance.missionObjectives[0].units[0]);
            s.Run(3f);
            Mission.Instance.CheckMissionStatus(null);
            s.Run(5f);
            Assert.Equal(MissionStatus.Win, Mission.Instance.Status);
            Assert.Contains("ResultScreen(Clone)/TitleLabel: Mission complete", s.Execute("show"));
            Assert.Empty(Engine.Exceptions);
        }

        // Escape closes the top window only, and with none open asks the scene: the battle opens
        // its pause window; the tutorial's hint is not a window on the stack.
        [Fact]
        public void EscapeClosesOnlyTheTopWindowAndElseOpensThePause()
        {
            Session s = Game.Start();
            PlayerPrefs.SetInt("TutorialSelectMission", 1);
            Game.Battle(s, 0, UnitClassType.Airplane);
            Assert.NotNull(Session.Find("TutorialWndTop(Clone)"));
            s.Execute("key Escape");
            Assert.Contains("GUI/Camera/PauseWindow(Clone)/Title: Pause", s.Execute("show"));
            s.Execute("click Resume");
            Assert.Null(Session.Find("PauseWindow(Clone)"));
            Assert.True(InputManager.Instance.EnableMovingInput);

            // A second tap on the selected unit opens its info window; Pause opens on top of it.
            s.Execute("cell 2 8");
            Assert.Contains("GUI/Camera/UnitInfoWindow(Clone)/UnitName: " + LocalizationManager.GetText("AirplaneUnit"), s.Execute("show"));
            s.Execute("click Pause");
            Assert.Equal(2, WindowsManager.Instance.ActiveWindows.Count);
            s.Execute("key Escape");
            Assert.Null(Session.Find("PauseWindow(Clone)"));
            Assert.NotNull(Session.Find("UnitInfoWindow(Clone)"));
            s.Execute("key Escape");
            Assert.Null(Session.Find("UnitInfoWindow(Clone)"));
            Assert.Empty(WindowsManager.Instance.ActiveWindows);
            Assert.NotNull(Session.Find("TutorialWndTop(Clone)"));

            // The info window closed under the pause leaves the pause on top for Escape.
            s.Execute("cell 2 8");
            s.Execute("click Pause");
            s.Execute("click UnitInfoWindow(Clone)/Close");
            Assert.Same(PauseScreen.Instance, WindowsManager.Instance.GetTopWindow());
            s.Execute("key Escape");
            Assert.Null(Session.Find("PauseWindow(Clone)"));
            Assert.Empty(WindowsManager.Instance.ActiveWindows);
            Assert.Equal("mission1", Application.loadedLevelName);
            Assert.Empty(Engine.Exceptions);
        }

        // Under a GUI scaled as NGUI's UIRoot scales it, the pause, unit info and tooltip windows
        // are drawn at their own size.
        [Fact]
        public void TheBattlesWindowsKeepTheirSizeUnderTheScaledGUI()
        {
            Session s = Game.Battle(0, UnitClassType.Airplane);
            GameObject.Find("GUI").transform.localScale = Vector3.one * (2f / Screen.height);
            s.Execute("click Pause");
            Assert.Equal(Vector3.one, PauseScreen.Instance.transform.localScale);
            GameObject parent = InputManager.Instance.camera_;
            Assert.Equal(Vector3.one, WindowsManager.Instance.ShowUnitInfoWindow(parent).transform.localScale);
            Assert.Equal(Vector3.one, WindowsManager.Instance.ShowToolTipWindow(parent).transform.localScale);
            Assert.Empty(Engine.Exceptions);
        }

        // On the map of a test build with every allowed mission won, the version tooltip opens
        // on the stack: Escape closes it, then the map itself.
        [Fact]
        public void OnTheMapEscapeClosesTheVersionTooltipBeforeTheMap()
        {
            Session s = Game.Battle(0, UnitClassType.Airplane);
            Versions.Instance.TestVesrion = true;
            Versions.Instance.MissionsOpen = 1;
            GameSettings.Instance.SetMissionState("mission1", MissionState.OneStar);
            s.Execute("key Escape");
            s.Execute("click Exit");
            Assert.Contains("SelectMission/VersionToolTip(Clone)/Title: " + LocalizationManager.GetText("BuyTitle"), s.Execute("show"));
            s.Execute("key Escape");
            Assert.Null(Session.Find("VersionToolTip(Clone)"));
            Assert.Equal("SelectMission", Application.loadedLevelName);
            s.Execute("key Escape");
            Assert.Equal("StartScene", Application.loadedLevelName);
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void EachDebugButtonSwitchesItsGroupOffAndOnAgain()
        {
            Session s = Game.Battle(0, UnitClassType.Airplane);
            GameObject unit = SceneManager.Instance.factions[1].Units[0].gameObject;
            Animation anim = unit.GetComponentInChildren<Animation>();
            GameObject gui = GameObject.Find("GUI"), back = GameObject.Find("Background");
            GameObject rocks = GameObject.Find("StaticObjects"), ground = GameObject.Find("Ground");
            Light light = GameObject.Find("Directional Light").GetComponent<Light>();
            var groups = new (string Button, Func<bool> On)[] {
                ("OffUI", () => gui.activeSelf), ("OffBG", () => back.activeSelf), ("OffDecor", () => rocks.activeSelf),
                ("OffGround", () => ground.activeSelf), ("OffUnits", () => unit.activeSelf), ("OffAnims", () => anim.enabled),
                ("OffLights", () => light.enabled) };
            foreach (var group in groups)
            {
                s.Execute("click " + group.Button);
                Assert.False(group.On());
                s.Execute("click " + group.Button);
                Assert.True(group.On());
            }

            // The battle goes on: the scout moves.
            s.Execute("cell 2 6");
            s.Run(2f);
            Assert.Equal(new Point(2, 6), Game.Self(0).MapPosition);
            Assert.Empty(Engine.Exceptions);
        }

        // PrefabsLibrary points the fonts that labels use at the Chinese font for language 3, the
        // Korean one for 7, and back at the base fonts for any other.
        [Fact]
        public void TheLanguagePicksTheFonts()
        {
            LocalizationManager.CurrentLanguage = 3;
            try
            {
                Session s = Game.Start();
                s.Execute("click Play");
                PrefabsLibrary library = PrefabsLibrary.Instance;
                Assert.All(Assets.Fonts, f => Assert.Same(library.Chine.material, f.material));
                LocalizationManager.CurrentLanguage = 7;
                library.AtlasReplace();
                Assert.All(Assets.Fonts, f => Assert.Same(library.Korean.material, f.material));
                LocalizationManager.CurrentLanguage = 1;
                library.AtlasReplace();
                for (int i = 0; i < Assets.Fonts.Length; i++)
                    Assert.Same(Assets.BaseFonts[i].material, Assets.Fonts[i].material);
            }
            finally
            {
                LocalizationManager.CurrentLanguage = 0;
            }
        }

        // The background picture is dimmed by its level, not blacked out.
        [Fact]
        public void TheBackgroundIsDimmedByItsLevel()
        {
            Session s = Game.Start();
            s.Execute("click Play");
            UITexture picture = new GameObject("Background").AddComponent<UITexture>();
            picture.gameObject.AddComponent<Background>().level = 0.25f;
            s.Run(0.1f);
            Assert.Equal(new Color(0.75f, 0.75f, 0.75f, 1f), picture.color);
            Assert.Empty(Engine.Exceptions);
        }

        // A touch on a GUITexture button that is canceled lets the button go, so the next touch
        // pushes it again.
        [Fact]
        public void AButtonWhoseTouchIsCanceledTakesTheNextTouch()
        {
            Game.Start();
            GameObject go = new GameObject("Button");
            go.SetActive(false);
            go.AddComponent<GUITexture>().pixelInset = new Rect(0, 0, 100, 100);
            ButtonController button = go.AddComponent<ButtonController>();
            button.buttonStates = new Texture[0];
            int pushes = 0;
            button.AddPushCallback((state, prm) => { if (state == ButtonState.pushed) pushes++; });
            go.SetActive(true);

            foreach (TouchPhase phase in new[] { TouchPhase.Began, TouchPhase.Canceled, TouchPhase.Began })
            {
                Input.SetTouches(new Touch(0, new Vector2(50, 50), phase));
                Engine.Step(Session.FrameStep);
                Engine.Step(Session.FrameStep);
            }
            Assert.Equal(2, pushes);
            Assert.Empty(Engine.Exceptions);
        }
    }
}
