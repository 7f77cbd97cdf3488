/*
 * Shows a popup help box over a dimmed screen, with a localized title and a help text chosen by
 * the id of the page at index 1 of guiHandler.openPages. Start lays out the rects for tablet or
 * phone, then picks the text, and calls FadeOut when that page has no help. OnGUI draws a
 * page-wide empty button that goes back on a tap, then the overlay texture, the box and the
 * labels. On tablets it also draws a confirm button that goes back through guiHandler.
 */
using UnityEngine;

//Stackable 

public class GUIHelpPage : GUIPage {

	public Texture2D transparentWhite;
	
	Rect helpBoxRect;
	
	Rect helpConfirmButtonRect;
	Rect helpTitleRect;
	Rect helpTextRect;
	string helpString;

	
	
	void Start () {
		SetUpPage(false);
		
		_isPopup = true;
		
		CalculateRects();
		GetHelpTextandFormat();
		SetupPageHandlerButtons(false, false, false);
	}
	
	/// <summary>
	/// Sizes scale with Screen.height against a 768 (tablet) or 640 (phone) reference in integer
	/// arithmetic. On a 1024x768 tablet gap is 10, the box is (242, 200, 540, 250), and the confirm
	/// button sits 20 below it at (492, 470, 40, 32).
	/// </summary>
	void CalculateRects(){
		float gap; 
		if(DeviceProperties.isTablet){
			gap = 10*Screen.height/768;
			helpBoxRect = new Rect(Screen.width/2-270*Screen.height/768, 200*Screen.height/768, 540*Screen.height/768, 250*Screen.height/768);
			helpConfirmButtonRect = new Rect(helpBoxRect.x + helpBoxRect.width/2-20*Screen.height/768, helpBoxRect.y+helpBoxRect.height + 2*gap, 40*Screen.height/768, 32*Screen.height/768);
			helpTitleRect = new Rect(helpBoxRect.x + gap*2, helpBoxRect.y + gap*2, helpBoxRect.width - gap*4, gap*1);
			helpTextRect = new Rect(helpBoxRect.x+2*gap, helpTitleRect.y + helpTitleRect.height + 2*gap, helpBoxRect.width-gap*4, 165*Screen.height/768);
		}else{
			gap = 20*Screen.height/640;
			helpBoxRect = new Rect(Screen.width/2-400*Screen.height/640, 120*Screen.height/640, 800*Screen.height/640, 400*Screen.height/640);
			helpConfirmButtonRect = new Rect(helpBoxRect.x + helpBoxRect.width/2-20*Screen.height/640, helpBoxRect.y+helpBoxRect.height + gap, 80*Screen.height/640, 60*Screen.height/640);
			helpTitleRect = new Rect(helpBoxRect.x + gap, helpBoxRect.y + gap, helpBoxRect.width - gap*2, gap*1);
			helpTextRect = new Rect(helpBoxRect.x+gap, helpBoxRect.y + gap*3, helpBoxRect.width-gap*2, 165*Screen.height/768);
		}
		
		// Only the box and the confirm button get the overflow of the StandartButton style; the
		// title and text rects keep their raw values.
		RectOffset buttonStyleoffset = gSkin.GetStyle("StandartButton").overflow;
		helpBoxRect = CalculateRectOverflow(helpBoxRect, buttonStyleoffset);
		helpConfirmButtonRect = CalculateRectOverflow(helpConfirmButtonRect, buttonStyleoffset);
	}
	
	void GetHelpTextandFormat(){
		// Any other page id means there is no help text, so helpString stays null and the popup
		// fades out.
		switch (guiHandler.openPages[1].pageId) {
		case GUIPageToOpen.SceneNavigation :
			//navigation for the interactive scenes from with plugin without 
			helpString = LanguageManager.GetString("sceneLoadHelpiPad");
			break;
		case GUIPageToOpen.SceneInfo :
			//the picture of an interactive scene
			helpString = LanguageManager.GetString("sceneImageHelp");
			break;
		case GUIPageToOpen.FurnitureScene :
			//the interactive scene
			helpString = LanguageManager.GetString("interactiveSceneHelp");
			break;
		default :
			//special case: there is no help to display
			FadeOut();
			break;
		}
	}

	
	void Update() {
	
	}
	
	void OnGUI () {
		GUI.skin = gSkin;
		GUI.depth = gDepth;
		
		DrawStandartPage();
		
		// This invisible button is drawn before the overlay and box and spans PageRect, so a tap
		// on it leaves the popup.
		if(GUI.Button(PageRect,string.Empty)) Backwards();
		
		GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), transparentWhite);
		GUI.Box(helpBoxRect, string.Empty, "StandartButton");
		
		GUI.Label(helpTitleRect, LanguageManager.GetString("help"), "FontBoldWhite36");
		GUI.Label(helpTextRect, helpString, "FontRegularWhite28");
		
		if(DeviceProperties.isTablet){
			if(GUI.Button(helpConfirmButtonRect, LanguageManager.GetString("confirm"), "StandartButtonCentered")) guiHandler.Backwards();
		}
	}
}
