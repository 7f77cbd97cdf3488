/*
 * Shows a popup asking the user to confirm quitting: a full Escape press and release while the
 * page is active closes the app, and the cancel button goes back to the previous page. Rects are
 * centred horizontally and scaled from reference screen heights.
 */
using UnityEngine;

public class GUIAndroidQuit : GUIPage 
{
    public Texture2D transparent;

	private Rect MessageRect;
	private Rect cancelButtonRect;

	private bool quitActive;

    #region unity functions
    private void Start()
	{
        SetUpPage(false);
        _isPopup = true; 
        CalculateRects();
	}

    private void CalculateRects()
    {
        float messageWith;
        float buttonBoarder;
        float cancelWith;

	    if(DeviceProperties.isTablet)
	    {
            SetupPageHandlerButtons(false, false, false);

            // Tablet example at height 768: a 350-wide message box at y 320 and 90 high, with a
            // 140-wide cancel button 10 pixels below it.
            messageWith = 350 * Screen.height / 768;
            buttonBoarder = 10 * Screen.height / 768;
            cancelWith = 140 * Screen.height / 768;

            MessageRect = new Rect((Screen.width / 2) - (messageWith / 2), 320 * Screen.height / 768, messageWith, 90 * Screen.height / 768);

            cancelButtonRect = new Rect(MessageRect.x + MessageRect.width / 2 - cancelWith / 2, MessageRect.y + MessageRect.height + buttonBoarder, cancelWith, 30 * Screen.height / 768);            
	    }
	    else
	    {
            SetupPageHandlerButtons(false, false, false);

            // On phones the message box is as wide as the screen is high.
            messageWith = 640 * Screen.height / 640;
            buttonBoarder = 20 * Screen.height / 640;
            cancelWith = 250 * Screen.height / 640;

            MessageRect = new Rect((Screen.width / 2) - (messageWith / 2), 200 * Screen.height / 640, messageWith, 180 * Screen.height / 640);

            cancelButtonRect = new Rect(MessageRect.x + MessageRect.width / 2 - cancelWith / 2, MessageRect.y + MessageRect.height + buttonBoarder, cancelWith, 60 * Screen.height / 640);            
	    }

        RectOffset Overflow = gSkin.GetStyle("StandartButton").overflow;
        MessageRect = CalculateRectOverflow(MessageRect, Overflow);
        cancelButtonRect = CalculateRectOverflow(cancelButtonRect, Overflow);
    }

    private void Update()
	{
		if(!GuiActive)
			return;

		// Quitting needs both the press and the release seen while this page is active, so a
		// release whose press came before the popup opened does not quit.
		if(Input.GetKeyDown(KeyCode.Escape))
		{	
			quitActive = true;

		}

		if(Input.GetKeyUp(KeyCode.Escape) && quitActive)
		{
			Application.Quit();
			return;
		}
	}
    
    private void OnGUI()
	{
		GUI.skin = gSkin;
        // A fixed depth of -1 draws the popup above pages using a higher depth.
        GUI.depth = -1;

        DrawStandartPage();

		// A full-screen texture is drawn over the page behind the message box.
		GUI.DrawTexture(new Rect(0, 0, Screen.width,  Screen.height), transparent);

		GUI.Box(MessageRect, LanguageManager.GetString("androidQuit"), "StandartButtonCentered");
		if(GUI.Button(cancelButtonRect, LanguageManager.GetString("cancel"), "StandartButtonCentered"))
		{
			guiHandler.Backwards();
		}
	}
    #endregion
}
