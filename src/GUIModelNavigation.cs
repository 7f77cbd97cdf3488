/*
 * Drives a stack of EyeScopeList menus for picking products to place, with index 0 as the newest
 * list. Start builds the top-level list and subscribes to static button and list events. OnDestroy
 * destroys every list and then removes those subscriptions. A Navigation click pushes a sublist
 * and relevels all lists. A Product click instantiates that product through InstantiateManager and
 * goes back through guiHandler.
 */
using UnityEngine;
using System.Collections.Generic;

//Stackable 

public class GUIModelNavigation : GUIPage {
	

	List<EyeScopeList> eyeScopeListen = new List<EyeScopeList>();
	
	
	
	
	void Start(){
		SetUpPage(true);
		
		//create first List
		eyeScopeListen.Add(new EyeScopeList(DatabaseManager.GetVisualizeTopLevelNavigation(), CreateListPostions()));
		eyeScopeListen[0].SetToLevel(1);
		
		//EventHandler
		NavigationButton.OnButtonClicked += NavigationButtonClicked;
		EyeScopeList.OnReactivateList += ListLevelDown;
		EyeScopeList.OnListDelete += RemoveList;
	}
	
	/// <summary>
	/// The top list and every sublist share these four slots. On a 640-high phone gap is 10 and the
	/// base is (640-95-100)/7 = 63 by integer division, so the sizes are 504, 252, 126 and 63.
	/// </summary>
	ListPosition[] CreateListPostions(){
		ListPosition[] postions = new ListPosition[4];
		int gap = 0;
		
		if(DeviceProperties.isTablet){
			gap = 10*Screen.height/768;
			postions[0] = new ListPosition(0, 728*Screen.height/768, 438*Screen.height/768, 3*gap);
			postions[1] = new ListPosition(1, 425*Screen.height/768, 264*Screen.height/768, 3*gap);
			postions[2] = new ListPosition(2, 217*Screen.height/768, 176*Screen.height/768, 3*gap);
			postions[3] = new ListPosition(3, 70*Screen.height/768, 117*Screen.height/768, 3*gap);
			return postions;
		}else{
			gap = Screen.height/64;
			postions[0] = new ListPosition(0, Screen.height, (Screen.height-95*Screen.height/640-10*gap)/7*8, 3*gap);
			postions[1] = new ListPosition(1, 346*Screen.height/640, (Screen.height-95*Screen.height/640-10*gap)/7*4, 3*gap);
			postions[2] = new ListPosition(2, 188*Screen.height/640, (Screen.height-95*Screen.height/640-10*gap)/7*2, 3*gap);
			postions[3] = new ListPosition(3, 95*Screen.height/640, (Screen.height-95*Screen.height/640-10*gap)/7, 3*gap);
			return postions;
		}
	}
	
	void NavigationButtonClicked(NavigationButton clickedButton){
		if(!GuiActive) return;
		
		switch (clickedButton.content.linkedObject){
			case LinkedObj.Navigation:
				Debug.Log("Create a new NavigationLevel: " + clickedButton.content.idToOpen);
				eyeScopeListen.Insert(0, new EyeScopeList(DatabaseManager.GetNavigationUnderParentWith3dModell(clickedButton.content.idToOpen), CreateListPostions()));
				// The newest list gets level 1, and each older list at index i gets level i+1.
				for(int i = eyeScopeListen.Count-1; i>-1; i--){
					//levels are 1 4 4 4 -> but the list move up by 1 so it would be 0 3 3 3....->1 4 4 4 -> 2 5 5 5
					eyeScopeListen[i].AnimatedLevelChange((i+1));
				}
				break;
			case LinkedObj.Product:
				Debug.Log("Instantiate Product");
				InstantiateManager.InstantiateProduct(clickedButton.content.idToOpen);
				// Leaves this page right after the product is instantiated.
				guiHandler.Backwards();
				break;
		}
	}
	
	//called if a list is clicked at and need
	void ListLevelDown(int fromlevel){
		print("Fromlevel: " + fromlevel);
		//move all lists down
		for(int i = eyeScopeListen.Count-1; i>-1; i--){
			// With levels at index+1, the list at level fromlevel becomes level 1. For example,
			// fromlevel 2 over three lists gives levels 0, 1 and 2.
			eyeScopeListen[i].AnimatedLevelChange((i - fromlevel + 2));
		}
	}
	
	// GC
	void RemoveList(EyeScopeList ListToHandle){
		// The backward walk lets RemoveAt drop matches without skipping unchecked entries.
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
			// Lists animate every frame with GuiActive passed in; only AndroidBack is gated.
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
		
		// Older lists are drawn first, so the newest, at index 0, is drawn on top.
		for(int i = eyeScopeListen.Count-1; i>-1; i--){
			eyeScopeListen[i].doGUI();
		}
		GUI.EndGroup();
	}
	
}
