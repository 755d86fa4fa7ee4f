/*
 * Drives the mission-selection map. On startup it removes objects left from the start and
 * unit-choice scenes and creates the shared singletons. It then walks the mission buttons, locking
 * or unlocking and starring each one from its saved state and the player's star total. Selecting a
 * mission moves a marker onto it, fills the info panel and anchors the panel on the screen side
 * opposite the marker; this happens on a click, or automatically when returning from the result or
 * unit-choice screens. The static UIButtonClick.difficultyLevel is read first as the chosen
 * mission index and then reused as the difficulty index. Taps on the bare map raise an unselect
 * event that hides the panel.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using melritec.unity.cosmo.tutorial;
using melritec.unity.cosmo.chooseUnitsScene;

namespace melritec.unity.cosmo
{
    /// <summary>
    /// Scene controller for the map. Awake publishes it through Instance, so the info panel can
    /// reach it.
    /// </summary>
    public class SelectMission : BaseSceneWindow
    {
        /// <summary>
        /// Background sprite for the highlighted difficulty button; the next constant is the sprite
        /// for all the other buttons. OnDifficultySelect applies both.
        /// </summary>
        private const string m_ActiveSprite = "Button - Select Mission";
        private const string m_NotActiveSprite = "Button Language Not Active";

        /// <summary>
        /// Assigned in Awake; SelectMissionInfo calls RiseUnselectMission through it.
        /// </summary>
        public static SelectMission Instance;

        //************************    Inspector  **************************
        public GameObject settingsPrefab;			// префаб Settings
        public GameObject prefabsLibraryPrefab;        // префаб PrefabsLibrary
        public GameObject MusicPrefab;                // префаб Music
        public GameObject WindowsManagerPrefab;

        public UIPanel RootPanel;

        public UIButtonClick Back;
        public UIButtonClick Next;
        public UIButtonClick CloseMissionInfo;
        public UIButtonClick info;
        /// <summary>
        /// Rewarded-video button. ShowCBMission places it at a CBPositions slot, and it hides
        /// itself when clicked.
        /// </summary>
        public UIButtonClick CBMission;

        /// <summary>
        /// Mission buttons in map order: index i matches MissionsInfo.missionsInfo[i] and
        /// MissionsInfo.MissionReward[i].
        /// </summary>
        public List<UIButtonClick> Mission = new List<UIButtonClick>();
        public List<GameObject> sidePositions = new List<GameObject>();

        public UILabel NextLabel;
        public UILabel missionName;
        public UILabel missionObjective;
        public UILabel missionDescription;
        public UILabel missionDesriptionTitle;
        public UILabel missionObjectiveTitle;
        public UILabel rewardKey;
        public UILabel rewardValue;		
        public UILabel allStars;

        public GameObject activeStar;
        public GameObject notActStar;
        public UITexture selectLevel; 

        /// <summary>
        /// Info panel. UnselectMissionHandler casts it to SelectMissionInfo, so the assigned window
        /// must be of that type.
        /// </summary>
        public BaseWindow MissionInfoParent = null;
        public GameObject BackButtonParent = null;
        public GameObject MainParent = null;
        /// <summary>
        /// Marker placed over the selected mission; unselecting parks it at local x -5000, away
        /// from the map.
        /// </summary>
        public GameObject selectionRam;
        public GameObject mapCameraPosition;
        public GameObject infoWindow;
        public BaseWindow closeMissionTextWndPrefab;
        public GameObject versionToolTip;
        public GameObject map;

        public delegate void UnSelectMissionHandler();
        /// <summary>
        /// Raised through RiseUnselectMission; Start subscribes UnselectMissionHandler.
        /// </summary>
        public event UnSelectMissionHandler OnUnselectMission;

        /// <summary>
        /// Horizontal distance of the panel from its side anchor: +330 under LeftAnchor, -330 under
        /// RightAnchor.
        /// </summary>
        private float m_MissionInfoOffset = 330.0f;

        public UIAnchor LeftAnchor;
        public UIAnchor RightAnchor;

        /// <summary>
        /// Indexed by difficulty level. Start localizes the first three titles, so at least three
        /// entries are required.
        /// </summary>
        public ButtonDifficulty[] DifficultyButtonsList;

        /// <summary>
        /// One slot for each group of m_MissionsStep missions.
        /// </summary>
        public GameObject[] CBPositions;

        /// <summary>
        /// These two statics are reset in Awake. count is the number of missions treated as
        /// available, and openMissions is how many of those have one to three stars; ShowToolTip
        /// compares them.
        /// </summary>
        private static int openMissions = 0;
        private static int count = 0;

        /// <summary>
        /// Becomes 1 after the first Back or Next, so later clicks cannot load a scene a second
        /// time.
        /// </summary>
        private int touchC;

        /// <summary>
        /// Set by the info button and cleared at the end of every Update. While it is set, a
        /// release on the map does not count as a tap.
        /// </summary>
        private bool m_infoWindow = false;
        //***************************************************************

        private BaseWindow m_TextWindowInstance;

        /// <summary>
        /// World point where a press on Map began; Vector3.zero means no press is being tracked.
        /// </summary>
        private Vector3 startMousePos = Vector3.zero;

        private Vector3 m_NotActiveButtonSize = new Vector3(158, 52, 0);
        /// <summary>
        /// x and y are the active background's size; z is not a depth but the upward shift applied
        /// to the active background (8).
        /// </summary>
        private Vector3 m_ActiveButtonSize = new Vector3(158, 66, 8);

        /// <summary>
        /// Missions per CB slot, e.g. mission index 13 / 6 = slot 2.
        /// </summary>
        private int m_MissionsStep = 6; // скока миссий между ЦБ элементом
        public static bool IS_PUBLICSHER_BUILD = true;
        
        protected override void Awake()
        {
            base.Awake();

            // Objects carried over from the previous scenes are destroyed so they do not stay
            // alive on the map.
            if (StartScene.Instance != null)
            {
                Destroy(StartScene.Instance.parent);
            }

            if (ChooseUnitsManager.Instance != null)
            {
                Destroy(ChooseUnitsManager.Instance.gameObject);
            }

            // Music resumes here if it was stopped before this scene loaded.
            if (Music.Instance != null && !Music.Instance.isPlay())
            {
                Music.Instance.Play();
            }
            Instance = this;		
            Utils.InitLog();
            Utils.createSingleton("GameSettingsGO", settingsPrefab);
            Utils.createSingleton("PrefabsLibraryGO", prefabsLibraryPrefab);
            Utils.createSingleton("MusicPrefab", MusicPrefab);
            Utils.createSingleton("WindowsManager", WindowsManagerPrefab);

            // Statics outlive scene reloads, so they are reset each time the scene starts.
            openMissions = 0;
            count = 0;
        }

        private void Start()
        {
            // The stack is cleared before the panel is shown. The panel is closed again near the
            // end of Start, and that close also resets the marker and the Back button through the
            // unselect event.
            WindowsManager.Instance.ClearStack();
            WindowsManager.Instance.ShowHiddenWnd(MissionInfoParent);
            touchC = 0;

            rewardKey.text = LocalizationManager.GetText("MissionReward");
            missionDesriptionTitle.text = LocalizationManager.GetText("MissionDescriptionTitle");
            missionObjectiveTitle.text = LocalizationManager.GetText("MissionObjectiveTitle");
            NextLabel.text = LocalizationManager.GetText("SelectMissionNext");

            // Cleared before any mission button callback can read a stale index.
            UIButtonClick.difficultyLevel = 0;
            
            Back.AddCallback(CloseWndHandler);
            Next.AddCallback(GoNext);
            info.AddCallback(InfoClick);
            OnUnselectMission += UnselectMissionHandler;
            // Closing goes through SelectMissionInfo.CloseWndHandler, which also raises the
            // unselect event.
            CloseMissionInfo.AddCallback(MissionInfoParent.CloseWndHandler);
            CBMission.AddCallback(CBMissionHandler);

            // Only the first three titles are localized, with keys Dif0, Dif1 and Dif2.
            for (int i = 0; i < 3; i++)
            {
                DifficultyButtonsList[i].Title.text = LocalizationManager.GetText("Dif" + i);
            }

            for (int l = 0; l < DifficultyButtonsList.Length; l++)
            {
                DifficultyButtonsList[l].Button.AddCallback(OnDifficultySelect);
            }

            count = Mission.Count;

            // In a test build only MissionsOpen missions are available. The remaining missions are
            // locked with TurnMission and get no selection callback.
            if (Versions.Instance != null && Versions.Instance.TestVesrion)
            {
                count = Versions.Instance.MissionsOpen;
                for (int m = count; m < Mission.Count; m++)
                {
                    MissionInfo missionInfoClose = MissionsInfo.missionsInfo[m];

                    UIButtonClick addMethodClose = Mission[m].GetComponent<UIButtonClick>();
                    TurnMission(addMethodClose, missionInfoClose, true);
                }
            }

            // Processes each available mission in order. LastWinMissionIndex moves up to each
            // index whose state is above zero, so later missions are judged against the newest
            // win.
            for (int i = 0; i < count; i++)
			{
				MissionInfo missionInfo = MissionsInfo.missionsInfo[i];

				UIButtonClick missionButton = Mission[i].GetComponent<UIButtonClick>();
				missionButton.AddCallback(OnMissionSelect);

				MissionState missionState = GameSettings.Instance.GetMissionState(missionInfo.sceneName);
				if (missionState > 0)
				{
					MissionsInfo.LastWinMissionIndex = i;
				}


				// A mission is locked when it lies more than one past the last win or needs more
				// stars than the player owns. For example, with the last win at index 1, mission 3
				// is locked (3 > 2), while mission 2 stays open unless its star requirement is too
				// high.
				if (i > MissionsInfo.LastWinMissionIndex + 1 || missionInfo.requireStars > GameSettings.Instance.Stars)
				{
					TurnMission(missionButton, missionInfo, false);
					// Hides the Path of the previous mission's block.
					Mission[i - 1].GetComponent<MissionBlock>().Path.gameObject.SetActive(false);
				}
				else
				{
					for (int k = 0; k < 3; k++)
					{
						// Star k is filled when k is below the state's integer value; at value 2,
						// stars 0 and 1 are filled and star 2 is empty.
						GameObject newIcon = k < (int)missionState ? activeStar : notActStar;						
					    var position = Mission[i].transform.position;
					    GameObject star = (GameObject)Instantiate(newIcon, position, Quaternion.identity);
						star.transform.parent = Mission[i].gameObject.transform;
						star.transform.localScale = new Vector3(1, 1, 1);
						// Stars sit at local x 22, 36 and 50, at y 52, on the mission button.
						star.transform.localPosition = new Vector3(22 + 14 * k, 52, -10);
						// Raised one depth so the star draws above the button art.
						star.GetComponent<UIWidget>().depth = star.GetComponent<UIWidget>().depth + 1;

						MissionBlock missionBlock = missionButton.GetComponent<MissionBlock>();
                        missionBlock.mission.transform.localPosition = new Vector3(1.43f, 0.7f, -9);
                        missionBlock.x.gameObject.SetActive(false);
                        missionBlock.star.gameObject.SetActive(false);
                        missionBlock.number.gameObject.SetActive(false);

						// The path is shown only for missions that have been played.
						if (missionState != MissionState.NotPlayd)
						{
                            missionBlock.Path.gameObject.SetActive(true);
						}
					}
					// Counts only missions that have at least one star.
					if (missionState == MissionState.OneStar || missionState == MissionState.TwoStar || missionState == MissionState.ThreeStar)
					{
						openMissions++;
					}
				}
			}
			if (Versions.Instance != null && Versions.Instance.TestVesrion)
			{
				// When every available test mission is starred, the version tooltip appears and
				// the path of the last available mission is hidden.
				if (openMissions >= count)
				{
					ShowVersionToolTip();
					Mission[count - 1].GetComponent<MissionBlock>().Path.gameObject.SetActive(false);
				}
            }
            // A mission index handed over by the result screen becomes current once; it is cleared
            // to -1 right after being read.
            if (ResultScreen.CurMission != -1)
            {
                MissionsInfo.CurMissionIndex = ResultScreen.CurMission;             
            }
            
			MissionInfo mi = MissionsInfo.CurMission;
            ResultScreen.CurMission = -1;
			missionName.text = LocalizationManager.GetText(mi.sceneName + "Name");
			missionObjective.text = LocalizationManager.GetText(mi.sceneName + "Objective");
			missionDescription.text = LocalizationManager.GetText(mi.sceneName + "Desc");
			allStars.text = GameSettings.Instance.Stars.ToString();

            // Holds the next mission's index, which OnMissionSelect reads as CurMissionIndex when
            // it runs from the block below.
            UIButtonClick.difficultyLevel = MissionsInfo.LastWinMissionIndex + 1;
            
            MissionInfoParent.CloseWndHandler();

            // The select-mission tutorial comes first. The second-mission tutorial starts only
            // after it, if upgrades are untutored and the player has at least 500 money.
            if (!Tutorial.Instance.isTutorialSelectMissionPassed)
            {
                Tutorial.Instance.StartTutorialSelectMission();
            }
            else if (!Tutorial.Instance.isTutorialUpgradeUnitsPassed && GameSettings.Instance.Money >= 500)
            {
                Tutorial.Instance.StartSelectSecondMisssionTutorial();
            }

            // Coming back from the result or unit-choice screen selects a mission at once, without
            // a click.
            if (GameSettings.Instance.ResultScreenNextMissionSelect || GameSettings.Instance.ChooseUnitsBackSelect)
            {
                if (GameSettings.Instance.ShowCB)
                {
                    // Clamped to the last mission so the slot index stays valid when the last
                    // mission is won.
                    ShowCBMission(Mathf.Min(MissionsInfo.LastWinMissionIndex + 1, Mission.Count - 1)); // для одновременного врывава с Unselect Info
                }
                OnMissionSelect();
            }

            if (GameSettings.Instance.ShowCB)
            {
                // Caches the rewarded video ahead of time so the CB button can show it without
                // delay.
                ChartboostSDK.Chartboost.cacheRewardedVideo(ChartboostSDK.CBLocation.Default);
            }
        }

        /// <summary>
        /// Picks the slot for a mission index: for example, index 7 / 6 selects slot 1. CBPositions
        /// needs a slot for the highest index passed in.
        /// </summary>
        public void ShowCBMission(int index)
        {
            Debug.Log("ShowCBMission");

            int curPosIndex = index / m_MissionsStep;

            CBMission.gameObject.SetActive(true);
            CBMission.gameObject.transform.localPosition = CBPositions[curPosIndex].transform.localPosition;
        }

        /// <summary>
        /// Hides the button and clears the selection before the rewarded video starts.
        /// </summary>
        private void CBMissionHandler()
        {
            CBMission.gameObject.SetActive(false);
            UnselectMissionHandler();
            ChartboostSDK.Chartboost.showRewardedVideo(ChartboostSDK.CBLocation.Default);
        }

        /// <summary>
        /// Toggles the colliders of Back and of every mission button; Next, info and the difficulty
        /// buttons are not affected.
        /// </summary>
        public void EnableInput(bool state)
        {
            Back.collider.enabled = state;
            foreach (UIButtonClick button in Mission)
            {
                button.collider.enabled = state;
            }
        }

        public override void CloseWndHandler()
        {
            // Loads the start scene only on the first call.
            if (touchC == 0)
            {
                touchC++;
                Application.LoadLevel("StartScene");
            }            
		}
		
		private void Update()
		{
			// A press is tracked only while the info panel is active and the ray hits the object
			// named Map.
			if(Input.GetMouseButtonDown(0) && MissionInfoParent.gameObject.activeSelf)
			{	
				Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
				RaycastHit hit;
				
				if (Physics.Raycast(ray, out hit))
				{
					if (hit.collider.gameObject.name == "Map")
					{
						startMousePos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
					}
				}
			}

			if(Input.GetMouseButtonUp(0) && startMousePos != Vector3.zero)
			{
				Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
				RaycastHit hit;
				
				if (Physics.Raycast(ray, out hit))
				{
					// A release counts as a tap when it lands on Map within 5 world units of the
					// press and the info button was not clicked; the stored press is cleared
					// first.
					if ((hit.collider.gameObject.name == "Map") && 
						Vector3.Distance(startMousePos, Camera.main.ScreenToWorldPoint(Input.mousePosition)) < 5.0f && !m_infoWindow)
					{
                        startMousePos = Vector3.zero;

						OnTap();
					}
				}
			}
			// Keys 1 to 3 scroll the camera to positions 0, 1 and 2.
			if(Input.GetKeyDown(KeyCode.Alpha1))
            {
                ScrollMap.Instance.ScrollCamera(0);
			}

			if(Input.GetKeyDown(KeyCode.Alpha2))
            {
                ScrollMap.Instance.ScrollCamera(1);
            }

			if(Input.GetKeyDown(KeyCode.Alpha3))
            {
                ScrollMap.Instance.ScrollCamera(2);
            }

            m_infoWindow = false;
		}

        /// <summary>
        /// Locks a mission button: its collider is turned off so it cannot be selected, the mission
        /// art is hidden, and its number label shows the required star count at 0.8 alpha. Clicking
        /// the passive icon opens the locked-mission tooltip.
        /// </summary>
        void TurnMission(UIButtonClick missionButton, MissionInfo mi, bool missionsCloseState)
        {
            missionButton.GetComponent<BoxCollider>().enabled = false;

            MissionBlock missionBlock = missionButton.GetComponent<MissionBlock>();
            missionBlock.mission.gameObject.SetActive(false);
            missionBlock.black.gameObject.SetActive(false);

            missionBlock.passiveIcon.AddCallback(ShowToolTip);
			
			missionBlock.number.alpha = 0.8f;
            missionBlock.x.alpha = 0.8f;
			missionBlock.number.text = mi.requireStars.ToString();

            if (missionBlock.star != null)
			    missionBlock.star.alpha = 0.8f;


            if (missionBlock.missionClose != null)
                missionBlock.missionClose.gameObject.SetActive(false); // если одна бади блоков, спрятать номер миссии, отобрази х
            if (missionBlock.activeIcon != null)
            {
					missionBlock.activeIcon.gameObject.SetActive(false);
					missionBlock.passiveIcon.gameObject.SetActive(true);
            }
        }

        /// <summary>
        /// Makes the mission in MissionsInfo.CurMissionIndex current, moves the marker onto it and
        /// fills the panel texts. The panel is then shown, either at once or after the camera
        /// scroll in waitSet.
        /// </summary>
        void OnMissionSelect()
        {
            // After a return from unit choice, the stored CurMissionIndex is kept; otherwise the
            // index left in difficultyLevel becomes current.
            if (!GameSettings.Instance.ChooseUnitsBackSelect)
            {
                MissionsInfo.CurMissionIndex = UIButtonClick.difficultyLevel;
            }

            MissionInfo mi = MissionsInfo.CurMission;

            MissionState ms = GameSettings.Instance.GetMissionState(mi.sceneName);

          
            missionName.text = LocalizationManager.GetText(mi.sceneName + "Name");
            missionObjective.text = LocalizationManager.GetText(mi.sceneName + "Objective");
            missionDescription.text = LocalizationManager.GetText(mi.sceneName + "Desc");

            int newmissionIndex = MissionsInfo.CurMissionIndex;
            Vector3 missionPosition = Mission[newmissionIndex].transform.position;
            // Only x and y follow the mission; the marker keeps its own z.
            selectionRam.transform.position = new Vector3(missionPosition.x, missionPosition.y, selectionRam.transform.position.z);

            if (GameSettings.Instance.ResultScreenNextMissionSelect || GameSettings.Instance.ChooseUnitsBackSelect)
            {
                // Returning from the result or unit-choice screens goes through waitSet, so the
                // camera scrolls before the panel side is chosen.
                StartCoroutine(waitSet(ms)); // если бек из ChooseUnits, осуществляется скролл к следующей миссии. Не сразу открывать Инфо
            }
            else
            {
                if (GameSettings.Instance.ChooseUnitsBackSelect)
                {
                    GameSettings.Instance.ChooseUnitsBackSelect = false;
                }
                if (MissionInfoParent != null)
                {
                    // The panel goes to the side opposite the marker: a marker right of screen
                    // center puts it under LeftAnchor at +330, and any other position puts it
                    // under RightAnchor at -330.
                    if (selectionRam.transform.position.x > GetScreenCenter().x)
                    {
                        MissionInfoParent.transform.parent = LeftAnchor.transform;
                        MissionInfoParent.transform.localPosition = new Vector3(m_MissionInfoOffset, MissionInfoParent.transform.localPosition.y, MissionInfoParent.transform.localPosition.z);
                    }

                    if (selectionRam.transform.position.x <= GetScreenCenter().x)
                    {
                        MissionInfoParent.transform.parent = RightAnchor.transform;
                        MissionInfoParent.transform.localPosition = new Vector3(-m_MissionInfoOffset, MissionInfoParent.transform.localPosition.y, MissionInfoParent.transform.localPosition.z);
                    }

                    BackButtonParent.SetActive(false); // Back is now in the MissionInfo

                    WindowsManager.Instance.ShowHiddenWnd(MissionInfoParent);

                    //удаление попапа
                    if (m_TextWindowInstance != null)
                    {
                         m_TextWindowInstance.CloseWndHandler();
                    }

                    if (GameSettings.Instance.Stars < 1)
                    {
                        ActiveDifficultyButton();
                    }


                    // Unplayed missions start at difficulty 0; the branch below reuses the stored
                    // difficulty.
                    if (ms == MissionState.NotPlayd)
                    {
                        UIButtonClick.difficultyLevel = 0;
                        OnDifficultySelect();
                    }
                    else
                    {
                        // уже кликали на меню, запомнили уровень и выбрали его
                        UIButtonClick.difficultyLevel = (int)MissionsInfo.CurMissionDifficulty;
                        OnDifficultySelect();
                    }
                }
            }


		}

        /// <summary>
        /// Scrolls the camera to the current mission, then waits 0.1 s before comparing the marker
        /// with the screen center. Without the wait, the side would be chosen from the camera
        /// position before the scroll.
        /// </summary>
        IEnumerator waitSet(MissionState ms)
        {
            CameraFocus(MissionsInfo.CurMissionIndex);

            yield return new WaitForSeconds(0.1f);
            
            if (MissionInfoParent != null)
            {
                if (selectionRam.transform.position.x > GetScreenCenter().x)
                {
                    MissionInfoParent.transform.parent = LeftAnchor.transform;
                    MissionInfoParent.transform.localPosition = new Vector3(m_MissionInfoOffset, MissionInfoParent.transform.localPosition.y, MissionInfoParent.transform.localPosition.z);
                }

                if (selectionRam.transform.position.x <= GetScreenCenter().x)
                {
                    MissionInfoParent.transform.parent = RightAnchor.transform;
                    MissionInfoParent.transform.localPosition = new Vector3(-m_MissionInfoOffset, MissionInfoParent.transform.localPosition.y, MissionInfoParent.transform.localPosition.z);
                }

                BackButtonParent.SetActive(false); // Back is now in the MissionInfo

                WindowsManager.Instance.ShowHiddenWnd(MissionInfoParent);

                //удаление попапа
                if (m_TextWindowInstance != null)
                {
                    m_TextWindowInstance.CloseWndHandler();
                }

                if (GameSettings.Instance.Stars < 1)
                {
                    ActiveDifficultyButton();
                }


                if (ms == MissionState.NotPlayd)
                {
                    UIButtonClick.difficultyLevel = 0;
                    OnDifficultySelect();
                }
                else
                {
                    // уже кликали на меню, запомнили уровень и выбрали его
                    UIButtonClick.difficultyLevel = (int)MissionsInfo.CurMissionDifficulty;
                    OnDifficultySelect();
                }
            }
        }
        private void ActiveDifficultyButton()
        {

        }

        /// <summary>
        /// Resets every difficulty button to its inactive look and then highlights the one at
        /// difficultyLevel. It stores that level as the mission's difficulty and shows the reward;
        /// for mission 5 at level 2, the reward is MissionReward[5].MissionReward[2].
        /// </summary>
        private void OnDifficultySelect()
        {
            for (int i = 0; i < DifficultyButtonsList.Length; i++)
            {
                DifficultyButtonsList[i].BG.spriteName = m_NotActiveSprite;
                DifficultyButtonsList[i].BG.SetDimensions((int)m_NotActiveButtonSize.x, (int)m_NotActiveButtonSize.y);
                DifficultyButtonsList[i].BG.transform.localPosition = Vector3.zero;

                DifficultyButtonsList[i].Title.alpha = 0.5f;

                DifficultyButtonsList[i].Star.gameObject.SetActive(false);
            }

            DifficultyButtonsList[UIButtonClick.difficultyLevel].Title.alpha = 1f;
            DifficultyButtonsList[UIButtonClick.difficultyLevel].Star.gameObject.SetActive(true);
            DifficultyButtonsList[UIButtonClick.difficultyLevel].BG.spriteName = m_ActiveSprite;
            DifficultyButtonsList[UIButtonClick.difficultyLevel].BG.SetDimensions((int)m_ActiveButtonSize.x, (int)m_ActiveButtonSize.y);
            // The active background is raised by m_ActiveButtonSize.z (8 units).
            DifficultyButtonsList[UIButtonClick.difficultyLevel].BG.transform.localPosition = new Vector3(0, m_ActiveButtonSize.z, 0);

            MissionsInfo.CurMissionDifficulty = (MissionDifficulty)UIButtonClick.difficultyLevel;

            rewardValue.text = "$ " + MissionsInfo.MissionReward[MissionsInfo.CurMissionIndex].MissionReward[UIButtonClick.difficultyLevel].ToString() ;
        }

        /// <summary>
        /// Shows only one popup at a time. In a test build where every available mission is
        /// starred, it shows the version tooltip; otherwise it shows the locked-mission text and
        /// clears the selection.
        /// </summary>
        void ShowToolTip()
        {
            if (m_TextWindowInstance == null)
            {
                if (openMissions >= count && Versions.Instance.TestVesrion)
                {
                    ShowVersionToolTip();
                }
                else if (openMissions < count || !Versions.Instance.TestVesrion)
                {
                    m_TextWindowInstance = WindowsManager.Instance.ShowTutorialRightWindow(RootPanel.gameObject);

                    TutorialTextWindow tutorialText = m_TextWindowInstance.GetComponent<TutorialTextWindow>();
                    tutorialText.Text.text = LocalizationManager.GetText("TTcmtext 1");

                    // Clicking the popup text closes the popup.
                    tutorialText.ClickHandler.OnMouseUpClick += ClickTextWnd;
                    OnTap();
                }
            }
        }

        void ClickTextWnd()
        {
            m_TextWindowInstance.CloseWndHandler();
        }

        void ShowVersionToolTip()
        {
            if (m_TextWindowInstance == null)
            {
                m_TextWindowInstance = WindowsManager.Instance.ShowVersionToolTipWindow(RootPanel.gameObject);
                OnTap();
            }
        }

        /// <summary>
        /// Missions 0 to 3 need no scroll, and only this branch clears ChooseUnitsBackSelect;
        /// higher indices scroll the map to the mission.
        /// </summary>
        void CameraFocus(int missionIndex)
        {
            if (missionIndex < 4)
            {
                if (GameSettings.Instance.ChooseUnitsBackSelect)
                {
                    GameSettings.Instance.ChooseUnitsBackSelect = false;
                }
                return; 
            }
            ScrollMap.Instance.ScrollCamera(missionIndex);       
        }

        private Vector3 GetScreenCenter()
        {
            // World point at the middle of the main camera's view, compared against the marker's
            // x.
            return Camera.main.ViewportToWorldPoint(new Vector3(0.5f, 0.5f, 0));
        }

        private void InfoClick()
        {
            m_infoWindow = true;
        }

        /// <summary>
        /// Clears the selection only while Next's destination scale is Vector3.zero.
        /// </summary>
        private void OnTap()
        {
            if (Next.GetM_DestScale() == Vector3.zero)
            {
                RiseUnselectMission();
            }
        }

        public void RiseUnselectMission()
        {
            if (OnUnselectMission != null)
            {
                OnUnselectMission();
            }
        }

        /// <summary>
        /// Undoes a selection: Back reappears and the marker moves off the map. The panel is closed
        /// with CloseHandler because its CloseWndHandler would raise this event again.
        /// </summary>
        void UnselectMissionHandler()
        {
            BackButtonParent.SetActive(true);
            (MissionInfoParent as SelectMissionInfo).CloseHandler();
            selectionRam.transform.localPosition = new Vector3(-5000, 0, selectionRam.transform.localPosition.z);
        }

        void GoNext()
        {
            // Clears any tracked map press before the scene changes.
            startMousePos = Vector3.zero;

            // Loads the unit-choice scene only on the first click.
            if (touchC == 0)
            {
                WindowsManager.Instance.ClearStack();
                touchC++;
                Application.LoadLevel("ChooseUnitsScene");
            }
        }
    }

    /// <summary>
    /// Serializable so each difficulty button's parts can be assigned in the Inspector.
    /// </summary>
    [System.Serializable]
    public class ButtonDifficulty
    {
        public UIButtonClick Button;
        public UILabel Title;
        public UISprite BG;
        public GameObject Star;
    }
}
