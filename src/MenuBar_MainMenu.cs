/*
 * Draws a bottom menu bar of five toggle buttons as an IMGUI page. Start lays out the buttons from
 * the screen size and subscribes to GUI_Handler.OnPageCounterChanged; each stack change lights the
 * button for the current top page, and clicking an unlit button asks GUI_Handler to go home or
 * open that section.
 */
using UnityEngine;

public class MenuBar_MainMenu : GUIPage 
{

	Rect barRect;
	
	Rect homeButtonRect, catalogueButtonRect, inspiratonButtonRect, visualizeButtonRect, shopButtonRect; 
	
	Rect androidBarRect;
	
	public Texture2D black, white;
	
	public Texture2D homeIcon, catalogueIcon, inspirationIcon, visualizeIcon, shopIcon;
	
	/// <summary>
	/// One flag per button: home, catalogue, inspiration, visualize, shops.
	/// </summary>
	bool[] buttonToggle = new bool[5];
	
	void Start () 
	{
		SetUpPage(false);
		
		// Integer math scaled from a 768-pixel height: at 768 the bar is 45 high at y 723.
		barRect = new Rect(0, Screen.height - 45*Screen.height/768 , Screen.width, 45*Screen.height/768 );
		
		// Splits the width, less a one-fifty-first margin, into five slots; at 1024 wide the
		// margin is 20 and each slot 200, so centres fall at 120, 320, 520, 720, and the shop
		// button, placed from the right edge, at 904.
		int stepping = (Screen.width - Screen.width / 51) / 5;
		
		GUIStyle smallButtonStyle = gSkin.GetStyle("MenuBarButton");
		
		// Width is the label's size in the style plus padding, and each button is centred on its
		// slot.
		float width = smallButtonStyle.CalcSize(new GUIContent(LanguageManager.GetString("home"))).x + 37*Screen.height/768;
		homeButtonRect = new Rect(Screen.width / 51 + 0.5f*stepping - width/2, Screen.height - 41*Screen.height/768 , width, 35*Screen.height/768 );
		homeButtonRect = CalculateRectOverflow(homeButtonRect, smallButtonStyle.overflow);

		width = smallButtonStyle.CalcSize(new GUIContent(LanguageManager.GetString("catalogue"))).x + 37*Screen.height/768;
		catalogueButtonRect = new Rect(Screen.width / 51 + 1.5f*stepping - width/2, Screen.height - 41*Screen.height/768 , width, 35*Screen.height/768 );
		catalogueButtonRect = CalculateRectOverflow(catalogueButtonRect, smallButtonStyle.overflow);
		
		width = smallButtonStyle.CalcSize(new GUIContent(LanguageManager.GetString("inspiration"))).x + 37*Screen.height/640;
		inspiratonButtonRect = new Rect(Screen.width / 51 + 2.5f*stepping - width/2, Screen.height - 41*Screen.height/768 , width, 35*Screen.height/768 );
		inspiratonButtonRect = CalculateRectOverflow(inspiratonButtonRect, smallButtonStyle.overflow);
		
		width = smallButtonStyle.CalcSize(new GUIContent(LanguageManager.GetString("visualizePlural"))).x + 37*Screen.height/768;
		visualizeButtonRect = new Rect(Screen.width / 51 + 3.5f*stepping - width/2, Screen.height - 40*Screen.height/768 , width, 35*Screen.height/768 );
		visualizeButtonRect = CalculateRectOverflow(visualizeButtonRect, smallButtonStyle.overflow);
		
		width = smallButtonStyle.CalcSize(new GUIContent(LanguageManager.GetString("shops"))).x + 37*Screen.height/768;
		shopButtonRect = new Rect(Screen.width - Screen.width / 51 - 0.5f*stepping - width/2, Screen.height - 40*Screen.height/768 , width, 35*Screen.height/768 );
		shopButtonRect = CalculateRectOverflow(shopButtonRect, smallButtonStyle.overflow);
		
		GUI_Handler.OnPageCounterChanged += CheckForOpenPages;
		guiHandler = FindObjectOfType(typeof(GUI_Handler)) as GUI_Handler;
		
		// A 2-pixel strip at the bottom edge, drawn white over the bar.
		androidBarRect = new Rect(0, Screen.height - 2, Screen.width, 2);
	}
	
	/// <summary>
	/// The count is ignored; only the top page's id matters. Home has no case, so its button is
	/// never lit here.
	/// </summary>
	void CheckForOpenPages(int counter)
	{
		for(int i = buttonToggle.Length - 1; i > -1; i--)
		{
			buttonToggle[i] = false;
		}
		
		switch(guiHandler.openPages[0].pageId)
		{
			case GUIPageToOpen.ProductNavigation:
				buttonToggle[1] = true;
				break;
			case GUIPageToOpen.InspirationNavigation:
				buttonToggle[2] = true;
				break;
			case GUIPageToOpen.SceneNavigation:
				buttonToggle[3] = true;
			break;
			case GUIPageToOpen.ShopNavigation:
				buttonToggle[4] = true;
			break;
		}
	}
	
	void OnDestroy()
	{
		GUI_Handler.OnPageCounterChanged -= CheckForOpenPages;
	}
	
	void OnGUI () 
	{
		GUI.skin = gSkin;
		// Lower depth draws on top, keeping the bar over pages drawn at higher depth.
		GUI.depth = -5;
		GUI.DrawTexture(barRect, black);
		bool lastToggle;
		
		lastToggle = buttonToggle[0];
		// Only a change from off to on acts; clicking a button that is already on does nothing,
		// because lastToggle is true.
		if(GUI.Toggle(homeButtonRect, buttonToggle[0], new GUIContent(LanguageManager.GetString("home"), homeIcon), "MenuBarButton") != lastToggle)
		{
			if(lastToggle == false)
			{
				buttonToggle[0] = true;
				guiHandler.Home();
			}
		}

		lastToggle = buttonToggle[1];
		// The flag is set before NewPage, which then reports the stack and resets all flags to
		// match the top page.
		if(GUI.Toggle(catalogueButtonRect, buttonToggle[1], new GUIContent(LanguageManager.GetString("catalogue"), catalogueIcon), "MenuBarButton") != lastToggle)
		{
			if(lastToggle == false)
			{
				buttonToggle[1] = true;
				guiHandler.NewPage(GUIPageToOpen.ProductNavigation);
			}
		}
		lastToggle = buttonToggle[2];
		if(GUI.Toggle(inspiratonButtonRect, buttonToggle[2], new GUIContent(LanguageManager.GetString("inspiration"), inspirationIcon), "MenuBarButton") != lastToggle)
		{
			if(lastToggle == false)
			{
				buttonToggle[2] = true;
				guiHandler.NewPage(GUIPageToOpen.InspirationNavigation);
			}
		}
		
		lastToggle = buttonToggle[3];
		if(GUI.Toggle(visualizeButtonRect, buttonToggle[3], new GUIContent(LanguageManager.GetString("visualizePlural"), visualizeIcon), "MenuBarButton") != lastToggle)
		{
			if(lastToggle == false)
			{
				buttonToggle[3] = true;
				guiHandler.NewPage(GUIPageToOpen.SceneNavigation);
			}
		}
		
		lastToggle = buttonToggle[4];
		if(GUI.Toggle(shopButtonRect, buttonToggle[4], new GUIContent(LanguageManager.GetString("shops"), shopIcon), "MenuBarButton") != lastToggle)
		{
			if(lastToggle == false)
			{
				buttonToggle[4] = true;
				// NextShop opens shop navigation with a location search on top.
				guiHandler.NewPage(GUIPageToOpen.NextShop);
			}
		}
		
		GUI.DrawTexture(androidBarRect, white);
	}
}
