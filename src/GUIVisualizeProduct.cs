using UnityEngine;
using System.Collections;

public class GUIVisualizeProduct : GUIPage
{
	public Texture2D PhotoIcon;
	public Texture2D PicImageIcon;
	public Texture2D DownloadIcon;
	// Use this for initialization
	void Start ()
	{
		SetUpPage(true);
		SetupPageHandlerButtons(true,false,true);
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	void OnGUI()
	{
		GUI.skin=gSkin;
		GUI.depth=gDepth;
		
		GUI.DrawTexture(PageRect,BackgroundColor);
		
		GUI.BeginGroup(PageRect);
		
		DrawStandartPage();
		
		//GUI
		float buttonSpace=Screen.height/64;
		
		float buttonSizes=61*Screen.height/128;
		
		// Opens the camera scene when the device has a camera, otherwise the visualize scene;
		// scene records which was chosen.
		if(GUI.Button(new Rect(Screen.width/2-1.5f*buttonSizes-buttonSpace,19*Screen.height/128,buttonSizes,buttonSizes),new GUIContent(LanguageManager.GetString("newImage"),PhotoIcon),"TakePictureButton")&&GuiActive)
		{
			//reset down here
			FreeMemory();
			
			
			if(DeviceProperties.hasCamera)
			{
				StartCoroutine(loadLevelAsync("CameraScene"));
				ActiveObjects.scene=0;
			}
			else
			{
				StartCoroutine(loadLevelAsync("VisualizeSzene"));
				ActiveObjects.scene=1;
			}
		}
		if(GUI.Button(new Rect(Screen.width/2-.5f*buttonSizes,19*Screen.height/128,buttonSizes,buttonSizes),new GUIContent(LanguageManager.GetString("chooseImage"),PicImageIcon),"TakePictureButton")&&GuiActive)
		{
			//change page to navigation page
			guiHandler.NewPage(GUIPageToOpen.SceneNavigation);
		}
		
		if(showHelp)
		{
			GUI.Label(new Rect(Screen.width/2-1.5f*buttonSizes-buttonSpace,21*Screen.height/32,buttonSizes,11*Screen.height/32),LanguageManager.GetString("sceneLoadHelpiPhone1"),"FontRegularBlack22");
			GUI.Label(new Rect(Screen.width/2-.5f*buttonSizes,21*Screen.height/32,buttonSizes,11*Screen.height/32),LanguageManager.GetString("sceneLoadHelpiPhone2"),"FontRegularBlack22");
		}
		
		GUI.EndGroup();
	}
	private void FreeMemory()
	{
		// Images and the asset cache are released before a new scene loads.
		DownloadManager.UnloadAllImages();
		
		//clear asset cache immediatly,its possible we need the system in the next level
		//the go and dg rely on the two systems and we dont want to have an time error
		//we can also not use asset bundles unload cause it uses the same system for caching
		DownloadManager.CleanAssetCash();
		
		System.GC.Collect();
		
	}
	
	private IEnumerator loadLevelAsync(string levelname)
	{
		//just to be sure to all our stuff is read we wait for the end of the frame so thats its getting finished
		yield return new WaitForEndOfFrame();
		AsyncOperation async=Application.LoadLevelAsync(levelname);
		yield return async;
	}
}
