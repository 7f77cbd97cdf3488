/*
 * Queues and runs downloads of asset bundles, single images and image bundles, and keeps the
 * loaded results in static caches that other scripts query and release. Each kind has its own
 * request list and loader. A request is inserted at the front of its list and started as a
 * coroutine on the awake instance if that loader is not already loading. The loader reports back
 * through the Call...Event or ImageBundleLoad... methods, which drop the finished request, start
 * the next list head, store the result and raise the matching static event. Cached images and
 * image bundles track the objects using them, and a texture is destroyed or unloaded once its last
 * user releases it.
 */
using UnityEngine;
using System.IO;
using System.Collections.Generic;
using JsonFx.Json;

public class DownloadManager : MonoBehaviour {

	public Texture2D downloadImage;
	public Texture2D errorImage;
	/// <summary>
	/// Static copies of the two inspector textures, set in Awake so static methods such as
	/// GetTexture can return ErrorImage; they stay null until an instance has awoken.
	/// </summary>
	public static Texture2D DownloadImage = null;
	public static Texture2D ErrorImage = null;
	
	
	
	//Content Pipeline
	public static event AssetLoadedEventHandler OnAssetLoaded;
	public static event AssetLoadedEventHandler OnAssetLoadFailed;
	public static event ImageLoadedEventHandler OnImageLoaded;
	public static event ImageLoadedEventHandler OnImageLoadFailed;

	/// <summary>
	/// Raised with the bundle path and a success flag, both after a real load and at once for a
	/// bundle that is already loaded.
	/// </summary>
	public static event DownloadFinishedEventHandler OnImageBundleLoaded;

	public delegate void AssetLoadedEventHandler(AssetDownloadValues assetInformation);
	public delegate void ImageLoadedEventHandler(ImageDownloadValues imageInformation);
	public delegate void DownloadFinishedEventHandler(string id, bool success);

		
	/// <summary>
	/// Each loader exposes isLoading, which the Load methods check so that a new request does not
	/// start a second coroutine while one is running.
	/// </summary>
	private static AssetDownload assetLoader = new AssetDownload();
	private static ImageDownload imageLoader = new ImageDownload();
	public static ImageBundleDownload imageBundleLoader = new ImageBundleDownload();
	
	/// <summary>
	/// Index 0 is the next request to start. Because requests are inserted at the front, pending
	/// ones run newest first.
	/// </summary>
	private static List<ImageDownloadValues> imageDownloadList;
	private static List<AssetDownloadValues> assetDownloadList;
	/// <summary>
	/// The static methods have no instance of their own, so coroutines are started on this
	/// component.
	/// </summary>
	private static MonoBehaviour callerScript;
	
	public static List<AssetBundle> LoadedAssets = null;
	/// <summary>
	/// Keyed by image path + "/" + image name, the same key LoadImage and GetTexture build.
	/// </summary>
	public static Dictionary<string, TrackedTexture> LoadedImages = null;

	private static List<ImageBundleDownloadValues> imageBundleDownloadList;
	public static Dictionary<string, TrackedImageBundle> loadedImageBundles;

	
	/// <summary>
	/// Every static collection is created here, so calling any static method before a
	/// DownloadManager has awoken hits a null list. DontDestroyOnLoad keeps this instance, and the
	/// coroutines it runs, alive across scene loads.
	/// </summary>
	void Awake() {
		DontDestroyOnLoad(this);

		LoadedAssets = new List<AssetBundle>();
		LoadedImages = new Dictionary<string, TrackedTexture>();
		imageDownloadList = new List<ImageDownloadValues>();
		assetDownloadList = new List<AssetDownloadValues>();

		loadedImageBundles = new Dictionary<string, TrackedImageBundle>();
		imageBundleDownloadList = new List<ImageBundleDownloadValues>();
		
		callerScript = this;
		
		DownloadImage = downloadImage;
		ErrorImage = errorImage;
	}
	
	/*********************************************************************
	   Region Load Asset
	 ********************************************************************/
	
	public static void LoadAsset(int internID, string assetPath, int version) {
		
		// Example: while A downloads, B and then C are requested, giving [C, B, A]. When A reports
		// back it is removed and C starts next.
		assetDownloadList.Insert(0,new AssetDownloadValues(internID, assetPath, version));
		
		if(assetLoader.isLoading)
			return;
		
		StartAssetDownload(assetDownloadList[0]);
	}
	
	private static void StartAssetDownload(AssetDownloadValues assetInformation) {
		callerScript.StartCoroutine(assetLoader.LoadAsset(assetInformation));
	}
	
	/// <summary>
	/// Removes the failed request and starts the next list head before raising the event, so
	/// handlers run while the following download is already under way. Returns whether any handler
	/// was attached.
	/// </summary>
	public static bool CallAssetErrorEvent(AssetDownloadValues assetInformation) {	
		assetDownloadList.Remove(assetInformation);
		
		if(assetDownloadList.Count > 0)
			StartAssetDownload(assetDownloadList[0]);
		
		if(OnAssetLoadFailed != null) {
			OnAssetLoadFailed(assetInformation);
			return true;
		}
		
		return false;
	}
	
	/// <summary>
	/// Same order as the error path: dequeue, start the next head, then notify. Returns false when
	/// no handler listens.
	/// </summary>
	public static bool CallAssetLoadedEvent(AssetDownloadValues assetInformation) {

		assetDownloadList.Remove(assetInformation);
				
		if(assetDownloadList.Count > 0)
			StartAssetDownload(assetDownloadList[0]);
		
		if(OnAssetLoaded != null) {
			OnAssetLoaded(assetInformation);
			return true;
		}
		
		return false;
		
	}
	
	/// <summary>
	/// A bundle is kept only if some scene GameObject has the same name. Otherwise the inner loop
	/// reaches j == 0 without a match and Unload(true) is called, which also destroys objects
	/// loaded from the bundle. Walking i downward keeps RemoveAt from shifting unvisited entries.
	/// </summary>
	public static void CleanAssetCash() {
		GameObject[] sceneObjects = FindObjectsOfType (typeof(GameObject)) as GameObject[];
		
		for(int i = LoadedAssets.Count-1; i > -1; i--) {
			for(int j = sceneObjects.Length - 1; j > -1; j--) {
				if(LoadedAssets[i].name != sceneObjects[j].name) {
					if(j == 0) {
						LoadedAssets[i].Unload(true);
						LoadedAssets.RemoveAt(i);
					}
					continue;
				}
				break;
			}
		}	
	}
	
	/// <summary>
	/// Unload(false) frees the bundle but leaves objects already loaded from it alive. The break
	/// stops after the last matching entry, so only one bundle per id is removed.
	/// </summary>
	public static void CleanAssetFromCash(string productId) {
		for(int i = LoadedAssets.Count - 1; i > -1; i--) {
			if(LoadedAssets[i].name == productId) {
				LoadedAssets[i].Unload(false);
				LoadedAssets.RemoveAt(i);
				break;
			}
		}
	}
	
	/*********************************************************************
	   Region Load Image (old)
	 ********************************************************************/
	public static void LoadImage(string relativeImgPath, string imgName, int version) {
		// Wraps the single name in a one-element array and uses the batch overload.
		LoadImage(relativeImgPath, new string[1]{imgName}, version);
	}
	
	/// <summary>
	/// The loop walks backwards and inserts at the front, so the queue ends up in the caller's
	/// order. A name already in LoadedImages fires OnImageLoaded at once and is not queued; the
	/// other names still are.
	/// </summary>
	public static void LoadImage(string relativeImgPath, string[] multipleImageNames, int version) {
		
						
		for(int i = multipleImageNames.Length -1; i > -1; i--) {
			
			if(LoadedImages.ContainsKey(relativeImgPath+"/"+multipleImageNames[i])) {
				if(OnImageLoaded != null) {
					ImageDownloadValues val = new ImageDownloadValues(relativeImgPath,multipleImageNames[i],version);
					val.image = LoadedImages[relativeImgPath+"/"+multipleImageNames[i]].texture;
					OnImageLoaded(val);
				
				}
				continue;		
			}
						
			imageDownloadList.Insert(0,new ImageDownloadValues(relativeImgPath, multipleImageNames[i], version));
		}
		
		// Nothing starts if the loader is busy, because the running chain picks up new heads as
		// each download finishes. Nothing starts either if every name was already cached.
		if(imageLoader.isLoading || imageDownloadList.Count == 0)
			return;
		
		
		StartImageDownload(imageDownloadList[0]);	
	}
	
	private static void StartImageDownload(ImageDownloadValues imageInformation) {
		callerScript.StartCoroutine(imageLoader.LoadImage(imageInformation));
	}
	
	public static bool CallImageErrorEvent(ImageDownloadValues imageInformation) {	
		imageDownloadList.Remove(imageInformation);
		
		if(imageDownloadList.Count > 0)
			StartImageDownload(imageDownloadList[0]);
		
		if(OnImageLoadFailed != null) {
			OnImageLoadFailed(imageInformation);
			return true;
		}
		
		return false;
	}
	
	public static bool CallImageLoadedEvent(ImageDownloadValues imageInformation) {
		
		imageDownloadList.Remove(imageInformation);
		
		if(imageDownloadList.Count > 0)
			StartImageDownload(imageDownloadList[0]);
		
		// If the key is already present, the stored texture is kept and the new one is not added.
		if(!LoadedImages.ContainsKey(imageInformation.imagePath+"/"+imageInformation.imageName))
			LoadedImages.Add(imageInformation.imagePath+"/"+imageInformation.imageName, new TrackedTexture(imageInformation.image));		
		
		imageInformation.image = null; //We don't want to save the full image - it's already in LoadedImages
		
		// Handlers of a fresh download receive image null and must fetch the texture with
		// GetTexture. The cached path in LoadImage passes the texture directly.
		if(OnImageLoaded != null) {
			OnImageLoaded(imageInformation);
			return true;
		}
		
		return false;
		
	}
	
	/// <summary>
	/// Registers the requester as a user so RemoveImage can tell when the texture is free. A
	/// missing key returns ErrorImage and registers nothing.
	/// </summary>
	public static Texture2D GetTexture(string imagePath, string imageName, object requestingObject) {
		
		if(LoadedImages.ContainsKey(imagePath+"/"+imageName)) {
			LoadedImages[imagePath+"/"+imageName].Add(requestingObject);
			return LoadedImages[imagePath+"/"+imageName].texture;
		} else {
			return ErrorImage;
		}
	}
	
	/// <summary>
	/// Drops this requester from every texture it used and destroys each texture left with no
	/// users. Keys are collected first and removed after the loop, because changing a Dictionary
	/// during foreach throws.
	/// </summary>
	public static void RemoveImage(object requestingObject) {
		List<string> imagesToDelete = new List<string>();
		
		foreach(KeyValuePair<string,TrackedTexture> kvp in LoadedImages) {
			if(kvp.Value.Usedby(requestingObject)) {
				kvp.Value.Remove(requestingObject);
				if(!kvp.Value.IsTextureUsed()) {
				DestroyImmediate(kvp.Value.texture, true);
					imagesToDelete.Add(kvp.Key);
					
				}
			}
		}
		
		for(int i = imagesToDelete.Count -1; i > -1; i--) {
			LoadedImages.Remove(imagesToDelete[i]);
		}
	}
	
	public static void DeleteUnusedImages() {
		// Pending image requests are discarded here, but only textures without users are
		// destroyed.
		imageDownloadList = new List<ImageDownloadValues>();
		List<string> imagesToDelete = new List<string>();
		
		foreach(KeyValuePair<string,TrackedTexture> kvp in LoadedImages) {
			if(!kvp.Value.IsTextureUsed()) {
				DestroyImmediate(kvp.Value.texture, true);
				imagesToDelete.Add(kvp.Key);
				
			}
		}
		
		for(int i = imagesToDelete.Count -1; i > -1; i--) {
			LoadedImages.Remove(imagesToDelete[i]);
		}
	}
	
	/// <summary>
	/// Destroys every texture whatever its users, including ones already handed out by GetTexture.
	/// </summary>
	public static void DeleteAllImages() {
		foreach(KeyValuePair<string,TrackedTexture> kvp in LoadedImages) {
			DestroyImmediate(kvp.Value.texture, true);	
		}

		LoadedImages = new Dictionary<string, TrackedTexture>();
	}
	
		/*********************************************************************
	   Region Image Bundle
	 ********************************************************************/
	public static void LoadImageBundle(string relativeImageBundlePath, int version) {
		
		//Check if already in list (Double Preparation)
		for(int i = 0; i < imageBundleDownloadList.Count; i++) {
			// A path already pending only logs a warning and returns without an event; the caller
			// gets OnImageBundleLoaded when the pending load ends.
			if(imageBundleDownloadList[i].relativeImageBundlePath == relativeImageBundlePath) {
				Debug.LogWarning("Already in downloadlist:" + relativeImageBundlePath);
				return;
			}
		}		
		
		if(loadedImageBundles.ContainsKey(relativeImageBundlePath)) {
			Debug.LogWarning("Got a Same One: " + relativeImageBundlePath);
			if(OnImageBundleLoaded != null)
				OnImageBundleLoaded(relativeImageBundlePath, true);
			return;
		}
		
		
		
		imageBundleDownloadList.Insert(0,new ImageBundleDownloadValues(relativeImageBundlePath, version));		

		
		if(imageBundleLoader.isLoading)
			return;
		
		StartImageBundleDownload(imageBundleDownloadList[0]);
	}
	
	private static void StartImageBundleDownload(ImageBundleDownloadValues imageBundleInformation) {
		callerScript.StartCoroutine(imageBundleLoader.LoadImageBundle(imageBundleInformation));
	}
	
	/// <summary>
	/// Each bundle gets at most two attempts. The first failure sets forceLocal and puts the same
	/// request back at the head. The second failure moves on to the next request and raises
	/// OnImageBundleLoaded with false.
	/// </summary>
	public static void ImageBundleLoadFailed(ImageBundleDownloadValues imageBundleInformation) {
		imageBundleDownloadList.Remove(imageBundleInformation);
		
		if(!imageBundleInformation.forceLocal) {
			Debug.Log("Force Local Download");
			imageBundleInformation.forceLocal = true;
			imageBundleDownloadList.Insert(0, imageBundleInformation);
			// The retry starts at once without checking isLoading.
			StartImageBundleDownload(imageBundleDownloadList[0]);
			return;
		}
		
		if(imageBundleDownloadList.Count > 0)
			StartImageBundleDownload(imageBundleDownloadList[0]);
		else
			Debug.Log("No Remaining Content");
		
		if(OnImageBundleLoaded != null)
			OnImageBundleLoaded(imageBundleInformation.relativeImageBundlePath, false);

	}
	
	public static void ImageBundleLoadSuccessFull(ImageBundleDownloadValues imageBundleInformation) {
		
		imageBundleDownloadList.Remove(imageBundleInformation);
		
		if(imageBundleDownloadList.Count > 0)
			StartImageBundleDownload(imageBundleDownloadList[0]);
				
		// Add throws on a duplicate key. LoadImageBundle refuses paths that are already pending or
		// loaded, which keeps the key unique for requests made through it.
		loadedImageBundles.Add(imageBundleInformation.relativeImageBundlePath, new TrackedImageBundle(imageBundleInformation.asset));

		if(OnImageBundleLoaded != null)
			OnImageBundleLoaded(imageBundleInformation.relativeImageBundlePath, true);
	}
	
	/// <summary>
	/// Loads synchronously from the local image folder and stores the bundle in asset. Returns
	/// false without touching asset when no file is at that path.
	/// </summary>
	private static bool LoadLocalImageBundle(ImageBundleDownloadValues imageBundleInformation) {
		
		if(File.Exists(FileManager.imagePath+imageBundleInformation.relativeImageBundlePath)) {			
			imageBundleInformation.asset = AssetBundle.CreateFromFile(FileManager.imagePath+imageBundleInformation.relativeImageBundlePath);
			return true;
		} else {
			return false;
		}
	}
	
	/// <summary>
	/// The indexer throws KeyNotFoundException for a path that is not loaded, so call this only
	/// after a successful OnImageBundleLoaded for that path.
	/// </summary>
	public static Texture2D GetImageTexture(string imagePath, object requestingObject) {
		
		loadedImageBundles[imagePath].AddUser(requestingObject);
		return loadedImageBundles[imagePath].texture;	
	}
	
	/// <summary>
	/// Unknown paths are ignored. The bundle is unloaded and forgotten only when its last user is
	/// removed.
	/// </summary>
	public static void UnloadImage(string imagePath, object requestingObject) {
		if(!loadedImageBundles.ContainsKey(imagePath))
			return;
		
		loadedImageBundles[imagePath].RemoveUser(requestingObject);
		if(!loadedImageBundles[imagePath].IsTextureUsed()) {
			loadedImageBundles[imagePath].Unload();
			loadedImageBundles.Remove(imagePath);
		}
	}
	
	/// <summary>
	/// Unloads every bundle whatever its users, then starts a fresh dictionary.
	/// </summary>
	public static void UnloadAllImages() {
		foreach(KeyValuePair<string, TrackedImageBundle> img in loadedImageBundles) {
			img.Value.Unload();
		}
		
		loadedImageBundles = new Dictionary<string, TrackedImageBundle>();
	}
	
	public static void PrintImageBundleContent() {
		Debug.Log("Content of Dictionary: " + loadedImageBundles.Count);
		foreach(KeyValuePair<string, TrackedImageBundle> temp in loadedImageBundles) {
			Debug.Log(temp.Key);
		}
	}
}
