/*
 * Shows a modal popup while the scene screenshot is saved, driven by SaveManager's save-status
 * event. Start lays out the rectangles, subscribes ChangeSaveStatus and then calls it with status
 * 0 itself, which opens the native progress dialog. Status 2 hides the dialog, turns on the
 * message box that OnGUI draws, and asks guiHandler to load the main scene with the scene image.
 * The subscription is removed both in UnregisterListeners and in OnDestroy; in C# removing a
 * handler that is no longer attached does nothing, so the second removal is harmless.
 */
using UnityEngine;

public class GUISaveScene : GUIPage {

	Rect MessageRect;
	Rect showButtonRect;
	Rect continueButtonRect;
	
	string saveStatusString;
	bool imagesavingDone;
	

	public Texture2D transparent;

	void Start()
	{
		SetUpPage(false);
		_isPopup = true;
		CalculateRects();

		SaveManager.OnSaveStatusChanged+= ChangeSaveStatus;

		ChangeSaveStatus(0);
	}

	void ChangeSaveStatus(int saveStatus)
	{
		// Every call clears the done flag, so only status 2 leaves the message box visible; any
		// other value only clears the flag.
		imagesavingDone = false;

		switch(saveStatus)
		{
			case 0:
				saveStatusString = LanguageManager.GetString("takeScreenshot")+"\n\n\n";
				EtceteraAndroid.showProgressDialog(LanguageManager.GetString("saveQuestionTitle"), LanguageManager.GetString("takeScreenshot"));
			break;
			case 1:
				saveStatusString = LanguageManager.GetString("saveScreenshot")+"\n\n\n";
			break;
			case 2:
				saveStatusString = LanguageManager.GetString("ScreenshotSaved")+"\n\n\n";
				imagesavingDone = true;
				EtceteraAndroid.hideProgressDialog();
				guiHandler.LoadMainSceneWithSceneImage();

				break;
		}
	}

	protected override void UnregisterListeners() {
		SaveManager.OnSaveStatusChanged-= ChangeSaveStatus;
	}

	void OnDestroy()
	{
		SaveManager.OnSaveStatusChanged-= ChangeSaveStatus;
	}

	void CalculateRects()
	{
		float width, diff;
		if(DeviceProperties.isTablet)
		{
			SetupPageHandlerButtons(false,false,false);


			// Tablet sizes are designed for a 768-pixel height and scaled by Screen.height/768 in
			// integer arithmetic, e.g. at height 1080 the width is 350*1080/768 = 492 after
			// truncation.
			width = 350*Screen.height/768;
			diff = 10*Screen.height/768;
			MessageRect = new Rect(Screen.width/2 - width/2, 320*Screen.height/768, width, 90*Screen.height/768);

			showButtonRect = new Rect(MessageRect.x, MessageRect.y + MessageRect.height + diff, 140*Screen.height/768, 30*Screen.height/768);
			// The continue button fills the rest of the message width: at height 768 that is 350 -
			// (140 + 10) = 200.
			continueButtonRect = new Rect(showButtonRect.x + showButtonRect.width + diff, MessageRect.y + MessageRect.height + diff, (MessageRect.x + MessageRect.width) - (showButtonRect.x + showButtonRect.width + diff), 30*Screen.height/768);
	
		}
		else
		{
			SetupPageHandlerButtons(false,true,false);

			// Phone sizes use a 640-pixel design height, so the width here is exactly
			// Screen.height.
			width = 640*Screen.height/640;
			diff = 20*Screen.height/640;
			MessageRect = new Rect(Screen.width/2 - width/2, 200*Screen.height/640, width, 180*Screen.height/640);

			showButtonRect = new Rect(MessageRect.x, MessageRect.y + MessageRect.height + diff, 250*Screen.height/640, 60*Screen.height/640);
			continueButtonRect = new Rect(showButtonRect.x + showButtonRect.width + diff, MessageRect.y + MessageRect.height + diff, (MessageRect.x + MessageRect.width) - (showButtonRect.x + showButtonRect.width + diff), 60*Screen.height/640);
		}


		RectOffset overflow = gSkin.GetStyle("StandartButton").overflow;

		MessageRect = CalculateRectOverflow(MessageRect, overflow);

		showButtonRect = CalculateRectOverflow(showButtonRect, overflow);
		continueButtonRect = CalculateRectOverflow(continueButtonRect, overflow);
	}




	void OnGUI()
	{
		GUI.skin = gSkin;
		GUI.depth = gDepth;

		DrawStandartPage();


		GUI.DrawTexture(new Rect(0,0,Screen.width, Screen.height), transparent);

		if(imagesavingDone)
			GUI.Box(MessageRect, saveStatusString, "StandartButtonCentered");

	

	}

}
