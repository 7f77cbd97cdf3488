/*
 * Drives a stack of EyeScopeList menus for browsing inspiration content, with index 0 holding the
 * newest list. Start builds the top-level list and subscribes to static button and list events,
 * which OnDestroy removes again after destroying every list. A Navigation click pushes a sublist
 * and relevels all lists. Product, Designer and Shop clicks store the id in ActiveObjects and open
 * the matching info page.
 */
using UnityEngine;
using System.Collections.Generic;

//Stackable 

public class GUIInspirationNavigation : GUIPage {
	
	
	/// <summary>
	/// Index 0 is the newest, deepest level. Lists are inserted at the front, and the level of each
	/// one follows from its index.
	/// </summary>
	List<EyeScopeList> eyeScopeListen = new List<EyeScopeList>();

	
	
	
	void Start(){
		SetUpPage(true);
		
		//create first List
		eyeScopeListen.Add(new EyeScopeList(DatabaseManager.GetInspirationTopLevelNavigation(), CreateInpirationListPostions()));
		eyeScopeListen[0].SetToLevel(1);
		
		//EventHandler
		NavigationButton.OnButtonClicked += NavigationButtonClicked;
		EyeScopeList.OnReactivateList += ListLevelDown;
		EyeScopeList.OnListDelete += RemoveList;
		
		if(DeviceProperties.isTablet) SetupPageHandlerButtons(false, false, false);
	}
	
	/// <summary>
	/// On a 640-high phone gap is 10, so slots 0 to 2 get the numeric arguments 640, 1070, 30; 95,
	/// 515, 30; and 95, 235, 30.
	/// </summary>
	ListPosition[] CreateInpirationListPostions(){
		ListPosition[] postions = new ListPosition[4];
		int gap = 0;
		
		if(!DeviceProperties.isTablet){
			gap = Screen.height/64;
			postions[0] = new ListPosition(0, Screen.height, (Screen.height-95*Screen.height/640-gap)*2, 3*gap);
			postions[1] = new ListPosition(1, 95*Screen.height/640, Screen.height-95*Screen.height/640-3*gap , 3*gap);
			postions[2] = new ListPosition(2, 95*Screen.height/640, 235*Screen.height/640, 3*gap);
			return postions;
		}else{
			gap = 10*Screen.height/768;
			postions[0] = new ListPosition(0, 728*Screen.height/768, 1274*Screen.height/768, 3*gap);
			postions[1] = new ListPosition(1, 66*Screen.height/768, 630*Screen.height/768, 3*gap);
			postions[2] = new ListPosition(2, 66*Screen.height/768, 325*Screen.height/768, 3*gap);
			return postions;
		}
	}
	
	ListPosition[] CreateProductListPostions(){
		ListPosition[] postions = new ListPosition[4];
		int gap = 0;
		
		
		if(!DeviceProperties.isTablet){
			gap = Screen.height/64;
			postions[0] = new ListPosition(0, Screen.height, (Screen.height-95*Screen.height/640-12*gap)/7*8, 3*gap);
			postions[1] = new ListPosition(1, 360*Screen.height/640, (Screen.height-95*Screen.height/640-12*gap)/7*4, 3*gap);
			return postions;
		}else{
			gap = 10*Screen.height/768;
			postions[0] = new ListPosition(0, 728*Screen.height/768, 438*Screen.height/768, 3*gap);
			postions[1] = new ListPosition(1, 425*Screen.height/768, 264*Screen.height/768, 3*gap);
			return postions;
		}
	}
	
	void NavigationButtonClicked(NavigationButton clickedButton){
		if(!GuiActive) return;
		
		switch (clickedButton.content.linkedObject){
			case LinkedObj.Navigation:
				Debug.Log("Create a new NavigationLevel: " + clickedButton.content.idToOpen);
				// Sublists use the product slot layout, not the inspiration one.
				eyeScopeListen.Insert(0, new EyeScopeList(DatabaseManager.GetNavigationUnderParent(clickedButton.content.idToOpen), CreateProductListPostions()));
				// After the insert the list at index i gets level i+1. With two older lists, the
				// new one goes to level 1 and the others to 2 and 3.
				for(int i = eyeScopeListen.Count-1; i>-1; i--){
					//levels are 1 4 4 4 -> but the list move up by 1 so it would be 0 3 3 3....->1 4 4 4 -> 2 5 5 5
					eyeScopeListen[i].AnimatedLevelChange((i+1));
				}
				break;
			case LinkedObj.Product:
				Debug.Log("Show Product Page");
				ActiveObjects.product = clickedButton.content.idToOpen;
				guiHandler.NewPage(GUIPageToOpen.ProductInfo);
				break;
			case LinkedObj.Designer:
				Debug.Log("Show Designer Page");
				ActiveObjects.designer = clickedButton.content.idToOpen;
				guiHandler.NewPage(GUIPageToOpen.DesignerInfo);
				break;
			case LinkedObj.Shop:
				Debug.Log("Show new Shop Page");
				ActiveObjects.shop = clickedButton.content.idToOpen;
				guiHandler.NewPage(GUIPageToOpen.ShopInfo);
				break;
		}
	}

	
	//called if a list is clicked at and need
	void ListLevelDown(int fromlevel){
		print("Fromlevel: " + fromlevel);
		//move all lists down
		for(int i = eyeScopeListen.Count-1; i>-1; i--){
			// If levels still equal index+1, the list at level fromlevel sits at index fromlevel-1
			// and becomes level 1. For three lists and fromlevel 3, the levels become -1, 0 and 1.
			eyeScopeListen[i].AnimatedLevelChange((i - fromlevel + 2));
		}
	}
	
	// GC
	void RemoveList(EyeScopeList ListToHandle){
		
		// Walking backwards keeps RemoveAt from shifting entries not yet checked. Every matching
		// entry is destroyed and removed.
		for(int i = eyeScopeListen.Count-1; i>-1; i--){
			if(eyeScopeListen[i] == ListToHandle){
				eyeScopeListen[i].Destroy();
				eyeScopeListen.RemoveAt(i);
			}
		}
		System.GC.Collect();
	}

	
	
	void Update() {
		for(int i = eyeScopeListen.Count-1; i >-1; i--){
			// Lists are updated every frame and are passed GuiActive even while the page is
			// inactive; only AndroidBack is gated.
			eyeScopeListen[i].doUpdate(GuiActive);
		}
		
		if(!GuiActive) return;
		
		AndroidBack();
	}
	
	void OnDestroy() {
		for(int i = eyeScopeListen.Count-1; i>-1; i--){
			eyeScopeListen[i].Destroy();
		}
		UnregisterListeners();
	}
	
	protected override void UnregisterListeners(){
		NavigationButton.OnButtonClicked -= NavigationButtonClicked;
		EyeScopeList.OnReactivateList -= ListLevelDown;
		EyeScopeList.OnListDelete -= RemoveList;
	}
	
	void OnGUI () {
		GUI.skin = gSkin;
		GUI.depth = gDepth; //depth need to be 0 for all starting pages if not, all buttons can only fired once at all
		
		GUI.DrawTexture(PageRect, BackgroundColor);
		GUI.BeginGroup(PageRect);
		
		DrawStandartPage();
		
		// The loop runs from last to first, so older lists are drawn first and the newest, at
		// index 0, is drawn last.
		for(int i = eyeScopeListen.Count-1; i>-1; i--){
			eyeScopeListen[i].doGUI();
		}
		GUI.EndGroup();
	}
	
}
