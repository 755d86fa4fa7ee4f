/*
 * A window whose close button raises OnClose before closing through the base class, and whose buy
 * button opens the market URL held by Versions.Instance.
 */
using UnityEngine;

namespace melritec.unity.cosmo
{
public class VersionWindow : BaseWindow {
	
	public delegate void CloseHandler();
	public event CloseHandler OnClose;
	
	public UILabel Title;
	public UILabel Text;
	public UILabel Text1;
	public UILabel BuyTitle;
	
	public UIButtonClick ButtonClose;
	public UIButtonClick Buy;

	// Use this for initialization
	void Awake () {
		ButtonClose.OnMouseUpClick += CloseWndHandler;
		Buy.AddCallback (OnBuy);
		// localization
		if(Versions.Instance.TestVesrion)
		{
			Title.text = LocalizationManager.GetText("BuyTitle");
			Text.text = LocalizationManager.GetText("BuyText");
			Text1.text = LocalizationManager.GetText("BuyTextRed");
			BuyTitle.text = LocalizationManager.GetText("StartSceneBuyText");
		}
	}

	private void OnBuy(){
		Application.OpenURL(Versions.Instance.appMarketURL);
	}
	
	public override void CloseWndHandler()
	{
		if(OnClose != null)
			OnClose();
		
		base.CloseWndHandler();
	}
	
}
}
