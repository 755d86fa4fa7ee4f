/*
 * Builds the achievement list screen. On Start it refreshes Achivement's open flags and values,
 * then fills block i of AchivementsList from allAchivements[i]. Each block gets its localized
 * texts, icon, reward percentage and progress bar, plus a dimmed look if locked. The unlocked
 * count and bonus total go to two summary labels, and Back returns to StartScene.
 */
using UnityEngine;
using System.Collections.Generic;

namespace melritec.unity.cosmo.achivements{
	public class AchivementWindow : BaseSceneWindow {
		public static AchivementWindow Instance;
		public GameObject parent;		
		public GameObject AchivePrefab;
		public UIButtonClick Back;
		public UILabel TitleLabel;
		public UILabel TotalUnlockedLabel;
		public UILabel TotalBonusLabel;
		public Texture ProgressBarTexture;
		public Texture BodyReachTexture;
		public UISprite title;
		public Shader grayScaleShader;
		public Shader ColShader;
		public UIRoot root;
		public List<AchiveBlock> AchivementsList = new List<AchiveBlock>();
		public List<UILabel> generalBonus = new List<UILabel>();
		public List<UILabel> openedAchive = new List<UILabel>();
		
		protected override void Awake()
		{
			base.Awake();
			Instance = this;
			Utils.createSingleton("AchivePrefab",AchivePrefab);
			// Removes the start scene's root object, when one is present, while this window is
			// open.
			if(StartScene.Instance != null)
			{
				Destroy(StartScene.Instance.parent);
			}
		}
		
		void Start()
		{
			TitleLabel.text = LocalizationManager.GetText("AchivementTitle");
			Back.AddCallback(CloseWndHandler);
			AllAchivementsShow();
		}
		
		void AllAchivementsShow()
		{
			
			// CheckAchivements appends to the open-state list, so it is cleared first to keep
			// entry i matching achievement i.
			Achivement.Instance.AchivementOpenStateList.Clear();
			Achivement.Instance.CheckAchivements();
			for(int i = 0;i<AchivementsList.Count;i++)
			{
				// Copies the shared material, so tint or alpha changes on one icon leave the
				// others unchanged.
				AchivementsList[i].AchivementIcon.material = new Material(AchivementsList[i].AchivementIcon.material);					
				AchivementsList[i].AchivementIcon.mainTexture = Achivement.Instance.allAchivements[i].texture;
				AchivementsList[i].AchivementName.text = LocalizationManager.GetText(Achivement.Instance.allAchivements[i].achivementName);
				AchivementsList[i].AchivementDescription.text = LocalizationManager.GetText(Achivement.Instance.allAchivements[i].achivementName+"D");
				
				AchivementsList[i].RewardTitle.text = LocalizationManager.GetText("Reward1")+"\n+";
				AchivementsList[i].RewardDescription.text = Achivement.Instance.allAchivements[i].achiveValue.ToString()+"% " + LocalizationManager.GetText("Reward2");
								
				// Locked achievements get a muted blue text tint, the inactive title sprite and
				// border, and a half-transparent icon.
				if(!Achivement.Instance.AchivementOpenStateList[i])
				{		
					AchivementsList[i].AchivementOpenIcon.gameObject.SetActive(false);
										
					Color color = new Color(112f/255f,171f/255f,191f/255f,1);					
					
					AchivementsList[i].AchivementDescription.color =color;
					AchivementsList[i].RewardTitle.color = color;
					AchivementsList[i].RewardDescription.color = color;
					
					AchivementsList[i].Title.spriteName = "Achivement Title Not active";	
					AchivementsList[i].BorderNotActive.gameObject.SetActive(true);
					AchivementsList[i].BorderActive.gameObject.SetActive(false);
										
					AchivementsList[i].AchivementIcon.material = new Material(AchivementsList[i].AchivementIcon.material);
					AchivementsList[i].AchivementIcon.alpha = 0.5f;				
					
				}
				else
				{
					// m_openedAchiveValue starts at 0 and only Start calls this method, so
					// unlocked entries are counted once.
					m_openedAchiveValue++;
				}	
				// This is the fraction of the target reached, capped at 1: 7 of 10 gives 0.7 and
				// 15 of 10 gives 1. The light marker moves the same fraction of BarSize along the
				// bar.
				var progress = Mathf.Clamp(((float)Achivement.Instance.currentAchiveValue[i]/Achivement.Instance.allAchivements[i].reachValue),0f,1f);
				AchivementsList[i].ProgressBarFG.fillAmount = progress;
				AchivementsList[i].ProgressBarLight.transform.localPosition = new Vector3(AchivementsList[i].BarSize*progress,AchivementsList[i].ProgressBarLight.transform.localPosition.y,AchivementsList[i].ProgressBarLight.transform.localPosition.z);
			}
			
	
			// Bracketed hex codes switch the label colour; the totals 20 and 25% are fixed text.
			TotalUnlockedLabel.text = LocalizationManager.GetText("AllAChivements")+" [10d919]"+m_openedAchiveValue+"[ffffff] "+LocalizationManager.GetText("AllAChivements1")+"[10d919] 20";
			TotalBonusLabel.text = LocalizationManager.GetText("AllReward")+" [10d919]"+PlayerPrefs.GetFloat("achivementBonus")+"% [ffffff]"+LocalizationManager.GetText("AllReward1")+"[10d919] 25%";
		}
		private int m_openedAchiveValue;
		private int touchC;
		public override void CloseWndHandler ()
		{
			// Counts the first press, so repeated presses while the scene loads do not load it
			// again.
			if(touchC == 0)
			{
				touchC++;
				Application.LoadLevel("StartScene");
			}
			
		}
	}
}
