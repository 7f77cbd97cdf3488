/*
 * Shows a loading popup. Start opens the native Android progress dialog, titled with the localized
 * "loading" string and carrying the message in ActiveObjects.loading, and OnDestroy hides it
 * again. Each frame OnGUI covers the whole screen with the transparentWhite texture.
 */
using UnityEngine;

//newstackable 

public class GUILoadingPage : GUIPage {
	
	public Texture2D transparentWhite;
	
	Rect loadingBoxRect;
	
	Rect loadingTitleRect;
	Rect loadingTextRect;
	string loadingString;

	
	
	void Start () {
		SetUpPage(false);
		
		_isPopup = true;
		
		CalculateRects();
		SetupPageHandlerButtons(false, false, false);
		loadingString = "loading...";
		Debug.Log("LOADING PAGE");
		
		// This is set after SetUpPage and applied in OnGUI. A lower GUI.depth draws in front, so
		// this page sits above pages with a higher depth.
		gDepth = -1;
		EtceteraAndroid.showProgressDialog(LanguageManager.GetString("loading"), ActiveObjects.loading);
	}
	
	void CalculateRects(){
		float gap; 
		if(DeviceProperties.isTablet){
			// At a tablet height of 768, gap is 10 and the box is (Screen.width/2-225, 280, 450,
			// 150) before the overflow adjustment.
			gap = 10*Screen.height/768;
			loadingBoxRect = new Rect(Screen.width/2-225*Screen.height/768, 280*Screen.height/768, 450*Screen.height/768, 150*Screen.height/768);
			loadingTitleRect = new Rect(loadingBoxRect.x + gap*2, loadingBoxRect.y + gap*2, loadingBoxRect.width - gap*4, gap*1);
			loadingTextRect = new Rect(loadingBoxRect.x+2*gap, loadingTitleRect.y + loadingTitleRect.height + 2*gap, loadingBoxRect.width-gap*4, 165*Screen.height/768);
		}else{
			gap = 20*Screen.height/640;
			loadingBoxRect = new Rect(Screen.width/2-250*Screen.height/640, 180*Screen.height/640, 500*Screen.height/640, 200*Screen.height/640);
			loadingTitleRect = new Rect(loadingBoxRect.x + gap, loadingBoxRect.y + gap, loadingBoxRect.width - gap*2, gap*1);
			loadingTextRect = new Rect(loadingBoxRect.x+gap, loadingBoxRect.y + gap*3, loadingBoxRect.width-gap*2, 165*Screen.height/768);
		}
		
		RectOffset buttonStyleoffset = gSkin.GetStyle("StandartButton").overflow;
		loadingBoxRect = CalculateRectOverflow(loadingBoxRect, buttonStyleoffset);
		
	}
	
	
	void Update() {
	
	}
	
	void OnGUI () {
		GUI.skin = gSkin;
		GUI.depth = gDepth;
		
		DrawStandartPage();
		
		GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), transparentWhite);
	}
	
	void OnDestroy() {
		EtceteraAndroid.hideProgressDialog();
	}
}
