/*
 * Keeps a stack of open GUI pages for the current scene and drives page opening, closing and level
 * changes. pageStack holds the newest page at index 0 and the scene's base menu, set by NewScene,
 * at the last index; NewScene must run before any other page call, since the list is null until
 * then. NewPage puts instantiated page prefabs on top, and Backwards and Home close pages by
 * fading out the top one. HandlePageFadingEvents finishes each fade by hiding or removing pages
 * and switching the scene cameras. Every stack change is reported through OnPageCounterChanged
 * with the new count.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GUI_Handler : MonoBehaviour
{
	#region  Variables

	public GameObject	InspirationNavigationObject, ProductNavigationObject, VisualizeNavigationObject,  VisualizeProductObject;
	public GameObject 	DesignerPageObject, ProductPageObject, MinimalProductInfoObject, ShopNavigationObject, ShopPageObject, AlbumAndSceneNavigationObject, SceneInfoObject,
						creditsObject, SaveInfoObject, HelpPageObject, LocationSearchObject, AndroidQuitObject, DatabaseError, loadingContent, mainMenuBar, visualizeMenuBar;
	
	public GUISkin LowResSkin, MidResSkin, HighResSkin, TabletLowRes, TabletHighRes;
	/// <summary>
	/// Shared by all GUI code; set in Awake from the device resolution and cleared in OnDestroy.
	/// </summary>
	public static GUISkin usedGUISkin;
	
	public delegate void PageCounterEventHandler(int PageCount);
	/// <summary>
	/// Raised with pageStack.Count after stack changes; the main menu bar uses it to light the
	/// button of the top page.
	/// </summary>
	public static event PageCounterEventHandler OnPageCounterChanged;
	
	/// <summary>
	/// Set when HomeWithSaveCheck must first close open pages; once the last fade-out leaves only
	/// the base, HandlePageFadingEvents calls HomeWithSaveCheck again. Any later NewPage clears it.
	/// </summary>
	bool requestHome;
	
	Camera[] _SceneCameras;
	
	#endregion
	
	#region pagenavigation
	/// <summary>
	/// Returns the live list rather than a copy; index 0 is the top page.
	/// </summary>
	public List<PageInstance> openPages	{get{return pageStack;}}
	List<PageInstance> pageStack;
	
	#endregion
	
	#region Intialize and Destroy
	void Awake ()
	{
		DontDestroyOnLoad(gameObject);
		
		GUIPage.OnPageFadingEnded += HandlePageFadingEvents;
		QualityManager.SetQualityUp();
		ChooseSkin();
	}
	
	void OnDestroy ()
	{
		_SceneCameras = null;
		usedGUISkin = null;
		
		GUIPage.OnPageFadingEnded -= HandlePageFadingEvents;
		pageStack = null;
	}
	
	/// <summary>
	/// Any resolution value not listed falls back to HighResSkin.
	/// </summary>
	void ChooseSkin()
	{
		switch(DeviceProperties.deviceResolution)
		{
		case DeviceResolition.TabletHigh:
			usedGUISkin = TabletHighRes;
			break;
		case DeviceResolition.TabletLow:
			usedGUISkin = TabletLowRes;
			break;
		case DeviceResolition.Low:
			usedGUISkin = LowResSkin;
			break;
		case DeviceResolition.Mid:
			usedGUISkin = MidResSkin;
			break;
		default:
			usedGUISkin = HighResSkin;
			break;
		}	
	}
	
	#endregion
	
	#region Page Controlling
	
	/// <summary>
	/// Starts a fresh stack holding only the base menu, so pages from the previous scene are no
	/// longer tracked. On tablets only the two named scenes get a menu bar.
	/// </summary>
	public void NewScene(GUIPageToOpen PageId, GameObject SceneBaseMenu, Camera[] sceneCameras)
	{
		pageStack = new List<PageInstance>();
		pageStack.Add(new PageInstance(PageId, SceneBaseMenu));
		
		_SceneCameras = sceneCameras;
		
		#region Instantiate Tablet menubar
		// if Device is a Tablet instaniate a Menu bar on screen
		if(DeviceProperties.isTablet)
		{
			switch(Application.loadedLevelName)
			{
			case "MainMenu_Phone":
				Instantiate(mainMenuBar);
				break;
			case "VisualizeSzene":
				Instantiate(visualizeMenuBar);
				break;
			}
		}
		
		#endregion
		
		if(OnPageCounterChanged != null)
			OnPageCounterChanged(pageStack.Count);
		Resources.UnloadUnusedAssets();
		System.GC.Collect();
	}
	
	/// <summary>
	/// If the page id is already open, a hit at index 0 changes nothing and a hit at index i calls
	/// Backwards(i), which closes everything above it.
	/// </summary>
	public void NewPage(GUIPageToOpen source)
	{
		// check if Page is already open
		for(int i=pageStack.Count - 1; i > -1; i--)
		{
			if(source == pageStack[i].pageId)
			{
				Debug.Log("Desired page already loaded");
				if(i == 0)
				{
					return;
				}
				else
				{
					Backwards(i);
					return;
				}
			}
		}
		
		// add new Page, Start Loading Process if necessary
		requestHome = false;
		switch(source)
		{
		case GUIPageToOpen.Home:
			Home();
			break;
		case GUIPageToOpen.CameraScene:
			StartCoroutine("LoadCameraScene");
			break;
		case GUIPageToOpen.Credits:
			pageStack.Insert(0, new PageInstance(source, (GameObject)Instantiate(creditsObject)));
			break;
		case GUIPageToOpen.ProductNavigation:
			// Section pages clear every page between the current top and the base before the new
			// page goes on top.
			RemovePagesInBackground();
			pageStack.Insert(0, new PageInstance(source, (GameObject)Instantiate(ProductNavigationObject)));
			break;
		case GUIPageToOpen.VisualizeNavigation:
			pageStack.Insert(0, new PageInstance(source, (GameObject)Instantiate(VisualizeNavigationObject)));
			break;
		case GUIPageToOpen.InspirationNavigation:
			RemovePagesInBackground();
			pageStack.Insert(0, new PageInstance(source, (GameObject)Instantiate(InspirationNavigationObject)));
			break;
		case GUIPageToOpen.ShopNavigation:
			RemovePagesInBackground();
			pageStack.Insert(0, new PageInstance(source, (GameObject)Instantiate(ShopNavigationObject)));
			break;
		case GUIPageToOpen.ShopInfo:
			pageStack.Insert(0, new PageInstance(source, (GameObject)Instantiate(ShopPageObject)));
			break;
		case GUIPageToOpen.NextShop:
			// Subscribes before starting the search so the result reaches LocationSearchFinished.
			NewPage(GUIPageToOpen.ShopNavigation);
			NewPage(GUIPageToOpen.LocationSearch);
			LocationFinder.OnLocationFound += LocationSearchFinished;
			LocationFinder.GetNextShopLocation(this);
			break;
		case GUIPageToOpen.ProductInfo:
			pageStack.Insert(0, new PageInstance(source, (GameObject)Instantiate(ProductPageObject)));
			break;
		case GUIPageToOpen.MinimalProductInfo:
			pageStack.Insert(0, new PageInstance(source, (GameObject)Instantiate(MinimalProductInfoObject)));
			break;
		case GUIPageToOpen.DesignerInfo:
			pageStack.Insert(0, new PageInstance(source, (GameObject)Instantiate(DesignerPageObject)));
			break;
		case GUIPageToOpen.VisualizeProduct:
			pageStack.Insert(0, new PageInstance(source, (GameObject)Instantiate(VisualizeProductObject)));
			break;
		case GUIPageToOpen.SceneNavigation:
			if(DeviceProperties.isTablet)
				RemovePagesInBackground();
			pageStack.Insert(0, new PageInstance(source, (GameObject)Instantiate(AlbumAndSceneNavigationObject)));
			break;
		case GUIPageToOpen.SceneInfo:
			pageStack.Insert(0, new PageInstance(source, (GameObject)Instantiate(SceneInfoObject)));
			break;
		case GUIPageToOpen.SaveInfo:
			pageStack.Insert(0, new PageInstance(source, (GameObject)Instantiate(SaveInfoObject)));
			break;
		case GUIPageToOpen.HelpPage:
			pageStack.Insert(0, new PageInstance(source, (GameObject)Instantiate(HelpPageObject)));
			break;
		case GUIPageToOpen.LocationSearch:
			pageStack.Insert(0, new PageInstance(source, (GameObject)Instantiate(LocationSearchObject)));
			break;
		case GUIPageToOpen.AndroidQuit:
			pageStack.Insert(0, new PageInstance(source, (GameObject)Instantiate(AndroidQuitObject)));
			break;
		case GUIPageToOpen.DatabaseError:
			// These two never enter the stack, so Backwards and the fade handling never see them.
			Instantiate(DatabaseError);
			break;
		case GUIPageToOpen.loadingContent:
			Instantiate(loadingContent);
			break;
		}
		
		//deaktivate other Gameobjects - DontDestroy will result in CPU lost!
		for(int i = pageStack.Count - 1; i > 0; i--)
		{
			// Each page under the new top gets GUIDeaktivate with its index plus one, so index 1
			// receives 2.
			pageStack[i].pageObject.SendMessage("GUIDeaktivate", i + 1, SendMessageOptions.DontRequireReceiver);
		}
		if(OnPageCounterChanged != null)
			OnPageCounterChanged(pageStack.Count);
	}
	
	/// <summary>
	/// Keeps only the current top and the base: pages between are destroyed at once, the top fades
	/// out and is removed later by HandlePageFadingEvents, and the base is reactivated. With [C, B,
	/// A, base], A and B are destroyed and C fades, leaving [C, base].
	/// </summary>
	void RemovePagesInBackground()
	{
		for(int i = _SceneCameras.Length - 1; i > -1; i--)
		{
			_SceneCameras[i].enabled = true;
		}
		
		for(int i = pageStack.Count - 2; i > -1 ; i--)
		{
			if(i == 0)
			{
				pageStack[i].pageScript.FadeOut();
				break;
			}
			
			pageStack[i].pageObject.active = true;
			DestroyImmediate(pageStack[i].pageObject);
			pageStack.RemoveAt(i);
		}
		
		ActiveObjects.Resett();
		pageStack[pageStack.Count - 1].pageObject.SetActiveRecursively(true);
	}
	
	public void Backwards()
	{
		Backwards(1);
	}
	
	/// <summary>
	/// Makes the page at index ArrayId the new top: pages between it and the top are destroyed, it
	/// is reactivated and sent ResetPage, and the top fades out. For [D, C, B, A, base] and ArrayId
	/// 3, B and C go and D fades, ending with [A, base]. ArrayId at or beyond Count only logs a
	/// warning.
	/// </summary>
	public void Backwards(int ArrayId)
	{
		if(ArrayId >= pageStack.Count)
		{
			Debug.LogWarning("Nice Try to Kill more then all Pages, get a better Idea!");
			return;
		}
		
		// destroy depending GameObjects
		for(int i = ArrayId - 1; i > 0; i--)
		{
			pageStack[i].pageObject.active = true;
			DestroyImmediate(pageStack[i].pageObject);
			pageStack.RemoveAt(i);
		}
		
		// activate camera when all open Pages are deleted
		if(pageStack.Count < 3)
		{
			ActiveObjects.Resett();
			for(int i = _SceneCameras.Length-1; i > -1; i--)
			{
				_SceneCameras[i].enabled = true;
			}
		}
		
		// activate next Page
		if(pageStack.Count > 1)
			pageStack[1].pageObject.SetActiveRecursively(true);
		pageStack[1].pageObject.SendMessage("ResetPage", SendMessageOptions.DontRequireReceiver);
		
		pageStack[0].pageScript.FadeOut();
		
		if(OnPageCounterChanged != null)
			OnPageCounterChanged(pageStack.Count);
	}
	
	/// <summary>
	/// A popup on top is destroyed directly instead of faded. If the base is the home page the
	/// stack falls back to it; otherwise downloads, cached assets and instantiated objects are
	/// cleared and the main menu level reloads behind a loading screen.
	/// </summary>
	public void Home()
	{
		ActiveObjects.Resett();
		
		// is page backround overlay instead of closing it
		if(pageStack[0].pageScript.isPopup)
		{
			Destroy(pageStack[0].pageObject);
			pageStack.RemoveAt(0);
		}
		
		if(pageStack.Count > 1 && pageStack[pageStack.Count - 1].pageId == GUIPageToOpen.Home)
		{
			Backwards (pageStack.Count - 1);
		}
		else
		{
			DownloadManager.DeleteAllImages();
			DownloadManager.CleanAssetCash();
			InstantiateManager.DeleteAllObjects();
			ActiveObjects.loading = LanguageManager.GetString("loadHomeScene");
			NewPage(GUIPageToOpen.loadingContent);
			Application.LoadLevel("MainMenu_Phone");
		}
	}
	
	/// <summary>
	/// requestHome makes the end of the last fade-out call this method again, which then asks to
	/// save or goes home.
	/// </summary>
	public void HomeWithSaveCheck()
	{
		// check if Page is Open - First close all other Pages 
		if(pageStack.Count > 1)
		{
			requestHome = true;
			Backwards (pageStack.Count - 1);
			return;
		}
		else if(Application.loadedLevelName == "VisualizeSzene" && SaveManager.sceneModified)
		{
			// ask if user want to save
			EtceteraAndroidManager.alertButtonClickedEvent += DecideHome;
			// DecideHome removes both subscriptions, so one answer is handled once.
			EtceteraAndroidManager.alertCancelledEvent += DecideHome;
			
			EtceteraAndroid.showAlert(LanguageManager.GetString("saveQuestionTitle"), LanguageManager.GetString("saveQuestionBody"), LanguageManager.GetString("Yes"), LanguageManager.GetString("No"));
		}
		else
		{
			Home ();
		}
	}
	
	/// <summary>
	/// Keeps only the top page, then loads the camera scene if the device has a camera, otherwise
	/// the visualize scene with scene 6 and its album background. The coroutine ends when the load
	/// finishes.
	/// </summary>
	IEnumerator LoadCameraScene()
	{
		// Runs from the end so RemoveAt(i) shifts no page still to visit; every page under the top
		// one is removed.
		for(int i = pageStack.Count - 1; i > 0; i--)
		{
			pageStack[i].pageObject.active = true;
			Destroy(pageStack[i].pageObject);
			pageStack.RemoveAt(i);
		}
		
		Debug.Log("Loading New Scene");
		DownloadManager.CleanAssetCash();
		DownloadManager.UnloadAllImages();
		
		AsyncOperation async;
		// set Loading message according to future scene
		if(DeviceProperties.hasCamera)
		{
			ActiveObjects.loading = LanguageManager.GetString("loadCameraScene");
			NewPage(GUIPageToOpen.loadingContent);
			async = Application.LoadLevelAsync("CameraScene");
		}
		else
		{
			ActiveObjects.loading = LanguageManager.GetString("loadVisualizeScene");
			NewPage(GUIPageToOpen.loadingContent);
			
			ActiveObjects.scene = 6;
			
			SceneInformation sceneInfo = DatabaseManager.loadAndSaveAcessObject.GetSceneInformation(6);
			PhotoManager.LoadImg(FileManager.savePath + sceneInfo.Albumid + "/AlbumBackground.jpg");
			
			async = Application.LoadLevelAsync("VisualizeSzene");
		}
		
		
		
		yield return async;
	}
	
	/// <summary>
	/// A cancelled alert counts as an empty answer, which is not Yes, so it goes home without
	/// saving.
	/// </summary>
	void DecideHome()
	{	DecideHome(string.Empty); }
	
	void DecideHome(string answer)
	{
		EtceteraAndroidManager.alertCancelledEvent -= DecideHome;
		EtceteraAndroidManager.alertButtonClickedEvent -= DecideHome;
		
		if(answer == LanguageManager.GetString("Yes"))
		{
			// Yes saves and stays in the scene; Home is not called here.
			SaveManager.SaveScene();
		}
		else
		{
			Home ();
		}
	}
	
	/// <summary>
	/// After a fade-in, each page below the top is hidden unless the page directly above it is a
	/// popup; then it only gets GUIDeaktivate(1). For [popup P, A, base] the base is hidden and A
	/// stays visible. After a fade-out, the sending page leaves the stack, the new top gets
	/// GUIActivate and the object is destroyed.
	/// </summary>
	void HandlePageFadingEvents(bool isPageActive, GameObject sendingObject)
	{
		if(isPageActive)
		{
			for(int i = pageStack.Count - 1; i > 0; i--)
			{
				if(pageStack[i-1].pageScript.isPopup == false)
				{
					pageStack[i].pageObject.SetActiveRecursively(false);
				}
				else
				{
					pageStack[i].pageScript.GUIDeaktivate(1);
				}
			}
		}
		else
		{
			for(int i= 0; i < pageStack.Count; i++)
			{
				if(pageStack[i].pageObject == sendingObject)
				{
					// remove from list
					pageStack.RemoveAt(i);
					// activate other pages
					pageStack[0].pageObject.SendMessage("GUIActivate", 0, SendMessageOptions.RequireReceiver);
					
					Destroy(sendingObject);
					break;
				}
			}
		}	
				
		if(OnPageCounterChanged != null)
			OnPageCounterChanged(pageStack.Count);
		 
		// Pages above the base stop the scene cameras. Down to the base, images are unloaded; the
		// main menu reloads its level, elsewhere a pending home request runs.
		if(pageStack.Count > 1)
		{
			for(int i = _SceneCameras.Length - 1; i > -1; i--)
			{
				_SceneCameras[i].enabled = false;
			}
		}
		else
		{
			DownloadManager.UnloadAllImages();
			if(Application.loadedLevelName == "MainMenu_Phone")
			{
				DownloadManager.CleanAssetCash();
				Application.LoadLevel("MainMenu_Phone");
			}
			else if(requestHome)
			{
				Debug.Log("Send back Home");
				requestHome = false;
				HomeWithSaveCheck();
			}
		}
	}
	
	public void LoadMainSceneWithSceneImage()
	{
		StartCoroutine("LoadMainSceneWithSceneImageCouroutine");	
	}
	
	IEnumerator LoadMainSceneWithSceneImageCouroutine()
	{
		EtceteraAndroid.showProgressDialog(LanguageManager.GetString("loading"), LanguageManager.GetString("loadHomeScene"));
		AsyncOperation async = Application.LoadLevelAsync("MainMenu_Phone");
		
		while(!async.isDone)
		{
			yield return new WaitForEndOfFrame();
		}
		
		Debug.Log("Load Scene image :" + SaveManager.openScene + ", " + ActiveObjects.scene);
		
		yield return new WaitForSeconds(0.05f);
		NewPage(GUIPageToOpen.SceneNavigation);
		// Set between the two calls so SceneInfo opens for the saved scene.
		ActiveObjects.scene = SaveManager.openScene;
		NewPage(GUIPageToOpen.SceneInfo);
		EtceteraAndroid.hideProgressDialog();
	}
	
	/// <summary>
	/// If the top page is not a popup the result is ignored; otherwise the top page is closed and,
	/// on success, the shop's info page opens. Both paths unsubscribe, so it runs at most once per
	/// search.
	/// </summary>
	public void LocationSearchFinished(bool success, int shopID)
	{
		if(!pageStack[0].pageScript.isPopup)
		{
			Debug.Log("ignore ShopSearch");
			LocationFinder.OnLocationFound -= LocationSearchFinished;
			return;
		}
		
		Backwards();
		
		if(success)
		{
			ActiveObjects.shop = shopID;
			NewPage(GUIPageToOpen.ShopInfo);
		}
		
		LocationFinder.OnLocationFound -= LocationSearchFinished;
	}
	
	
	#endregion
}
