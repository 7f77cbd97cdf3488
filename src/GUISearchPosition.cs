/*
 * Shows a modal popup during the location search, with a countdown that starts at
 * LocationFinder.waitTime and drops by the frame time in each Update. OnGUI dims the screen and
 * shows the remaining seconds rounded to whole numbers. Its cancel button reports the search as
 * unsuccessful through guiHandler.LocationSearchFinished(false, 0).
 */
using UnityEngine;

public class GUISearchPosition : GUIPage {

	Rect MessageRect;
	Rect cancelButtonRect;
	
	public Texture2D transparent;

	float secondsCounter;

	void Start()
	{
		SetUpPage(false);
		_isPopup = true;
		CalculateRects();

		secondsCounter = LocationFinder.waitTime;
	}

	void CalculateRects()
	{
		float width, diff, buttonWidth;
		if(DeviceProperties.isTablet)
		{
			SetupPageHandlerButtons(false,false,false);

			width = 350*Screen.height/768;
			diff = 10*Screen.height/768;
			buttonWidth = 140*Screen.height/768;
			MessageRect = new Rect(Screen.width/2 - width/2, 320*Screen.height/768, width, 90*Screen.height/768);
			cancelButtonRect = new Rect(MessageRect.x + MessageRect.width/2 - buttonWidth/2, MessageRect.y + MessageRect.height + diff, buttonWidth, 30*Screen.height/768);
			
		}
		else
		{
			SetupPageHandlerButtons(false,false,false);

			width = 640*Screen.height/640;
			diff = 20*Screen.height/640;
			buttonWidth = 250*Screen.height/640;
			MessageRect = new Rect(Screen.width/2 - width/2, 200*Screen.height/640, width, 180*Screen.height/640);
			// The cancel button is centred under the message: at phone height 640 it is 250 wide,
			// starts 195 in from the message's left edge, and sits at y 200 + 180 + 20 = 400.
			cancelButtonRect = new Rect(MessageRect.x + MessageRect.width/2 - buttonWidth/2, MessageRect.y + MessageRect.height + diff, buttonWidth, 60*Screen.height/640);
		}
		
		RectOffset overflow = gSkin.GetStyle("StandartButton").overflow;
		
		MessageRect = CalculateRectOverflow(MessageRect, overflow);
		cancelButtonRect = CalculateRectOverflow(cancelButtonRect, overflow);
		
	}

	void Update()
	{
		AndroidBack();
		
		secondsCounter -= Time.deltaTime;
	}

	void  OnGUI()
	{
		GUI.skin = gSkin;
		// A fixed depth of -1 draws this popup in front of GUI drawn at higher depth values.
		GUI.depth = -1;

		DrawStandartPage();
		GUI.DrawTexture(new Rect(0,0,Screen.width, Screen.height), transparent);
		// Format "0" rounds, so 4.6 seconds remaining shows as 5 s.
		GUI.Box(MessageRect, LanguageManager.GetString("locationSearch")+"\n\n"+secondsCounter.ToString("0")+" s","StandartButtonCentered");

		if(GUI.Button(cancelButtonRect, LanguageManager.GetString("cancel"),"StandartButtonCentered"))
		{
			guiHandler.LocationSearchFinished(false,0);
		}
	}
}
