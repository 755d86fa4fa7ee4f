/*
 * Tracks gameplay counters saved in PlayerPrefs and unlocks achievements when a counter reaches
 * its target. Game code adds to a counter by assigning to one of the int properties. The setter
 * adds the value to the saved total. When the total hits the target, the setter grants the reward
 * through AchivementType.SetBonusValue, reports the unlock to Google Play and shows a pop-up.
 * In-mission pop-ups are queued on achivStack: only the first push opens a window, and
 * AchivementManager.OnClose shows the rest. CheckAchivements rebuilds the open flags and current
 * values from PlayerPrefs for the achievement list screen.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace melritec.unity.cosmo.achivements{
	/// <summary>
	/// Other classes reach this through the static Instance set in Awake, and Start keeps it across
	/// scene loads.
	/// </summary>
	public class Achivement : MonoBehaviour {
		public static Achivement Instance;		
		/// <summary>
		/// allAchivements is indexed by fixed slots: 0 to 2 hold total kills and 3 to 19 hold the
		/// single counters. Its inspector order must match the indices hard-coded in the setters
		/// and in CheckAchivements.
		/// </summary>
		public List<AchivementType> killedUnitAchivement = new List<AchivementType>();
		public List<AchivementType> allUnitsUpgrade = new List<AchivementType>();
		/// <summary>
		/// Pop-ups waiting to be shown during play. The bottom entry is the one on screen, OnClose
		/// pops newer entries from the top, and the stack is cleared when only the bottom one is
		/// left.
		/// </summary>
		public Stack<AchivementType> achivStack = new Stack<AchivementType>();
		public List<AchivementType> allAchivements = new List<AchivementType>();
		/// <summary>
		/// Parallel to allAchivements. CheckAchivements fills this list with Add, so it must be
		/// cleared before each call. currentAchiveValue is written by index and needs 20 entries
		/// set up in advance.
		/// </summary>
		public List<bool> AchivementOpenStateList = new List<bool>();
		public List<int> currentAchiveValue = new List<int>();
		
		/// <summary>
		/// In-memory copies of the saved counters, loaded by CheckAchivements. Apart from
		/// killedUnits and earnMoney, the setters work from PlayerPrefs rather than from these
		/// fields.
		/// </summary>
		private int m_killedUnitsCount;
		private int m_killedUnitsWithFighter;
		private int m_killedUnitsWithArt;
		private int m_killedUnitsWithCaptain;
		private int m_killedUnitsWithBackShoot;
		private int m_firstUpgradeCount;
		private int m_allUnitsUpgradeCount;
		private int m_missionsComplete;
		private int m_missionsCompleteWithoutLost;
		private int m_collector;
		private int m_buy;
		private int m_teleportation;
		private int m_bomb;
		private int m_hostage;
		private int m_caravan;
		private int m_earnedMoney;		
		private int m_building;
		private int m_save;
		
		/// <summary>
		/// Prefab carrying an AchivementManager, instantiated for each pop-up.
		/// </summary>
		public GameObject achiveWindow;
		
		/// <summary>
		/// Reading gives 0. Assigning adds the value to the running kill total instead of replacing
		/// it, so killedUnits = 1 counts one kill.
		/// </summary>
		public int killedUnits{
			get{
				return 0;
			}
			set{
				// Relies on m_killedUnitsCount having been loaded from the saved key by
				// CheckAchivements at Start. The new total is saved at once.
				m_killedUnitsCount += value;
				PlayerPrefs.SetInt("killedUnits",m_killedUnitsCount);				
				// The first three entries of allAchivements are kill-count milestones checked by
				// exact match, so each fires once. With a reachValue of 10, going from 9 to 10
				// unlocks it, and later totals of 11 and up do not.
				for(int i=0;i<3;i++)
				{					
					if(m_killedUnitsCount == allAchivements[i].reachValue)
					{						
						allAchivements[i].SetBonusValue(allAchivements[i].achiveValue);
						achivStack.Push(allAchivements[i]);
						// Only the push that makes the stack non-empty opens a window; later
						// pushes wait for OnClose to show them.
						if(achivStack.Count == 1)
						{							
						  	var a = achivStack.Peek();
						 	StartCoroutine(ShowScreen(a.achivementName,a.reachValue.ToString(),a.texture,a.googlePlayID));							
						}						
						Show(allAchivements[i]);																		
					}
				}					
			}
		}
		
		/// <summary>
		/// Each property below works the same way: the getter returns 0, and the setter passes the
		/// added amount, its save key and its fixed allAchivements slot to ShowInGame or
		/// ShowInChooseUnits.
		/// </summary>
		public int killedUnitsFighter{
			get
			{
				return 0;
			}
			set
			{
				ShowInGame(m_killedUnitsWithFighter,value,"m_killedUnitsWithFighter",allAchivements[3]);			
			}
		}
		
		public int killedUnitsArt{
			get{
				return 0;	
			}
			set{
				ShowInGame(m_killedUnitsWithArt,value,"m_killedUnitsWithArt",allAchivements[5]);			
			}
		}
		
		public int killedUnitsCaptain{
			get{
				return 0;	
			}
			set{
				ShowInGame(m_killedUnitsWithCaptain,value,"m_killedUnitsWithCaptain",allAchivements[6]);			
			}
		}
		
		public int killedUnitsBackShoot{
			get{
				return 0;	
			}
			set{
				ShowInGame(m_killedUnitsWithBackShoot,value,"m_killedUnitsWithBackShoot",allAchivements[4]);			
			}
		}
		
		public int collectBonus{
			get{
				return 0;
			}
			set{
				ShowInGame(m_collector,value,"m_collector",allAchivements[11]);			
			}
		}
		
		public int buyPower{
			get{
				return 0;
			}
			set{
				ShowInGame(m_buy,value,"m_buy",allAchivements[12]);
			}
		}
		
		public int completeMissions{
			get{
				return 0;	
			}
			set{
				ShowInGame(m_missionsComplete,value,"m_missionsComplete",allAchivements[9]);				
			}
		}
		
		public int completeMissionsWithoutLost{
			get{
				return 0;	
			}
			set{
				ShowInGame(m_missionsCompleteWithoutLost,value,"m_missionsCompleteWithoutLost",allAchivements[10]);				
			}
		}
		
		/// <summary>
		/// Upgrade counters use ShowInChooseUnits. Its pop-up does not go through achivStack and
		/// appears under the unit chooser's camera.
		/// </summary>
		public int firstUpgradeUnit{
			get{
				return 0;	
			}
			set{
				ShowInChooseUnits(m_firstUpgradeCount,value,"m_firstUpgradeCount",allAchivements[7]);
			}
		}
		
		public int allUpgradeUnit{
			get{
				return 0;	
			}
			set{
				ShowInChooseUnits(m_allUnitsUpgradeCount,value,"m_allUnitsUpgradeCount",allAchivements[8]);
			}
		}
		
		public int teleport{
			get{
				return 0;	
			}
			set{
				ShowInGame(m_teleportation,value,"m_teleportation",allAchivements[13]);
			}
		}
		
		public int bomb{
			get{
				return 0;	
			}
			set{
				ShowInGame(m_bomb,value,"m_bomb",allAchivements[14]);
			}
		}
		
		public int hostageMake{
			get{
				return 0;	
			}
			set{
				ShowInGame(m_hostage,value,"m_hostage",allAchivements[15]);
			}
		}
		
		public int caravan{
			get{
				// Unlike the other counters, this getter returns the saved total, which the setter
				// keeps up to date.
				return PlayerPrefs.GetInt("m_caravan");	
			}
			set{
				ShowInGame(m_caravan,value,"m_caravan",allAchivements[16]);
			}
		}				
		
		public int earnMoney
		{
			get
			{
				return 0;
			}
			set
			{			
				// The money check uses >=, so a single large payment still unlocks. With a
				// reachValue of 1000, a total of 900 plus 250 gives 1150 and opens it. The total
				// is saved under m_g, which CheckAchivements reads back.
				m_earnedMoney += value;
				PlayerPrefs.SetInt("m_g",m_earnedMoney);								
				if(PlayerPrefs.GetInt("m_gOpen") == 0 && m_earnedMoney >= allAchivements[17].reachValue)
				{							
					allAchivements[17].SetBonusValue(allAchivements[17].achiveValue);
					achivStack.Push(allAchivements[17]);
					if(achivStack.Count == 1)
					{		
						var a = achivStack.Peek();
						StartCoroutine(ShowScreen(a.achivementName,a.reachValue.ToString(),a.texture,a.googlePlayID));
					}										
					// Set whether this call starts the window or the pop-up waits in the queue, so
					// a later set never grants the bonus again.
					PlayerPrefs.SetInt("m_gOpen",1);
					Show(allAchivements[17]);									
				}
			}
		}
		
		public int building
		{
			get{
				return 0;	
			}
			set{
				ShowInGame(m_building,value,"m_building",allAchivements[18]);
			}
		}
		
		public int save
		{
			get{
				return 0;	
			}
			set{
				ShowInGame(m_save,value,"m_save",allAchivements[19]);		
						
			}
		}
		
		/// <summary>
		/// Assigned in Awake so that other objects' Start methods can already use Instance.
		/// </summary>
		void Awake(){
			Instance = this;	
		}					
		
		void Start () {			
			// Keeps the object alive across scene loads. CheckAchivements then loads every saved
			// counter into the fields and flags.
			DontDestroyOnLoad(this);
			CheckAchivements();				
		}
		
		//Achivement Counter (sv to file)
		void ShowInGame(int achiveCurrentValue,int newValue,string achiveKey,AchivementType achivement)
		{
			// The first parameter is replaced by the saved count under achiveKey, so the value
			// passed in has no effect and the private field stays as it was. Example: saved 4 and
			// newValue 1 gives 5, which is saved. With a reachValue of 5 the achievement then
			// unlocks, is queued and is reported.
			achiveCurrentValue = PlayerPrefs.GetInt(achiveKey);
			achiveCurrentValue += newValue;		
			PlayerPrefs.SetInt(achiveKey,achiveCurrentValue);
			
			if(achiveCurrentValue == achivement.reachValue)
			{										
				achivement.SetBonusValue(achivement.achiveValue);
				achivStack.Push(achivement);
				if(achivStack.Count == 1)
				{		
					var a = achivStack.Peek();
					StartCoroutine(ShowScreen(a.achivementName,a.reachValue.ToString(),a.texture,a.googlePlayID));
				}				
				Show(achivement);								
			}			
		}
		
		//Achivement in unit chooser panel
		void ShowInChooseUnits(int achiveCurrentValue,int newValue,string achiveKey,AchivementType achivement)
		{			
			// Same counting as ShowInGame, but the pop-up starts directly after a 0.5 s delay. Its
			// reward line shows achiveValue as a percentage.
			achiveCurrentValue = PlayerPrefs.GetInt(achiveKey);
			achiveCurrentValue += newValue;		
			PlayerPrefs.SetInt(achiveKey,achiveCurrentValue);
			
			if(achiveCurrentValue == achivement.reachValue)
			{										
				achivement.SetBonusValue(achivement.achiveValue);
				StartCoroutine(ShowScreenInChooseUnits(achivement.achivementName,achivement.achiveValue.ToString(),achivement.texture,achivement.googlePlayID));				
				Show(achivement);								
			}			
		}
		
		public IEnumerator ShowScreen(string name,string reachValue,Texture2D texture, string heyzapID)
		{						
			// Yields once before building the window, so the caller's frame finishes first.
			yield return new WaitForSeconds(0);
			GameObject _window = Instantiate(achiveWindow,new Vector3(0,0,0),Quaternion.identity) as GameObject;
			
			if(InputManager.Instance.camera_ != null)
			{
				_window.transform.parent = InputManager.Instance.camera_.transform;
			}
			// Starts above the view at y 550; AchivementManager.Init slides it down to y 0.
			_window.transform.localPosition = new Vector3(0,550,1000);
			_window.transform.localScale = Vector3.one;
			
			AchivementManager achivMan = _window.GetComponent<AchivementManager>();	
			// The title comes from the achievement name as a localization key, and the description
			// from the name with D appended.
			achivMan.name_.text = LocalizationManager.GetText(name);			
			achivMan.achivementValue.text = LocalizationManager.GetText(name+"D");	
			achivMan.icon.mainTexture = texture;
            achivMan.HeyzapID = heyzapID;
			achivMan.Init();
		}
		
		public IEnumerator ShowScreenInChooseUnits(string name,string reachValue,Texture2D texture,string heyzapId)
		{
			yield return new WaitForSeconds(0.5f);
			GameObject _window = Instantiate(achiveWindow) as GameObject;
			_window.transform.parent = ChooseUnitsManager.Instance.AchivementCamera.transform;
			_window.transform.localPosition = new Vector3(0,550,1000);
			_window.transform.localScale = Vector3.one;
			AchivementManager achivMan = _window.GetComponent<AchivementManager>();	
			achivMan.name_.text = LocalizationManager.GetText(name);
			achivMan.achivementValue.text = LocalizationManager.GetText(name+"D");
			achivMan.RewardTitle.text = LocalizationManager.GetText("Reward1");
			// Here reachValue carries the reward percentage, so an achiveValue of 5 reads as 5%
			// followed by the Reward2 text.
			achivMan.Reach.text = reachValue+"% "+LocalizationManager.GetText("Reward2");
			achivMan.icon.mainTexture = texture;
            achivMan.HeyzapID = heyzapId;
			achivMan.Init();
		}
		//To check achivements
		public void CheckAchivements()
		{
			// Each block loads one saved counter and sets openAchiv when it has reached reachValue
			// (>=). It then appends the flag and records the raw value. Flags are appended in slot
			// order 0 to 19, which lines up with allAchivements only while killedUnitAchivement
			// holds the three kill milestones.
			m_killedUnitsCount = PlayerPrefs.GetInt("killedUnits");
			// Every kill milestone compares against the same total. A total of 60 with targets 10,
			// 50 and 100 opens the first two.
			for(int i=0;i<killedUnitAchivement.Count;i++)
			{				
				if(m_killedUnitsCount >= killedUnitAchivement[i].reachValue)
				{
					killedUnitAchivement[i].openAchiv = true;
				}
				else
				{
					killedUnitAchivement[i].openAchiv = false;
				}
				AchivementOpenStateList.Add(killedUnitAchivement[i].openAchiv);
				currentAchiveValue[i] = m_killedUnitsCount;
			}
			
			m_killedUnitsWithFighter = PlayerPrefs.GetInt("m_killedUnitsWithFighter");
			if(m_killedUnitsWithFighter >= allAchivements[3].reachValue)
			{
				allAchivements[3].openAchiv = true;
			}
			else
			{
				allAchivements[3].openAchiv = false;
			}			
			AchivementOpenStateList.Add(allAchivements[3].openAchiv);
			currentAchiveValue[3] = m_killedUnitsWithFighter;
						
			m_killedUnitsWithBackShoot = PlayerPrefs.GetInt("m_killedUnitsWithBackShoot");
			if(m_killedUnitsWithBackShoot >= allAchivements[4].reachValue)
			{
				allAchivements[4].openAchiv = true;
			}
			else
			{
				allAchivements[4].openAchiv = false;
			}			
			AchivementOpenStateList.Add(allAchivements[4].openAchiv);
			currentAchiveValue[4] = m_killedUnitsWithBackShoot;
			
			
			m_killedUnitsWithArt = PlayerPrefs.GetInt("m_killedUnitsWithArt");
			if(m_killedUnitsWithArt >= allAchivements[5].reachValue)
			{
				allAchivements[5].openAchiv = true;
			}
			else
			{
				allAchivements[5].openAchiv = false;
			}		
			AchivementOpenStateList.Add(allAchivements[5].openAchiv);
			currentAchiveValue[5] = m_killedUnitsWithArt;
			
			m_killedUnitsWithCaptain = PlayerPrefs.GetInt("m_killedUnitsWithCaptain");
			if(m_killedUnitsWithCaptain >= allAchivements[6].reachValue)
			{
				allAchivements[6].openAchiv = true;
			}
			else
			{
				allAchivements[6].openAchiv = false;
			}					
			AchivementOpenStateList.Add(allAchivements[6].openAchiv);
			currentAchiveValue[6] = m_killedUnitsWithCaptain;
			
			m_firstUpgradeCount = PlayerPrefs.GetInt("m_firstUpgradeCount");
			if(m_firstUpgradeCount >= allAchivements[7].reachValue)
			{
				allAchivements[7].openAchiv = true;
			}
			else
			{
				allAchivements[7].openAchiv = false;
			}
			AchivementOpenStateList.Add(allAchivements[7].openAchiv);
			currentAchiveValue[7] = m_firstUpgradeCount;
			
			m_allUnitsUpgradeCount = PlayerPrefs.GetInt("m_allUnitsUpgradeCount");
			if(m_allUnitsUpgradeCount >= allAchivements[8].reachValue)
			{
				allAchivements[8].openAchiv = true;
			}
			else
			{
				allAchivements[8].openAchiv = false;
			}			
			AchivementOpenStateList.Add(allAchivements[8].openAchiv);
			currentAchiveValue[8] = m_allUnitsUpgradeCount;			
			
			m_missionsComplete = PlayerPrefs.GetInt("m_missionsComplete");
			if(m_missionsComplete >= allAchivements[9].reachValue)
			{
				allAchivements[9].openAchiv = true;
			}
			else
			{
				allAchivements[9].openAchiv = false;
			}		
			AchivementOpenStateList.Add(allAchivements[9].openAchiv);
			currentAchiveValue[9] = m_missionsComplete;
			
			m_missionsCompleteWithoutLost = PlayerPrefs.GetInt("m_missionsCompleteWithoutLost");
			if(m_missionsCompleteWithoutLost >= allAchivements[10].reachValue)
			{
				allAchivements[10].openAchiv = true;
			}
			else
			{
				allAchivements[10].openAchiv = false;
			}							
			AchivementOpenStateList.Add(allAchivements[10].openAchiv);
			currentAchiveValue[10] = m_missionsCompleteWithoutLost;
			
			m_collector = PlayerPrefs.GetInt("m_collector");
			if(m_collector >= allAchivements[11].reachValue)
			{
				allAchivements[11].openAchiv = true;
			}
			else
			{
				allAchivements[11].openAchiv = false;
			}			
			AchivementOpenStateList.Add(allAchivements[11].openAchiv);
			currentAchiveValue[11] = m_collector;	
			
			m_buy = PlayerPrefs.GetInt("m_buy");
			if(m_buy >= allAchivements[12].reachValue)
			{
				allAchivements[12].openAchiv = true;
			}
			else
			{
				allAchivements[12].openAchiv = false;
			}			
			AchivementOpenStateList.Add(allAchivements[12].openAchiv);
			currentAchiveValue[12] = m_buy;	
			
			m_teleportation = PlayerPrefs.GetInt("m_teleportation");
			if(m_teleportation >= allAchivements[13].reachValue)
			{
				allAchivements[13].openAchiv = true;
			}
			else
			{
				allAchivements[13].openAchiv = false;
			}			
			AchivementOpenStateList.Add(allAchivements[13].openAchiv);
			currentAchiveValue[13] = m_teleportation;						
			
			m_bomb = PlayerPrefs.GetInt("m_bomb");
			if(m_bomb >= allAchivements[14].reachValue)
			{
				allAchivements[14].openAchiv = true;
			}
			else
			{
				allAchivements[14].openAchiv = false;
			}			
			AchivementOpenStateList.Add(allAchivements[14].openAchiv);
			currentAchiveValue[14] = m_bomb;	
			
			m_hostage = PlayerPrefs.GetInt("m_hostage");
			if(m_hostage >= allAchivements[15].reachValue)
			{
				allAchivements[15].openAchiv = true;
			}
			else
			{
				allAchivements[15].openAchiv = false;
			}			
			AchivementOpenStateList.Add(allAchivements[15].openAchiv);
			currentAchiveValue[15] = m_hostage;	
			
			m_caravan = PlayerPrefs.GetInt("m_caravan");
			if(m_caravan >= allAchivements[16].reachValue)
			{
				allAchivements[16].openAchiv = true;
			}
			else
			{
				allAchivements[16].openAchiv = false;
			}		
			AchivementOpenStateList.Add(allAchivements[16].openAchiv);
			currentAchiveValue[16] = m_caravan;	
			
			m_earnedMoney = PlayerPrefs.GetInt("m_g");
			if(m_earnedMoney >= allAchivements[17].reachValue)
			{
				allAchivements[17].openAchiv = true;
			}
			else
			{
				allAchivements[17].openAchiv = false;
			}			
			AchivementOpenStateList.Add(allAchivements[17].openAchiv);
			currentAchiveValue[17] = m_earnedMoney;	
				
			m_building = PlayerPrefs.GetInt("m_building");
			if(m_building >= allAchivements[18].reachValue)
			{
				allAchivements[18].openAchiv = true;
			}
			else
			{
				allAchivements[18].openAchiv = false;
			}			
			AchivementOpenStateList.Add(allAchivements[18].openAchiv);
			currentAchiveValue[18] = m_building;
			
			m_save = PlayerPrefs.GetInt("m_save");
			if(m_save >= allAchivements[19].reachValue)
			{
				allAchivements[19].openAchiv = true;
			}
			else
			{
				allAchivements[19].openAchiv = false;
			}			
			AchivementOpenStateList.Add(allAchivements[19].openAchiv);
			currentAchiveValue[19] = m_save;	
		}
		
		void Show(AchivementType achivement)
		{					
			// The unlock is reported only while Google Play is connected. Otherwise nothing is
			// sent from here, though the local bonus and flag are already set.
			if(GooglePlayConnection.state == GPConnectionState.STATE_CONNECTED)
			{				
				SA_Singleton<GooglePlayManager>.instance.UnlockAchievementById(achivement.googlePlayID);	
				Debug.Log("Reach achivement: "+ achivement.achivementName+" "+achivement.googlePlayID);
			}
		}
		
		void Del(int param)
		{
			// Only param 1 does anything. It zeroes the kill, upgrade, mission, collector and buy
			// counters, deletes their saved keys and removes the stored bonus total.
			if(param == 1)
			{				
				m_killedUnitsCount = 0;
				PlayerPrefs.DeleteKey("killedUnits");
				
				m_killedUnitsWithFighter = 0;
				PlayerPrefs.DeleteKey("m_killedUnitsWithFighter");
				
				m_killedUnitsWithArt = 0;
				PlayerPrefs.DeleteKey("m_killedUnitsWithArt");
				
				m_killedUnitsWithCaptain = 0;
				PlayerPrefs.DeleteKey("m_killedUnitsWithCaptain");
				
				m_killedUnitsWithBackShoot = 0;
				PlayerPrefs.DeleteKey("m_killedUnitsWithBackShoot");
				
				m_firstUpgradeCount = 0;
				PlayerPrefs.DeleteKey("m_firstUpgradeCount");
				
				m_allUnitsUpgradeCount = 0;
				PlayerPrefs.DeleteKey("m_allUnitsUpgradeCount");
				
				m_missionsComplete = 0;
				PlayerPrefs.DeleteKey("m_missionsComplete");
				
				m_missionsCompleteWithoutLost = 0;
				PlayerPrefs.DeleteKey("m_missionsCompleteWithoutLost");
				
				m_collector = 0;
				PlayerPrefs.DeleteKey("m_buy");
					
				m_buy = 0;
				PlayerPrefs.DeleteKey("m_collector");
				
				PlayerPrefs.DeleteKey("achivementBonus");
			}
		}
	}
}
