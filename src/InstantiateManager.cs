/*
 * Spawns furniture pieces into the scene from downloaded model assets and keeps the static list of
 * what was spawned. A single product goes InstantiateProduct → ProductObject.LoadAsset →
 * AssetLoaded(bool), while a saved scene goes InstantiateProducts → DownloadManager.LoadAsset →
 * AssetLoaded(AssetDownloadValues). Both callbacks instantiate the asset temporarily and collect
 * its children tagged as furniture or accessory. They clone the wanted children into objectList,
 * scaled like ScaleObject, and then destroy the temporary copy. Awake has to run before any static
 * method, since it creates objectList and caches the camera and scale object those methods use.
 */
using UnityEngine;
using System.Collections.Generic;
using System;


/// <summary>
/// Script, das die Product-Hologramme spawnt!!!
/// </summary>
public class InstantiateManager : GUIPage
{
	/// <summary>
	/// Drawn over the whole screen in OnGUI while a single product is loading.
	/// </summary>
	public Texture2D transparentWhite;
    Rect loadingBoxRect;					//Rechteck für die Loadingbox
    Rect loadingTitleRect;					//Loading-Überschrift
    Rect loadingTextRect;					//Rechteck für die (Loading-)Text
	string loadingString;					//Variable für den Loadingstring
	/// <summary>
	/// Static so the static load methods can switch it: InstantiateProduct sets it, both
	/// AssetLoaded overloads clear it, and OnGUI draws nothing while it is false.
	/// </summary>
	static bool showloadingScreen;			//Ausgabe des Loadingscreen exkulsiv
	

	public delegate void ObjectSpawnedEventHandler();
	/// <summary>
	/// Occurs when on object was spawned.
	/// </summary>
	public static event ObjectSpawnedEventHandler OnObjectSpawned;
	//für Maßstabaufteilung
	public GameObject ScaleObject;				//GameObject mit dem richtigen Maßstab
	/// <summary>
	/// Static copy of ScaleObject, set in Awake; each spawned piece takes over its localScale.
	/// </summary>
	public static GameObject staticScaleObject;	//GameObject mit dem richtigen Maßstab



	/// <summary>
	/// Spawned pieces are named "productId_index"; DeleteObject compares these names to decide
	/// whether an asset is still in use.
	/// </summary>
	public static List<GameObject> objectList;	//Liste aller gespawnten Möbelstücke
	
	/// <summary>
	/// Holds the product of the latest InstantiateProduct call; AssetLoaded(bool) reads its model
	/// and ID and unsubscribes from it.
	/// </summary>
	static private ProductObject productObject;	//productObject für die Objectdaten des Products
	static Camera mainCamera;					//Szenenkamera

	static GUIToolTip toolTipScript;
	static MonoBehaviour callerScript;

	static GUI_Handler menuHandler;
    /// <summary>
    /// Instances of the scene being loaded; a handled entry gets ProductId -1, so a later callback
    /// for the same product moves on to the next matching entry.
    /// </summary>
    static InteractiveObjectInstance[] instancesToLoad;


	// Use this for initialization
	void Awake ()
	{
		objectList = new List<GameObject>();
		mainCamera = Camera.main;
		staticScaleObject = ScaleObject;

		toolTipScript = FindObjectOfType(typeof(GUIToolTip)) as GUIToolTip;
		callerScript = this;

		menuHandler = FindObjectOfType(typeof(GUI_Handler)) as GUI_Handler;

	}

	void Start()
	{
		SetUpPage(false);
		_isPopup = true;
		CalculateRects();
		showloadingScreen = false;
		gDepth = 50;

		SetupPageHandlerButtons(false, false, false);
	}

	/// <summary>
	/// Phone sizes are design values scaled by Screen.height/640, tablet sizes by
	/// Screen.height/768. The products are computed in integer arithmetic before becoming floats,
	/// so fractions drop: on a phone 1000 pixels high, spacer is 20*1000/640 = 31.
	/// </summary>
	void CalculateRects()
	{
		float spacer;

		if(!DeviceProperties.isTablet){
			spacer = 20 * Screen.height / 640;
			loadingBoxRect = new Rect(Screen.width/2 - (250 * Screen.height / 640), 200 * Screen.height / 640, 500 * Screen.height / 640, 200 * Screen.height / 640);		
			loadingTitleRect = new Rect(loadingBoxRect.x + spacer, loadingBoxRect.y + spacer, loadingBoxRect.width - 2*spacer, spacer);
			loadingTextRect = new Rect(loadingBoxRect.x + spacer, loadingBoxRect.y + 3*spacer, loadingBoxRect.width - 2*spacer, 165 * Screen.height / 768);
		}
		else{
            spacer = 10 * Screen.height / 768;
			loadingBoxRect = new Rect(Screen.width/2 - (225 * Screen.height / 768), 230 * Screen.height / 768, 450 * Screen.height / 768, 150 * Screen.height / 768);		
			loadingTitleRect = new Rect(loadingBoxRect.x + 2*spacer, loadingBoxRect.y + 2*spacer, loadingBoxRect.width - 4*spacer, spacer);
			loadingTextRect = new Rect(loadingBoxRect.x + 2*spacer, loadingTitleRect.y + loadingTitleRect.height + 2*spacer, loadingBoxRect.width - 4*spacer, 165 * Screen.height / 768);
		}


		// The box rect is adjusted by the overflow of the StandartButton style before it is drawn.
		RectOffset overflow = gSkin.GetStyle("StandartButton").overflow;
		loadingBoxRect = CalculateRectOverflow(loadingBoxRect, overflow);
	}


	/// <summary>
	/// While loading, a button covering PageRect calls Backwards when clicked, and transparentWhite
	/// is then laid over the whole screen.
	/// </summary>
	void OnGUI()
    {
		if(!showloadingScreen)
			return;


		GUI.skin = gSkin;
		GUI.depth = gDepth;

		DrawStandartPage();
		if(GUI.Button(PageRect, string.Empty))
			Backwards();
		GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), transparentWhite);

				

    }



	/// <summary>
	/// Marks the scene modified and shows the Android progress dialog first. The handler is
	/// attached before LoadAsset so it is in place even if the load reports back at once;
	/// AssetLoaded(bool) detaches it again.
	/// </summary>
	public static void InstantiateProduct(int internID){
		SaveManager.sceneModified = true;
		showloadingScreen = true;
		EtceteraAndroid.showProgressDialog(LanguageManager.GetString("loading"), LanguageManager.GetString("loadContent"));
		productObject = DatabaseManager.GetProductInformation(internID);
		productObject.OnAssetLoaded += AssetLoaded;
		productObject.LoadAsset();
	}

	/// <summary>
	/// Instances are matched to loaded assets by ProductId, so two instances with the same product
	/// need two load callbacks; the DownloadManager handler stays subscribed, once however often
	/// a scene is loaded.
	/// </summary>
	public static void InstantiateProducts(InteractiveObjectInstance[] instances){
		DownloadManager.OnAssetLoaded -= AssetLoaded;
		DownloadManager.OnAssetLoaded += AssetLoaded;
		instancesToLoad = instances;

		// Each instance requests its own load, going from the last instance to the first.
		for(int i = instances.Length - 1; i > -1; i--){
			ProductObject currentProduct = DatabaseManager.GetProductInformation(instances[i].ProductId);
			DownloadManager.LoadAsset(currentProduct.ID_intern, currentProduct.modell_path, currentProduct.modell_version);
		}

	}

	/// <summary>
	/// Each call spawns at most one instance: the last entry in instancesToLoad that has the loaded
	/// product ID and is not yet handled. Example: ProductIds [5, 7, 5] and two callbacks for 5;
	/// the first handles index 2 and sets it to -1, the second then finds index 0. The progress
	/// dialog is hidden on every callback.
	/// </summary>
	static void AssetLoaded(AssetDownloadValues assetInformation){
		showloadingScreen = false;
		EtceteraAndroid.hideProgressDialog();
		
		for(int i = instancesToLoad.Length - 1; i > -1; i--){
			if(instancesToLoad[i].ProductId == assetInformation.internId){
				GameObject currentInstance = (GameObject)UnityEngine.Object.Instantiate(assetInformation.asset, Vector3.zero, Quaternion.identity);
			    // GetComponentsInChildren includes the root's own Transform, so a tagged root is
			    // counted first in accessoireList.
			    Transform[] children = currentInstance.GetComponentsInChildren<Transform>();

			    List<GameObject> accessoireList = new List<GameObject>();
			    foreach (Transform child in children) {
			        if(child.gameObject.tag == ObjectDraggerInfo.furnitureTag || child.gameObject.tag == ObjectDraggerInfo.accessoireTag || child.gameObject.tag == ObjectDraggerInfo.fixedAccessoireTag) {
			             accessoireList.Add(child.gameObject);
			        }
			    }
			    for(int j = accessoireList.Count - 1; j > -1; j--){
					// subId indexes the tagged pieces in hierarchy order; if no index matches,
					// nothing is added.
					if(j == instancesToLoad[i].subId){
						// The clone gets the saved position and rotation, the name
						// "productId_subId", the ScaleObject scale and the saved material.
						objectList.Add((GameObject)UnityEngine.Object.Instantiate(accessoireList[j], instancesToLoad[i].position, instancesToLoad[i].rotation));		
						objectList[objectList.Count - 1].name = instancesToLoad[i].ProductId.ToString() + "_" + instancesToLoad[i].subId.ToString();
						objectList[objectList.Count -1].transform.localScale = staticScaleObject.transform.localScale;
						objectList[objectList.Count -1].SendMessage("SetMaterial", instancesToLoad[i].MaterialId, SendMessageOptions.DontRequireReceiver);
						GUIToolTip.SetLastActiveObject(objectList[objectList.Count - 1].transform);
						break;
					}
			    }
				
				
				// The temporary copy is only a source for the clones; Destroy removes it at the
				// end of the frame.
				Destroy(currentInstance);
				accessoireList = null;
				instancesToLoad[i].ProductId = -1;
				break;
			}
		}
	}

	/// <summary>
	/// The handler detaches itself first, so each LoadAsset call is answered once. On success every
	/// tagged piece is spawned, from last to first, with material 0 and a fixed 150° turn about Y.
	/// OnObjectSpawned is raised whether or not the load succeeded.
	/// </summary>
	static void AssetLoaded(bool isLoaded){
		productObject.OnAssetLoaded -= AssetLoaded;
		showloadingScreen = false;
		EtceteraAndroid.hideProgressDialog();
		if(isLoaded){

			GameObject FurnitureInstance = (GameObject)UnityEngine.Object.Instantiate(productObject.FurnitureModell, Vector3.zero, Quaternion.identity);
		    Transform[] children = FurnitureInstance.GetComponentsInChildren<Transform>();

		    List<GameObject> accessoireList = new List<GameObject>();
		    foreach (Transform child in children) {
		        if(child.gameObject.tag == ObjectDraggerInfo.furnitureTag || child.gameObject.tag == ObjectDraggerInfo.accessoireTag || child.gameObject.tag == ObjectDraggerInfo.fixedAccessoireTag) {
		             accessoireList.Add(child.gameObject);
		        }
		    }
		    for(int j = accessoireList.Count - 1; j > -1; j--){
		    	// Each piece keeps its offset inside the model, scaled by ScaleObject's x scale.
		    	// The spawn point is searched again for every piece, so each search also sees the
		    	// pieces added before it.
		    	objectList.Add((GameObject)UnityEngine.Object.Instantiate(accessoireList[j], SearchForBestSpawnPlace() + (accessoireList[j].transform.position*staticScaleObject.transform.localScale.x), Quaternion.Euler(0, 150, 0)));
				objectList[objectList.Count - 1].name = productObject.ID_intern.ToString() + "_" + j.ToString();
				objectList[objectList.Count -1].transform.localScale = staticScaleObject.transform.localScale;

				objectList[objectList.Count -1].SendMessage("SetMaterial", 0, SendMessageOptions.DontRequireReceiver);
		    }

			
			// The last piece added, accessoireList[0], becomes the active object and the highlight
			// target.
			GUIToolTip.SetLastActiveObject(objectList[objectList.Count - 1].transform);
			Destroy(FurnitureInstance);
			GUIToolTip.DragInputHandler.SendMessage("SetHighlightTarget", objectList[objectList.Count - 1].transform, SendMessageOptions.DontRequireReceiver);
		}
		
		if(OnObjectSpawned != null)
			OnObjectSpawned();
	}


	/// <summary>
	/// The copy keeps the source's name, so DeleteObject treats the original and the copy as
	/// sharing one asset.
	/// </summary>
	public static void DublicateProduct(GameObject objectToDublicate){
		SaveManager.sceneModified = true;
		objectList.Add((GameObject)UnityEngine.Object.Instantiate(objectToDublicate, SearchForBestSpawnPlace(), Quaternion.Euler(0, 150, 0)));		
		objectList[objectList.Count - 1].name = objectToDublicate.name;
		toolTipScript.UpdateToolTip(true, objectList[objectList.Count - 1].transform);
	}

	/// <summary>
	/// The asset is removed from the download cache only when no remaining object in objectList
	/// carries the deleted object's name.
	/// </summary>
	public static void DeleteObject(GameObject objectToDestroy){
		SaveManager.sceneModified = true;
		string currentName = objectToDestroy.name;
		if(objectList.Contains(objectToDestroy)){
			objectList.Remove(objectToDestroy);
		}
		Destroy(objectToDestroy);

		//Find Object which uses same asset
		bool foundAsset = false;
		for(int i = objectList.Count - 1; i > -1; i--){
			if(objectList[i].name == currentName){
				foundAsset = true;
				break;
			}
		}

		if(!foundAsset){
			DownloadManager.CleanAssetFromCash(objectToDestroy.name);
		}

		
	}

	/// <summary>
	/// Returns without change before Awake has created the list. DestroyImmediate runs at once with
	/// asset destruction allowed, and afterwards the scene counts as unmodified.
	/// </summary>
	public static void DeleteAllObjects(){
		if(objectList == null)
			return;
		
		SaveManager.sceneModified = false;

		for(int i = objectList.Count - 1; i > -1; i--){
			DestroyImmediate(objectList[i], true);
		}
		
		objectList = new List<GameObject>();
	}
	
	

	
	/// <summary>
	/// Casts a ray through a screen point and returns where it meets the plane y = 0; the ray
	/// length origin.y / -direction.y cancels the height. Example: origin y 2 and direction y -0.5
	/// give length 4 and a point at y 0. With nothing spawned yet, the screen point is centred
	/// horizontally at a third of the screen height.
	/// </summary>
	static Vector3 SearchForBestSpawnPlace(){
		//Wenn noch nix im Raum => Mitte
		if(objectList.Count < 1){
			Ray ray = mainCamera.ScreenPointToRay(new Vector2(Screen.width / 2, Screen.height / 3));
			return ray.GetPoint((ray.origin.y / -ray.direction.y));
		}
		else{
			Vector3 vectorFront = Vector3.zero;
			// Ends with the position of lowest z, and the zero check lets the first object seed
			// it. Example: z values 3, 1, 4 give 3, then 1, and 4 is not lower.
			for(int i = 0; i < objectList.Count; i++){
				if(vectorFront.z > objectList[i].transform.position.z){
					vectorFront = objectList[i].transform.position;
				}
				else if(vectorFront == Vector3.zero){
					vectorFront = objectList[i].transform.position;
				}
			}		

			// The new piece stands at the front object's height on screen, kept between an eighth
			// and a third of the screen height from the bottom.
			float vectorFrontY = mainCamera.WorldToScreenPoint(vectorFront).y;
			// On a screen 1080 pixels high the integer bounds are 135 and 360.
			vectorFrontY = Mathf.Clamp(vectorFrontY, Screen.height / 8, Screen.height / 3);
			Ray ray = mainCamera.ScreenPointToRay(new Vector2(Screen.width / 2, vectorFrontY));
			return ray.GetPoint((ray.origin.y / -ray.direction.y));
		}
		

	}

		
}
