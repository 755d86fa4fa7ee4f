/*
 * Shows the end-of-mission window. On Start it closes other open windows and fills the title, end
 * reason, stars, objective rows and a statistics table from the mission, settings and statistics
 * singletons. It also plays a win or loss clip while lowering the music, and on a win it stores
 * stars, adds money and submits a leaderboard score. iTween counting animations then call the
 * Update handlers, which rewrite fixed rows of InfoList, so those row indices must match the ones
 * ShowStisticLine uses. The three buttons return to mission selection, advance to the next
 * mission, or reload the current scene; each closes the window through the base class before
 * loading.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

namespace melritec.unity.cosmo
{
    /// <summary>
    /// One objective row: the label, the status sprite and the background are all switched on
    /// together in Start, once for each mission objective.
    /// </summary>
    [Serializable]
    public class ObjectiveInfo
    {
        public UILabel Objectivelabel;
        public UISprite Status;
        public GameObject ObjectiveBG;
    }

    /// <summary>
    /// One statistics row: a localized caption and its value text, filled by ShowStisticLine and
    /// later by the Update handlers.
    /// </summary>
    [Serializable]
    public class Info
    {
        public UILabel InfoKey;
        public UILabel InfoValue;
    }

    public class ResultScreen : BaseWindow
    {
        /// <summary>
        /// Set in Awake, so the most recently awakened result screen is the one other code reaches.
        /// </summary>
        public static ResultScreen Instance;
        public UIButtonClick Close;
        public UIButtonClick Replay;
        public UIButtonClick Next;
        public UILabel TitleLabel;
        public UILabel RestartLabel;
        public UILabel NextLabel;
        public UILabel EndReasonLabel;
        public UISprite Title;
        public UISprite MissionFailedSprite;
        /// <summary>
        /// Star objects lit from index 0 up to the difficulty index on a win, so the list needs
        /// more entries than the highest difficulty index.
        /// </summary>
        public List<GameObject> StarsLits = new List<GameObject>();
        /// <summary>
        /// Played on a win; clip2 is played on any other status.
        /// </summary>
        public AudioClip clip1;
        public AudioClip clip2;
        public GameObject versionToolTip;
        /// <summary>
        /// Reset to -1 in Start and set to the next mission index by SelectNext.
        /// </summary>
        public static int CurMission;
        /// <summary>
        /// Needs at least as many entries as the mission has objectives, since Start indexes it by
        /// objective position without a bound check.
        /// </summary>
        public ObjectiveInfo[] ObjectivesInfo;
        /// <summary>
        /// Rows 0 to 7 are filled in Start; rows 4 to 7 are later overwritten by the counting
        /// animations.
        /// </summary>
        public Info[] InfoList;

        [System.NonSerialized]
        public int moneyGained;

        void Awake()
        {
            Instance = this;
            moneyGained = 0;
        }

        protected override void Start()
        {
            // z of 1000 places the window at a fixed depth in its parent's space before base.Start
            // runs.
            transform.localPosition = new Vector3(0f, 0f, 1000f);
            transform.localScale = Vector3.one;

            // Other windows are closed first so they do not stay over or under the result window.
            if (PauseScreen.Instance != null)
            {
                PauseScreen.Instance.CloseWnd();
            }
            if (UnitsInfoScreen.Instance != null)
            {
                UnitsInfoScreen.Instance.CloseWnd();
            }
            if (ToolTipWindow.Instance != null)
            {
                ToolTipWindow.Instance.CloseWnd();
            }

            base.Start();
            Close.AddCallback(CloseWndHandler);
            Replay.AddCallback(OnReplayClick);
            Next.AddCallback(OnNextClick);

            TitleLabel.text = LocalizationManager.GetText(Mission.Instance.Status == MissionStatus.Win ? "WinTitle" : "LostTitle");
            RestartLabel.text = LocalizationManager.GetText("ButtonRestart");
            NextLabel.text = LocalizationManager.GetText("NextButton");

            // The caravan reason is set first, so the dead-unit reason below replaces it when both
            // apply.
            if (Mission.Instance.LostCaravanOn)
            {
                EndReasonLabel.text = LocalizationManager.GetText("CaravanReachePointObjective");
            }
            // Checks only the first unit of the player faction; the list must not be empty.
            if (SceneManager.Instance.factions[(int)Faction.Player].Units[0].IsDead)
            {
                EndReasonLabel.text = LocalizationManager.GetText("CaptanIsDeadObjective");
            }

            CurMission = -1;

            Effects.Instance.StopPlaying();

            if (Mission.Instance.Status == MissionStatus.Win)
            {
                audio.clip = clip1;
            }
            else
            {
                audio.clip = clip2;
            }
            audio.volume = GameSettings.SoundVolume;
            // The coroutine lowers the music for the length of the chosen clip, so the clip must
            // be assigned before this call.
            StartCoroutine(volumeSound( audio.clip.length));
            audio.Play();

            int tmpIndex = MissionsInfo.CurMissionIndex;
            if (Mission.Instance.Status == MissionStatus.Win)
			{
				// Pre-increment: the star requirement checked is the next mission's (the last
				// mission stands for itself), against the stars owned with those this win brings,
				// which are stored further down.
				MissionInfo nextMission = MissionsInfo.missionsInfo[Mathf.Min(++tmpIndex, MissionsInfo.missionsInfo.Length - 1)];
				// Difficulty index plus one, minus the stored state's value, floored at zero:
				// difficulty index 2 with a stored value of 1 gives 3 - 1 = 2 new stars.
				int winStars = Mathf.Max(0, (int)MissionsInfo.CurMissionDifficulty + 1 - (int)GameSettings.Instance.GetMissionState(MissionsInfo.CurMission.sceneName));

                if (nextMission.requireStars > GameSettings.Instance.Stars + winStars)
                {
                    // A locked next mission gets the same disabled look and collider state as the
                    // loss branch below.
                    Next.GetComponentInChildren<UISprite>().spriteName = "Button - OK(non_active)";
                    NextLabel.alpha = 0.5f;
                    Next.collider.enabled = false;
                }

                // The loop runs to the difficulty index inclusive, so index 0 lights one star and
                // index 2 lights three.
                for (int i = 0; i <= (int)MissionsInfo.CurMissionDifficulty; i++)
                {
                    StarsLits[i].gameObject.SetActive(true);
                }
            }
            else
            {
                Next.GetComponentInChildren<UISprite>().spriteName = "Button - OK(non_active)";
                NextLabel.alpha = 0.5f;
                Next.collider.enabled = false;

                Title.spriteName = "Title Red";
                TitleLabel.color = new Color(6f / 255f, 10f / 255f, 13f / 255f, 1f);
                TitleLabel.effectColor = new Color(141f / 255f, 5f / 255f, 5f / 255f);
                TitleLabel.effectDistance = new Vector2(2f, 2f);
                MissionFailedSprite.gameObject.SetActive(true);
            }

            // curReachPointObjective is shared by both reach-point kinds, so they are lettered A,
            // B, C in the order they appear, whatever their kind.
            int curReachPointObjective = 0, objectiveIndex;
            objectiveIndex = 0;
            foreach (var curObj in Mission.Instance.missionObjectives)
            {
                // The localization key is the objective type name with "Objective" appended.
                string objectiveText = LocalizationManager.GetText(curObj.missionObjectiveType.ToString() + "Objective");
                if (curObj.missionObjectiveType == MissionObjectiveTypes.Survive)
                {
                    // The Survive text is a format string that takes the round limit as its
                    // argument.
                    objectiveText = string.Format(objectiveText, Mission.Instance.roundsLimit);
                }
                else if (curObj.missionObjectiveType == MissionObjectiveTypes.ReachPoint
                            || curObj.missionObjectiveType == MissionObjectiveTypes.DontLetReachPoint)
                {
                    objectiveText += string.Format(" {0}", (char)('A' + curReachPointObjective++));
                }

                ObjectivesInfo[objectiveIndex].Objectivelabel.gameObject.SetActive(true);
                ObjectivesInfo[objectiveIndex].Status.gameObject.SetActive(true);
                ObjectivesInfo[objectiveIndex].ObjectiveBG.gameObject.SetActive(true);

                ObjectivesInfo[objectiveIndex].Objectivelabel.text = objectiveText;

                // Any status other than Succeeded gets the cross sprite and a red label, with the
                // sprite moved down by 2 to line up with its narrower size.
                if (curObj.status == MissionObjectiveStatus.Succeeded)
                {
                    ObjectivesInfo[objectiveIndex].Status.spriteName = "Confirm";
                    ObjectivesInfo[objectiveIndex].Status.SetDimensions(40,29);
					ObjectivesInfo[objectiveIndex].Status.transform.localPosition=new Vector3(ObjectivesInfo[objectiveIndex].Status.transform.localPosition.x,0f,ObjectivesInfo[objectiveIndex].Status.transform.localPosition.z);
                }
				else{
					ObjectivesInfo[objectiveIndex].Status.spriteName="Not Confirm";
					ObjectivesInfo[objectiveIndex].Status.SetDimensions(29,29);
					ObjectivesInfo[objectiveIndex].Status.transform.localPosition=new Vector3(ObjectivesInfo[objectiveIndex].Status.transform.localPosition.x,-2f,ObjectivesInfo[objectiveIndex].Status.transform.localPosition.z);
					ObjectivesInfo[objectiveIndex].Objectivelabel.color=Color.red;
				} 

                objectiveIndex++;
            }

            int money = GameSettings.Instance.Money;
            // Reward per kill times kills: 5 per kill with 12 kills gives 60. This amount is shown
            // and animated but not added to moneyGained.
            int moneyForEnemyKilled = MissionsInfo.MissionReward[Mission.Instance.Id - 1].MoneyForKillerEnemy * StatisticsManager.FactionData[(int)Faction.Player].UnitsKilled;
            int firstCompleteBonus = 0;
            // The bonus applies only while no win is recorded at this index or beyond, and this
            // check runs before LastWinMissionIndex is raised further down.
            if (MissionsInfo.LastWinMissionIndex < MissionsInfo.CurMissionIndex)
            {
                firstCompleteBonus = MissionsInfo.MissionReward[Mission.Instance.Id - 1].WinBonus;
            }
            // A win earns the reward of the difficulty played and the first win's bonus, and
            // keeps the difficulty's stars unless an earlier win brought more.
            if (Mission.Instance.Status == MissionStatus.Win)
            {
                // Mission Id is 1-based, so Id - 1 indexes the reward table, and the difficulty
                // index picks that difficulty's reward.
                moneyGained = MissionsInfo.MissionReward[Mission.Instance.Id - 1].MissionReward[(int)MissionsInfo.CurMissionDifficulty] + firstCompleteBonus;
                // Stars equal the difficulty index plus one, so a stored state is only replaced by
                // a higher one.
                MissionState stars = (MissionState)((int)MissionsInfo.CurMissionDifficulty + 1);
                if (stars > GameSettings.Instance.GetMissionState(MissionsInfo.CurMission.sceneName))
                {
                    GameSettings.Instance.SetMissionState(MissionsInfo.CurMission.sceneName, stars);
                }
                MissionsInfo.LastWinMissionIndex = Mathf.Max(MissionsInfo.LastWinMissionIndex, MissionsInfo.CurMissionIndex);
            }
            // Read as a percentage; a missing key gives 0, which leaves the reward unchanged.
            float achivementBonus = PlayerPrefs.GetFloat("achivementBonus");
            ShowStisticLine(0, "UserTurnsMade", StatisticsManager.UserTurnsMade.ToString());
            ShowStisticLine(1, "UnitsKilled", StatisticsManager.FactionData[(int)Faction.Player].UnitsKilled.ToString());
            ShowStisticLine(2, "TotalTime", Utils.TimeToString(StatisticsManager.TotalTime));
            ShowStisticLine(3, "achivementBonus", achivementBonus.ToString() + "%");
            ShowStisticLine(4, "firstCompleteBonus", firstCompleteBonus.ToString());
            ShowStisticLine(5, "enemyKilledBonus", moneyForEnemyKilled.ToString());
            // The GM row shows the amount before the achievement bonus; the animation below starts
            // from the boosted amount.
            ShowStisticLine(6, "GM", moneyGained.ToString());
            ShowStisticLine(7, "Money", money.ToString());
            // 200 with a 10 percent bonus gives 200 × 1.1 = 220; the cast truncates any fraction.
            moneyGained = (int)(moneyGained * (1f + achivementBonus / 100f));

            if (Mission.Instance.Status == MissionStatus.Win)
            {
                // Money is added only on a win, so after a loss the money animation starts and
                // ends on the same value.
                GameSettings.Instance.AddMoney(moneyGained);
				SA_Singleton<GooglePlayManager>.instance.SubmitScoreById(MissionsInfo.missionsLeaderboardIDs[MissionsInfo.CurMissionIndex], moneyGained);
            }

            // Counts the Money row from the old balance up to the new one over 2 seconds, after a
            // 1 second delay.
            iTween.ValueTo(gameObject, iTween.Hash("from", money, "to", GameSettings.Instance.Money, "time", 2, "delay", 1, "onUpdate", "UpdateMoney"));
            // The three bonus rows count down to zero over 2 seconds, starting after half a
            // second.
            iTween.ValueTo(gameObject, iTween.Hash("from", moneyGained, "to", 0, "time", 2, "delay", 0.5f, "onUpdate", "UpdateGainedMoney"));
            iTween.ValueTo(gameObject, iTween.Hash("from", firstCompleteBonus, "to", 0, "time", 2, "delay", 0.5f, "onUpdate", "UpdateFC"));
            iTween.ValueTo(gameObject, iTween.Hash("from", moneyForEnemyKilled, "to", 0, "time", 2, "delay", 0.5f, "onUpdate", "UpdateEK"));
        }

        void ShowStisticLine(int pLineIndex, string pNameKey, string pValue)
        {
            InfoList[pLineIndex].InfoKey.text = LocalizationManager.GetText(pNameKey);
            InfoList[pLineIndex].InfoValue.text = pValue;
        }

        /// <summary>
        /// After t seconds, creates a copy of versionToolTip under this window's parent at local
        /// position (0, 0, 2) with a uniform scale of 0.015, since ds is 1.
        /// </summary>
        IEnumerator toolTipVersion(float t)
        {
            yield return new WaitForSeconds(t);
            Vector3 pos = new Vector3(0f, 0f, 2f);
            float ds = 1f;
            Vector3 newScale = new Vector3(0.015f * ds, 0.015f * ds, 0.015f * ds); ;
            GameObject toolTip = Instantiate(versionToolTip) as GameObject;
            toolTip.gameObject.transform.parent = gameObject.transform.parent.transform;
            toolTip.transform.localPosition = pos;
            toolTip.transform.localScale = newScale;
        }

        IEnumerator volumeSound(float time)
        {
            // Lowers the music to 30 percent of its current level, then after the wait sets it to
            // the saved music volume, not to the level it had before.
            Effects.Instance.MainMusic.volume = Effects.Instance.MainMusic.volume * 0.3f;
            yield return new WaitForSeconds(time);
            Effects.Instance.MainMusic.volume = GameSettings.MusicVolume;
        }

        private void OnNextClick()
        {
            // In the test version, either result of the star count shows the interstitial and
            // returns, so SelectNext runs here only outside the test version.
            if (Versions.Instance.TestVesrion)
            {
                int pOpenMissions = 0;
                // Counts how many of the first MissionsOpen missions have one to three stars
                // stored.
                for (int i = 0; i < Versions.Instance.MissionsOpen; i++)
                {
                    MissionInfo curMission = MissionsInfo.missionsInfo[i];
                    MissionState state = GameSettings.Instance.GetMissionState(curMission.sceneName);
                    if (state == MissionState.OneStar || state == MissionState.TwoStar
                        || state == MissionState.ThreeStar)
                    {
                        pOpenMissions++;
                    }
                }
                if (pOpenMissions >= Versions.Instance.MissionsOpen)
                {
                    ShowChartboost();
                    return;
                }
                else
                {
                    ShowChartboost();
                    return;
                }
            }

            SelectNext();
        }

        public void SelectNext()
        {
            // Net effect: with index 3, CurMissionIndex is set to 3, difficultyLevel to 4,
            // CurMissionIndex to 4, and then difficultyLevel is reset to the Easy value.
            int tmpIndex = MissionsInfo.CurMissionIndex;
            MissionsInfo.CurMissionIndex = tmpIndex++;
            UIButtonClick.difficultyLevel = tmpIndex++;
            MissionsInfo.CurMissionIndex = UIButtonClick.difficultyLevel;
            MissionsInfo.CurMissionDifficulty = MissionDifficulty.Easy;
            UIButtonClick.difficultyLevel = (int)MissionsInfo.CurMissionDifficulty;

            CurMission = MissionsInfo.CurMissionIndex;
            // Flags the mission selection scene to open on the next mission; ShowCB is set only
            // after the window has closed.
            GameSettings.Instance.ResultScreenNextMissionSelect = true;
            base.CloseWndHandler();
            GameSettings.Instance.ShowCB = true;

            // With a LevelLoader the scene loads through it using the input camera, and the music
            // is stopped; without one, Unity loads the scene directly.
            if (LevelLoader.Instance != null)
            {
                LevelLoader.Instance.LoadLevel(InputManager.Instance.camera_.camera, "SelectMission");
                if (Music.Instance != null)
                {
                    Music.Instance.Stop();
                }
            }
            else
            {
                Application.LoadLevel("SelectMission");
            }
        }

        /// <summary>
        /// Returns to mission selection with moving input re-enabled and the first-mission
        /// selection flag set.
        /// </summary>
        public override void CloseWndHandler()
        {
            InputManager.Instance.EnableMovingInput = true;

            GameSettings.Instance.StartSceneFirstMissionSelect = true;
            base.CloseWndHandler();
            if (LevelLoader.Instance != null)
            {
                LevelLoader.Instance.LoadLevel(InputManager.Instance.camera_.camera, "SelectMission");
                if (Music.Instance != null)
                    Music.Instance.Stop();
            }
            else
                Application.LoadLevel("SelectMission");
        }

        /// <summary>
        /// In the test version, once all of the first MissionsOpen missions have stars, this goes
        /// back to selection; otherwise, and outside the test version, it moves on to the next
        /// mission.
        /// </summary>
        public void BannerWasClosed()
        {
            if (Versions.Instance.TestVesrion)
            {
                int pOpenMissions = 0;
                for (int i = 0; i < Versions.Instance.MissionsOpen; i++)
                {
                    MissionInfo curMission = MissionsInfo.missionsInfo[i];
                    MissionState state = GameSettings.Instance.GetMissionState(curMission.sceneName);
                    if (state == MissionState.OneStar || state == MissionState.TwoStar
                        || state == MissionState.ThreeStar)
                    {
                        pOpenMissions++;
                    }
                }
                if (pOpenMissions >= Versions.Instance.MissionsOpen)
                {
                    CloseWndHandler();
                    return;
                }
                else
                {
                    SelectNext();
                    return;
                }
            }

            SelectNext();
        }

        private void ShowChartboost()
        {
            ChartboostSDK.Chartboost.showInterstitial(ChartboostSDK.CBLocation.Default);
        }


        private void OnReplayClick()
        {
            InputManager.Instance.EnableMovingInput = true;

			// Restores the index from the 1-based mission Id before the current scene is reloaded.
			MissionsInfo.CurMissionIndex = Mission.Instance.Id-1;
			
			base.CloseWndHandler();

	        if (LevelLoader.Instance != null)
	        {
                LevelLoader.Instance.LoadLevel(InputManager.Instance.camera_.camera, Application.loadedLevelName);
                if (Music.Instance != null)
                    Music.Instance.Stop();
	        }
	        else
                Application.LoadLevel(Application.loadedLevel);
        }

        

        /// <summary>
        /// Switches the colliders of all three buttons together, which also sets Next's collider
        /// even where Start turned it off.
        /// </summary>
        public void EnableInput(bool state)
        {
            Close.collider.enabled = state;
            Next.collider.enabled = state;
            Replay.collider.enabled = state;
        }

        /// <summary>
        /// iTween onUpdate target for the Money row, index 7.
        /// </summary>
        void UpdateMoney(int newScore)
        {
            InfoList[7].InfoValue.text = newScore.ToString();
        }

        /// <summary>
        /// iTween onUpdate target for the GM row, index 6.
        /// </summary>
        void UpdateGainedMoney(int newScore)
        {
            InfoList[6].InfoValue.text = newScore.ToString();
        }

        /// <summary>
        /// iTween onUpdate target for the first-completion bonus row, index 4.
        /// </summary>
        void UpdateFC(int newScore)
        {
            InfoList[4].InfoValue.text = newScore.ToString();
        }

        /// <summary>
        /// iTween onUpdate target for the enemy-kill bonus row, index 5.
        /// </summary>
        void UpdateEK(int newScore)
        {
            InfoList[5].InfoValue.text = newScore.ToString();
        }
		
		/// <summary>
		/// Only writes a log line; it takes the leaderboard id but does not use it.
		/// </summary>
		private void submitScoreSucceeded(string leaderboardId) {
			Debug.Log("Score submited");
		}
		
		private void submitScoreFailed(string leaderboardId, string error) {
			
			Debug.Log("Score submited failed " + error);
		}
    }
}
