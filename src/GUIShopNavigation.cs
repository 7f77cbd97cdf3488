/*
 * Runs a shop navigation page as a stack of EyeScopeList menus, with index 0 always the newest
 * list. Start builds the top-level list at level 1 and subscribes to static button and list
 * events. A Navigation click inserts a child list at index 0 and renumbers every list to index +
 * 1. Product, Designer and Shop clicks store the id in ActiveObjects and ask guiHandler for the
 * matching page. Update and OnGUI walk the lists from the back, so index 0 is updated and drawn
 * last. UnregisterListeners has to undo the three static subscriptions.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class GUIShopNavigation : GUIPage 
{
	/// <summary>
	/// Index order is depth order: index 0 is the list in front, and higher indexes sit behind it.
	/// </summary>
	List<EyeScopeList> eyeScopeListen = new List<EyeScopeList>();
	private void Start()
	{
		SetUpPage(true);
		eyeScopeListen.Add(new EyeScopeList(DatabaseManager.GetShopTopLevelNavigation(), CreateListPostions()));
		eyeScopeListen[0].SetToLevel(1);
		// These events are static, so they keep calling this page until UnregisterListeners
		// removes the handlers.
		NavigationButton.OnButtonClicked += NavigationButtonClicked;
		EyeScopeList.OnReactivateList += ListLevelDown;
		EyeScopeList.OnListDelete += RemoveList;
        if (DeviceProperties.isTablet)
        {
            SetupPageHandlerButtons(false, false, false);
        }
	}
	
	/// <summary>
	/// Returns one ListPosition per level 0 to 3, scaled from a 768-pixel reference height on
	/// tablets and a 640-pixel one on phones.
	/// </summary>
	private ListPosition[] CreateListPostions()
	{
		ListPosition[] listPositions = new ListPosition[4];
        int itemDefaultHeight = 0;

        if (DeviceProperties.isTablet)
        {
            // With Screen.height 1536, itemDefaultHeight is 20 and level 0 gets 1456 and 876 for
            // its two size values.
            itemDefaultHeight = (10 * Screen.height) / 768;
            listPositions[0] = new ListPosition(0, (728 * Screen.height) / 768, (438 * Screen.height) / 768, 3 * itemDefaultHeight);
            listPositions[1] = new ListPosition(1, (425 * Screen.height) / 768, (264 * Screen.height) / 768, 3 * itemDefaultHeight);
            listPositions[2] = new ListPosition(2, (217 * Screen.height) / 768, (176 * Screen.height) / 768, 3 * itemDefaultHeight);
            listPositions[3] = new ListPosition(3, (70 * Screen.height) / 768, (117 * Screen.height) / 768, 3 * itemDefaultHeight);
        }
        else
        {
            itemDefaultHeight = Screen.height / 64;
            // The space left after a 95/640 margin and ten item heights is split in sevenths and
            // shared 8:4:2:1 over levels 0 to 3. With height 640 that is (640 - 95 - 100) / 7 = 63
            // in integer math, giving 504, 252, 126 and 63.
            listPositions[0] = new ListPosition(0, Screen.height, (Screen.height - 95 * Screen.height / 640 - 10 * itemDefaultHeight) / 7 * 8, 3 * itemDefaultHeight);
            listPositions[1] = new ListPosition(1, 346 * Screen.height / 640, (Screen.height - 95 * Screen.height / 640 - 10 * itemDefaultHeight) / 7 * 4, 3 * itemDefaultHeight);
            listPositions[2] = new ListPosition(2, 188 * Screen.height / 640, (Screen.height - 95 * Screen.height / 640 - 10 * itemDefaultHeight) / 7 * 2, 3 * itemDefaultHeight);
            listPositions[3] = new ListPosition(3, 95 * Screen.height / 640, (Screen.height - 95 * Screen.height / 640 - 10 * itemDefaultHeight) / 7 * 1, 3 * itemDefaultHeight);
        }
        
		return listPositions;
	}
	
	private void NavigationButtonClicked(NavigationButton clickedButton)
	{
		// Clicks are ignored while the page is inactive.
		if(!GuiActive)return;
		switch (clickedButton.content.linkedObject) 
		{
		case LinkedObj.Navigation:
			Debug.Log("Create a new NavigationLevel: "+clickedButton.content.idToOpen);
			
			// The new child list goes in front at index 0. The loop then sets it to level 1 and
			// moves each older list one level deeper.
			eyeScopeListen.Insert(0, new EyeScopeList(DatabaseManager.GetNavigationUnderParent(clickedButton.content.idToOpen), CreateListPostions()) );
			for (int i = eyeScopeListen.Count - 1; i > -1 ; i--) 
			{
                eyeScopeListen[i].AnimatedLevelChange(i + 1);
			}
			break;
		case LinkedObj.Product:
			Debug.Log("Show Product Page");
			// The id goes into static ActiveObjects before NewPage, because the opened page reads
			// it from there (GUIShopPage reads ActiveObjects.shop).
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
		default:
			break;
		}
	}
	
	/// <summary>
	/// Renumbers every list so the one at index fromlevel - 1 returns to level 1 and all others
	/// move by the same offset. With fromlevel 3, index 2 becomes level 1, index 3 becomes 2 and
	/// index 1 becomes 0.
	/// </summary>
	void ListLevelDown(int fromlevel)
	{
		print("Fromlevel: "+fromlevel );
		for (int i = eyeScopeListen.Count - 1; i > -1 ; i--) 
		{
            eyeScopeListen[i].AnimatedLevelChange(i - fromlevel + 2);
		}
		
	}
	
	void RemoveList(EyeScopeList ListToHandle)
	{
		// Walks backwards so RemoveAt does not shift entries that are still to be checked. Every
		// entry matching the list is destroyed and removed.
		for (int i = eyeScopeListen.Count - 1; i > -1 ; i--) 
		{
			if(eyeScopeListen[i] == ListToHandle)
			{
				 eyeScopeListen[i].Destroy();
				 eyeScopeListen.RemoveAt(i);
			}
		}
		System.GC.Collect();
	}
	
	void Update()
	{
		for (int i = eyeScopeListen.Count - 1; i > -1 ; i--) 
		{
			// Lists get an update every frame, even while the page is inactive, and receive the
			// active flag. Back-button handling only runs while the page is active.
			eyeScopeListen[i].doUpdate(GuiActive);
		}
		if(!GuiActive)return;
		AndroidBack();
	}
	
	void OnDestroy()
	{
        // Destroys every list still in the stack when the page object goes away.
        for (int i = eyeScopeListen.Count - 1; i > -1; i--)
        {
            eyeScopeListen[i].Destroy();
        }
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
		GUI.DrawTexture(PageRect, BackgroundColor);
		GUI.BeginGroup(PageRect);
		DrawStandartPage();
		// The back-to-front order draws index 0 last, so the newest list appears over the older
		// ones.
		for (int i = eyeScopeListen.Count - 1; i > -1 ; i--) 
		{
			eyeScopeListen[i].doGUI();
		}
		GUI.EndGroup();
	}
}
