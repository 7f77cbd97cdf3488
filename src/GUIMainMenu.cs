/*
 * Builds the home screen. Start registers it with guiHandler as the Home scene together with every
 * camera found, lays out rects for phone or tablet, and sets up the news line. News that is
 * already loaded is measured at once. Otherwise the menu subscribes to NewsLoader's static events
 * and unsubscribes on the first success or failure. OnGUI draws a logo button to the credits page,
 * a news box that opens a web view, and on phones four bottom buttons that each open a navigation
 * page and clear GuiActive.
 */
using UnityEngine;

public class GUIMainMenu : GUIPage {
	
	public Texture2D catalogueIcon;
	public Texture2D InspirationIcon;
	public Texture2D VisualizeIcon;
	public Texture2D ShopIcon;
	
	private bool Tablet;
	
	Rect logoRect;
	
	Rect newsButtonRect;
	Rect newsTextRect;
	Rect newsFieldRect;
	
	//Hauptbutton
	Rect CatalogueButtonRect;
	
	//Neubutton rect
	Rect InspirationButtonRect;
	
	//Neubutton rect
	Rect VisualizeButtonRect;
	
	Rect ShopButtonRect;
	
	bool showNews = false;
	/// <summary>
	/// Start passes this initial text to NewsLoaded, which only keeps and measures it when
	/// NewsLoader.newsAvailable is already true.
	/// </summary>
	string newsString = "Mehr als 8000 Produkte in\nunsererm Online-Shop";

	
	void Start()
    {
		SetUpPage(false);
		
		guiHandler.NewScene( GUIPageToOpen.Home, this.gameObject, FindObjectsOfType(typeof(Camera)) as Camera[]);
		SetRects();
		
		NewsLoaded(newsString);
		
		if(NewsLoader.newsAvailable){
			NewsLoaded(NewsLoader.newsString);
			showNews = true;
		}
		// timelag problems
		else{
			showNews = false;
			NewsLoader.OnNewsLoaded += NewsLoaded;
			NewsLoader.OnNewsLoadfailed += NewsFailed;
		}

	}
	
	void SetRects(){
		int gap = 0;
		RectOffset buttonStyleoffset = gSkin.GetStyle("StandartButton").overflow;
		
		
		if(!DeviceProperties.isTablet){
			gap =  Screen.height/64;
			// Phone example at 1136x640: gap is 10 and the logo is 160 square at (936, 40). Each
			// bottom button is (1136-50)/4 = 271 wide by integer division and 64 high, at y 566
			// with x 10, 291, 572 and 853, before the overflow adjustment.
			logoRect = new Rect(Screen.width-Screen.height*5/16, Screen.height/16, Screen.height/4, Screen.height/4);
			newsButtonRect = new Rect(gap, gap, 85*Screen.height/640, 70*Screen.height/640);
			newsTextRect = new Rect(90*Screen.height/640, gap, 255*Screen.height/640, 70*Screen.height/640);
			CatalogueButtonRect = new Rect(gap, Screen.height-gap-Screen.height/10, (Screen.width-gap*5)/4, Screen.height/10);
			InspirationButtonRect = new Rect(CatalogueButtonRect.x+CatalogueButtonRect.width+gap, Screen.height-gap-Screen.height/10, (Screen.width-gap*5)/4, Screen.height/10);
			VisualizeButtonRect = new Rect(InspirationButtonRect.x+InspirationButtonRect.width+gap, Screen.height-gap-Screen.height/10, (Screen.width-gap*5)/4, Screen.height/10);
			ShopButtonRect = new Rect(VisualizeButtonRect.x+VisualizeButtonRect.width+gap, Screen.height-gap-Screen.height/10, (Screen.width-gap*5)/4, Screen.height/10);
			
			CatalogueButtonRect = CalculateRectOverflow(CatalogueButtonRect, buttonStyleoffset);
			InspirationButtonRect = CalculateRectOverflow(InspirationButtonRect, buttonStyleoffset);
			VisualizeButtonRect = CalculateRectOverflow(VisualizeButtonRect, buttonStyleoffset);
			ShopButtonRect = CalculateRectOverflow(ShopButtonRect, buttonStyleoffset);
			newsButtonRect = CalculateRectOverflow(newsButtonRect, buttonStyleoffset);
		}else{
			// Tablets get no bottom buttons, only the logo and news rects. The news button takes
			// the overflow of StandartButtonCentered, the style it is drawn with.
			gap = 20*Screen.height/768;
			logoRect = new Rect(Screen.width-160*Screen.height/768-40*Screen.height/768, 40*Screen.height/768, 160*Screen.height/768, 160*Screen.height/768);
			newsButtonRect = new Rect(gap, gap, 42*Screen.height/768, 35*Screen.height/768);
			newsTextRect = new Rect(57*Screen.height/768, gap, 160*Screen.height/768, 35*Screen.height/768);
			buttonStyleoffset = gSkin.GetStyle("StandartButtonCentered").overflow;
			newsButtonRect = CalculateRectOverflow(newsButtonRect, buttonStyleoffset);
		}
	}
	
	void Update() {
		if(!GuiActive) return;
		// Unity reports the Android back key as Escape. The quit page opens only while the menu is
		// active.
		if(Input.GetKey(KeyCode.Escape)) guiHandler.NewPage(GUIPageToOpen.AndroidQuit);
	}
	
	
	void NewsLoaded(string newsString){
		// Width comes from the text size in the StandartButtonCentered style, while x, y and
		// height are kept. Both handlers are removed, so later loader events are ignored.
		if(NewsLoader.newsAvailable){
			this.newsString = newsString;
			Vector2 textSize = gSkin.GetStyle("StandartButtonCentered").CalcSize(new GUIContent(newsString));
			newsTextRect = new Rect(newsTextRect.x,newsTextRect.y, textSize.x, newsTextRect.height);
			NewsLoader.OnNewsLoaded  -= NewsLoaded;
			NewsLoader.OnNewsLoadfailed -= NewsFailed;
			showNews = true;
		}else{
			showNews = false;
		}
	}
	
	void NewsFailed(string error){
		Debug.Log("News Failed: " + error);
		// A failure also ends the subscription. The news stay hidden, since OnGUI checks
		// NewsLoader.newsAvailable.
		NewsLoader.OnNewsLoaded  -= NewsLoaded;
		NewsLoader.OnNewsLoadfailed -= NewsFailed;
	}
	
	// A menu destroyed before the news arrive leaves no handler on the static events.
	protected override void UnregisterListeners(){
		NewsLoader.OnNewsLoaded  -= NewsLoaded;
		NewsLoader.OnNewsLoadfailed -= NewsFailed;
	}
	


	void OnGUI () {
		
		
		GUI.skin = gSkin;
		GUI.depth = gDepth;
		

		
		// The button is evaluated before GuiActive, so it is drawn even while the menu is inactive
		// and only its action is gated.
		if(GUI.Button(logoRect, string.Empty, "LogoButton") && GuiActive){
			//go to credits page
			guiHandler.NewPage(GUIPageToOpen.Credits);
		}
		
		// OnGUI reads NewsLoader directly, so the box shows the loader's current text inside the
		// rect measured in NewsLoaded.
		if(NewsLoader.newsAvailable){
			GUI.Box(newsTextRect, NewsLoader.newsString, "StandartButtonWhite");
			GUI.Box(newsButtonRect, LanguageManager.GetString("news"), "StandartButtonCentered");
			
			//News, fireing webview
			if(GUI.Button(newsTextRect, string.Empty) && GuiActive) EtceteraAndroid.showWebView("news", NewsLoader.adressString);
		}
		
		//left-right-buttons
		if(!DeviceProperties.isTablet){
			if(GUI.Button(CatalogueButtonRect, new GUIContent(LanguageManager.GetString("catalogue"), catalogueIcon), "StandartButton") && GuiActive){
				guiHandler.NewPage(GUIPageToOpen.ProductNavigation);
				// Clearing GuiActive stops further clicks on this menu once a page has been
				// opened.
				GuiActive = false;
			}
			if(GUI.Button(InspirationButtonRect, new GUIContent(LanguageManager.GetString("inspiration"), InspirationIcon), "StandartButton") && GuiActive){
				guiHandler.NewPage(GUIPageToOpen.InspirationNavigation);
				GuiActive = false;
			}
			if(GUI.Button(VisualizeButtonRect, new GUIContent(LanguageManager.GetString("visualizePlural"), VisualizeIcon), "StandartButton") && GuiActive){
				guiHandler.NewPage(GUIPageToOpen.SceneNavigation);
				GuiActive = false;
			}
			if(GUI.Button(ShopButtonRect, new GUIContent(LanguageManager.GetString("shops"), ShopIcon), "StandartButton") && GuiActive){
				guiHandler.NewPage(GUIPageToOpen.NextShop);
				GuiActive = false;

			}
		}
	}
}
