// The scene builders: create what each scene of the app holds, with the inspector values a scene file would give.
using System;
using System.Reflection;
using UnityEngine;

static class Scenes
{
	static readonly (string field, Type page)[] pages = {
		("InspirationNavigationObject", typeof(GUIInspirationNavigation)), ("ProductNavigationObject", typeof(GUIProductNavigation)),
		("VisualizeNavigationObject", typeof(GUIModelNavigation)), ("VisualizeProductObject", typeof(GUIVisualizeProduct)),
		("DesignerPageObject", typeof(GUIDesignerPage)), ("ProductPageObject", typeof(GUIProductPage)),
		("MinimalProductInfoObject", typeof(GUIProductInfoPage)), ("ShopNavigationObject", typeof(GUIShopNavigation)),
		("ShopPageObject", typeof(GUIShopPage)), ("AlbumAndSceneNavigationObject", typeof(GUIAlbumSelection)),
		("SceneInfoObject", typeof(GUISceneInfoPage)), ("creditsObject", typeof(GUICreditsPage)), ("SaveInfoObject", typeof(GUISaveScene)),
		("HelpPageObject", typeof(GUIHelpPage)), ("LocationSearchObject", typeof(GUISearchPosition)), ("AndroidQuitObject", typeof(GUIAndroidQuit)),
		("DatabaseError", typeof(GUIDatabaseErrorPage)), ("loadingContent", typeof(GUILoadingPage)),
		("mainMenuBar", typeof(MenuBar_MainMenu)), ("visualizeMenuBar", typeof(MenuBar_VisualizeMenu)) };

	/// <summary>A scene object, inactive until Activate, so every Awake sees its inspector fields.</summary>
	static GameObject Obj(string name)
	{
		GameObject g = new GameObject(name);
		g.active = false;
		return g;
	}

	static void Activate(params GameObject[] objects)
	{
		foreach (GameObject g in objects) g.active = true;
	}

	/// <summary>Adds a component, gives each of its public Texture2D fields a blank placeholder, then sets the named fields.</summary>
	static Component Add(GameObject g, Type type, params object[] fields)
	{
		Component c = g.AddComponent(type);
		foreach (FieldInfo f in type.GetFields(BindingFlags.Public | BindingFlags.Instance))
			if (f.FieldType == typeof(Texture2D)) f.SetValue(c, new Texture2D(4, 4) { name = f.Name });
		for (int i = 0; i < fields.Length; i += 2) type.GetField((string)fields[i]).SetValue(c, fields[i + 1]);
		return c;
	}

	static T Add<T>(GameObject g, params object[] fields) where T : Component { return (T)Add(g, typeof(T), fields); }

	static Camera MainCamera(Vector3 position, Vector3 euler)
	{
		GameObject g = Obj("Main Camera");
		g.tag = "MainCamera";
		g.transform.position = position;
		g.transform.eulerAngles = euler;
		return g.AddComponent<Camera>();
	}

	static GUISkin Skin(string name) { return new GUISkin { name = name }; }

	public static void Boot()
	{
		GameObject managers = Obj("GUI_Handler");
		Add<LanguageManager>(managers, "detectLanguage", true, "defaultLanguage", SystemLanguage.German, "relativePath", "Languages", "languageFileName", "Strings");
		Add<DownloadManager>(managers);
		GUI_Handler handler = Add<GUI_Handler>(managers, "LowResSkin", Skin("LowResSkin"), "MidResSkin", Skin("MidResSkin"), "HighResSkin", Skin("HighResSkin"),
			"TabletLowRes", Skin("TabletLowRes"), "TabletHighRes", Skin("TabletHighRes"));
		foreach (var p in pages)
		{
			GameObject prefab = Engine.NewPrefab(p.page.Name);
			if (p.page == typeof(GUIProductPage))
			{
				prefab.AddComponent<Camera>().enabled = false;
				Light own = prefab.AddComponent<Light>();
				own.enabled = false;
				Add(prefab, p.page, "ownLight", own);
			}
			else Add(prefab, p.page);
			typeof(GUI_Handler).GetField(p.field).SetValue(handler, prefab);
		}
		Add<LocationFinder>(managers);
		Add<DeviceOrientationManager>(managers, "allowedDeviceOrientation", new[] { DeviceOrientation.LandscapeLeft, DeviceOrientation.LandscapeRight });
		// WebUpdateManager outlives the boot scene: it destroys itself after the main menu has loaded.
		GameObject bar = Obj("UpdateBar"), prozent = Obj("Prozent");
		TextMesh text = prozent.AddComponent<TextMesh>();
		Add<WebUpdateManager>(managers, "UpdateBarCube", bar, "ProzentText", text, "useInTestmode", false);
		// QualityManager follows GUI_Handler's page counter, so it lives on its persistent object.
		Add<QualityManager>(managers);
		GameObject copy = Obj("CopyDefaultContent");
		Add<CopyDefaultContent>(copy);
		Activate(MainCamera(new Vector3(0, 0, -10), Vector3.zero).gameObject, bar, prozent, managers, copy);
	}

	public static void MainMenu()
	{
		Camera cam = MainCamera(new Vector3(0, 0, -10), Vector3.zero);
		cam.orthographic = true;
		cam.orthographicSize = 10;
		cam.gameObject.AddComponent<AdaptMainMenuPlane>();
		GameObject content = Obj("MenuContent"), mover = Obj("MoveMainMenuContent"), menu = Obj("MainMenu"), news = Obj("NewsLoader");
		content.transform.position = new Vector3(0, -3, 0);
		Add<LookAtCamera>(content, "cameraToLookAt", cam);
		Add<MoveMainMenuContent>(mover, "ContentToMove", content.transform);
		Add<NewsLoader>(news);
		Add<GUIMainMenu>(menu);
		Activate(cam.gameObject, content, mover, news, menu);
	}

	public static void CameraScene()
	{
		Camera cam = MainCamera(Vector3.zero, Vector3.zero);
		GameObject controle = Obj("CameraObject");
		Add<CameraControle>(controle);
		Activate(cam.gameObject, controle);
	}

	public static void Visualize()
	{
		Camera cam = MainCamera(new Vector3(0, 1.5f, -4), new Vector3(15, 0, 0));
		GameObject scale = Obj("ScaleObject"), plane = Obj("Background"), light = Obj("Light");
		plane.transform.parent = cam.transform;
		plane.transform.localPosition = new Vector3(0, 0, 20);
		plane.AddComponent<MeshRenderer>();
		Add<LoadImage>(plane, "sceneCamera", cam);
		light.transform.eulerAngles = new Vector3(50, -30, 0);
		light.AddComponent<Light>();
		light.AddComponent<RecolorLight>();
		GameObject input = Obj("InputManager"), save = Obj("SaveManager"), spawn = Obj("InstantiateManager"), menu = Obj("FurnitureMenu");
		input.AddComponent<ObjectDraggerManagerMobile>();
		if (Engine.platform != RuntimePlatform.Android && Engine.platform != RuntimePlatform.IPhonePlayer) input.AddComponent<ObjectDraggerManagerPC>();
		Add<SaveManager>(save, "SceneCamera", cam, "Android_AAShader", new Shader(), "iOS_AAShader", new Shader());
		Add<InstantiateManager>(spawn, "ScaleObject", scale);
		Add<GUIFurnitureMenu>(menu, "ScaleObject", scale);
		// The tooltip shares the base menu's object: GUI_Handler deactivates and reactivates that object and sends
		// it GUIActivate when the pages over it close, which the tooltip needs after its info button.
		Add<GUIToolTip>(menu);
		// InstantiateManager's Awake looks the tooltip up, so the menu is active first.
		Activate(cam.gameObject, plane, scale, light, input, save, menu, spawn);
	}
}
