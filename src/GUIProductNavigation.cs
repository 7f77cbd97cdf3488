/*
 * Stacks EyeScopeList menus built from database navigation data. The newest list sits at index 0
 * and level 1, and older lists are pushed to higher levels. Clicks arrive through the static
 * NavigationButton.OnButtonClicked event and either add a deeper list or store an id in
 * ActiveObjects and open a page through guiHandler. EyeScopeList events shift lists back by level
 * and remove them. All handlers are removed in UnregisterListeners, which runs from both FadeOut
 * and OnDestroy; in C# removing an already removed handler does nothing.
 */
using UnityEngine;
using System.Collections.Generic;

public class GUIProductNavigation : GUIPage
{
	
	private List<EyeScopeList> eyeScopeListen = new List<EyeScopeList>();
	
	void Start()
	{
		SetUpPage(true);
		eyeScopeListen.Add(new EyeScopeList(DatabaseManager.GetProductTopLevelNavigation(), CreateListPostions()));
		eyeScopeListen[0].SetToLevel(1);
		
		
		NavigationButton.OnButtonClicked += NavigationButtonClicked;
		EyeScopeList.OnReactivateList += ListLevelDown;
		EyeScopeList.OnListDelete += RemoveList;
		
		// On tablets the page has no back, home or help button.
		if (DeviceProperties.isTablet)
			SetupPageHandlerButtons(false,false,false);
	}
	
	ListPosition[] CreateListPostions()
	{
		// Four slots, one per level; each call builds a new array, so every list gets its own.
		ListPosition[] Positions = new ListPosition[4];
		
		int gap = 0;
		if (DeviceProperties.isTablet)
		{
			gap = 10*Screen.height/768;
			Positions[0] = new ListPosition(0,728*Screen.height/768,438*Screen.height/768,3*gap);
			Positions[1] = new ListPosition(1,425*Screen.height/768,264*Screen.height/768,3*gap);
			Positions[2] = new ListPosition(2,217*Screen.height/768,176*Screen.height/768,3*gap);
			Positions[3] = new ListPosition(3,70*Screen.height/768,117*Screen.height/768,3*gap);
			
			return Positions;
		}
		
		// Phone sizes share one integer unit: at a screen height of 640, gap is 10 and (640 - 95 -
		// 100) / 7 gives 63, so the levels get 504, 252, 126 and 63.
		gap = Screen.height/64;
		Positions[0] = new ListPosition(0,Screen.height,(Screen.height - 95*Screen.height/640 - 10*gap)/7 * 8,3*gap);
		Positions[1] = new ListPosition(1,346*Screen.height/640,(Screen.height - 95*Screen.height/640 - 10*gap)/7 * 4,3*gap);
		Positions[2] = new ListPosition(2,188*Screen.height/640,(Screen.height - 95*Screen.height/640 - 10*gap)/7 * 2,3*gap);
		Positions[3] = new ListPosition(3,95*Screen.height/640,(Screen.height - 95*Screen.height/640 - 10*gap)/7 * 1,3*gap);
		
		return Positions;
	}
	
	void NavigationButtonClicked(NavigationButton clickedButton)
	{
		if (!GuiActive)	return;
		
		Debug.Log("GUIProductNavigation fired a Buttonclicked Event");
		
		switch(clickedButton.content.linkedObject)
		{
		case LinkedObj.Navigation:
			Debug.Log("Create a new NavigationLevel: " + clickedButton.content.idToOpen);
			
			// The new list goes to the front, then every list moves one level back: the new list
			// gets level 1, the previous front list level 2, and so on.
			eyeScopeListen.Insert(0, new EyeScopeList(DatabaseManager.GetNavigationUnderParent(clickedButton.content.idToOpen), CreateListPostions()));
			
			for (int i = eyeScopeListen.Count - 1; i > -1; i--)
				eyeScopeListen[i].AnimatedLevelChange(i + 1);
			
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
		
		// Only the id is stored; no page is opened for shops.
		case LinkedObj.Shop:
			Debug.Log("Show new Shop Page");
			ActiveObjects.shop = clickedButton.content.idToOpen;
			break;
			
		}
	}
	
	void ListLevelDown(int fromlevel)
	{
		print("Fromlevel: " + fromlevel);
		
		// Index i goes to level i - fromlevel + 2: with fromlevel 3, index 2 becomes level 1,
		// index 1 level 0 and index 0 level -1.
		for (int i = eyeScopeListen.Count - 1; i > -1; i--)
			eyeScopeListen[i].AnimatedLevelChange(i - fromlevel+2 );
	}
	
	void RemoveList(EyeScopeList ListToHandle)
	{
		// Matches by reference and walks backwards, so RemoveAt does not skip an entry.
		for (int i = eyeScopeListen.Count - 1; i > -1; i--)
			if (eyeScopeListen[i] == ListToHandle)
			{
				eyeScopeListen[i].Destroy();
				eyeScopeListen.RemoveAt(i);
			}
		
		System.GC.Collect();
	}
		
	void Update()
	{
		for (int i = eyeScopeListen.Count - 1; i > -1; i--)
		{
			// Lists are updated even while the page is inactive, with GuiActive passed along; only
			// the device key handling below stops.
			eyeScopeListen[i].doUpdate(GuiActive);	
		}
		
		if (!GuiActive)	return;
		
		AndroidBack();
	}
	
	void OnDestroy()
	{
		for (int i = eyeScopeListen.Count - 1; i > -1; i--)
			eyeScopeListen[i].Destroy();
		
		UnregisterListeners();
	}

	protected override void UnregisterListeners()
	{
		NavigationButton.OnButtonClicked -= NavigationButtonClicked;
		EyeScopeList.OnReactivateList -= ListLevelDown;
		EyeScopeList.OnListDelete -= RemoveList;
	}
	
	void OnGUI()
	{
		GUI.skin = gSkin;
		GUI.depth = gDepth;
		
		GUI.DrawTexture(PageRect,BackgroundColor, ScaleMode.StretchToFill);
		
		GUI.BeginGroup(PageRect);
		DrawStandartPage();
		
		// Drawn from back to front, so index 0, the newest list, is drawn last and appears on top.
		for (int i = eyeScopeListen.Count - 1; i > -1; i--)
		{
			eyeScopeListen[i].doGUI();
		}
	
		
		GUI.EndGroup();
	}
	
}
