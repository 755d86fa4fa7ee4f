using System;
using System.IO;
using System.Linq;
using Host;
using UnityEngine;
using melritec.unity;
using melritec.unity.cosmo;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Cosmo.Tests
{
    // The engine stand-in is one per process, so tests run one after another, each on a new
    // session with progress of its own. The steps that tests share are here.
    public static class Game
    {
        // A new game with fresh progress, or with the progress file of an earlier session.
        public static Session Start(string prefsFile = null)
        {
            if (prefsFile == null)
                prefsFile = Path.Combine(Path.GetTempPath(), "cosmo-test-" + Guid.NewGuid().ToString("N") + ".prefs");
            Environment.SetEnvironmentVariable("COSMO_PREFS", prefsFile);
            return new Session();
        }

        public static string PrefsFile
        {
            get { return Environment.GetEnvironmentVariable("COSMO_PREFS"); }
        }

        // A player who has been through the tutorials (TutorialTests has them).
        public static void PassTutorials()
        {
            foreach (string key in new[] { "TutorialBattle", "TutorialSelectMission", "TutorialSelectUnits", "TutorialUpgradeUnits" })
                PlayerPrefs.SetInt(key, 1);
            for (int i = 0; i < (int)UnitClassType.Max; i++)
                PlayerPrefs.SetInt("TutorialUnitInfo" + i, 1);
        }

        // The squad screen of mission index i, loaded straight after the start.
        public static Session Squad(int mission, string prefs = null)
        {
            Session s = Start(prefs);
            MissionsInfo.CurMissionIndex = mission;
            Engine.Load("ChooseUnitsScene");
            s.Run(Session.SettleTime);
            return s;
        }

        // From the start over the map to the squad screen of mission 1.
        public static void ToSquadScreen(Session s)
        {
            s.Execute("click Play");
            s.Execute("click Mission1");
            s.Execute("click Next");
        }

        // Mission 1 played as a player does: a scout put in the slot with a double tap, then Play.
        public static void PlayMission1(Session s)
        {
            UnityEngine.Random.InitState(4);
            ToSquadScreen(s);
            DoubleTap(s, Model("Airplane"));
            s.Execute("click Play");
            s.Run(3f);
        }

        public static Vector3 Model(string name)
        {
            return Camera.main.WorldToScreenPoint(Session.Find("Models/" + name).transform.position);
        }

        public static Vector3 Slot(int i)
        {
            return Camera.main.WorldToScreenPoint(ChooseUnitsManager.Instance.EmptyUnitCellsList[i].transform.position);
        }

        // A double tap: two of the host's taps, inside the game's 0.2 s window.
        public static void DoubleTap(Session s, Vector3 pos)
        {
            s.Tap(pos);
            s.Tap(pos);
            s.Run(Session.SettleTime);
        }

        // The mission with this squad, loaded as the squad screen's Play does, by a new player
        // past the tutorials.
        public static Session Battle(int mission, params UnitClassType[] squad)
        {
            Session s = Start();
            PassTutorials();
            return Battle(s, mission, squad);
        }

        // The same in this session; with no squad, the saved battle's. Back once the start has
        // settled and the squad is on the field.
        public static Session Battle(Session s, int mission, params UnitClassType[] squad)
        {
            UnityEngine.Random.InitState(4);
            if (Application.loadedLevelName == "StartScene")
                s.Execute("click Play");
            SceneManager.selfUnitsType = squad.Length > 0 ? squad : null;
            MissionsInfo.CurMissionIndex = mission;
            Engine.Load(MissionsInfo.CurMission.sceneName);
            s.Run(5f);
            WaitForSquad(s);
            return s;
        }

        // The AI's units come first, spawnDelay apart; then the squad, and the objectives take
        // their units.
        public static void WaitForSquad(Session s)
        {
            for (int i = 0; i < 20 && Mission.Instance.missionObjectives[0].units == null; i++)
                s.Run(0.5f);
        }

        public static Unit Self(int i)
        {
            return SceneManager.Instance.factions[(int)Faction.Self].Units[i];
        }

        public static Unit Enemy(string name)
        {
            return SceneManager.Instance.factions[(int)Faction.AI].Units.First(u => u.name == name);
        }

        // Mission 1 for a player past the tutorials whose achievement counter stands at count; the
        // enemy scout, hit before, falls to one shot.
        public static Session WeakEnemyScout(string counter, int count)
        {
            Session s = Start();
            PassTutorials();
            PlayerPrefs.SetInt(counter, count);
            Battle(s, 0, UnitClassType.Airplane);
            Unit enemy = Enemy("Scout1_AI");
            enemy.RestoreSavedState(5, enemy.CurAmmo, 0, enemy.MoveDirection, 0);
            return s;
        }

        public static void TapCell(Session s, Point cell)
        {
            s.Execute("cell " + cell.X + " " + cell.Y);
        }

        public static void Kill(params BaseObject[] targets)
        {
            foreach (BaseObject target in targets)
                target.TakeDamage(1000);
        }

        // End turn and wait through the AI's turn, for the player's next one unless the mission
        // ends on it.
        public static void EndTurn(Session s, bool playerNext = true)
        {
            s.Execute("click EndTurn");
            if (playerNext)
                WaitForPlayer(s);
            else
                s.Run(30f);
        }

        public static void WaitForPlayer(Session s)
        {
            for (int i = 0; i < 60; i++)
            {
                s.Run(1f);
                if (PlayersTurn())
                    return;
            }
            throw new Exception("the AI's turn did not end");
        }

        public static bool PlayersTurn()
        {
            return SceneManager.Instance.CurFactionTurn == Faction.Self && InputManager.Instance.EnableMovingInput;
        }
    }
}
