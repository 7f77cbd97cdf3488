using System.Collections.Generic;
using UnityEngine;


/// <summary>
/// Product record as read from the content database, plus its translated texts, image textures and
/// the loaded 3D model.
/// </summary>
public class ProductObject {
	public delegate void ContentLoadedEventHandler(bool loaded);
	
	//very important - identical to the one in the SharingManager!!
	public int ID_intern;
	public string product_ID = string.Empty;
	
	
	//Language specific strings
	public string product_name_de = string.Empty;
	public string product_name_fr = string.Empty;
	public string product_name_it = string.Empty;
	public string product_header_de = string.Empty;
	public string product_header_fr = string.Empty;
	public string product_header_it = string.Empty;
	
	//should not be language specific for now....
	public string product_designer = string.Empty;
	
	public string product_description_de = string.Empty;
	public string product_description_fr = string.Empty;
	public string product_description_it = string.Empty;
	
	public string URL_de = string.Empty;
	
	public string URL_fr = string.Empty;
	
	public string URL_it = string.Empty;
	
	
	//....membervariables for version and downloadedinformation
	public string modell_path = string.Empty;
	public int modell_version;
	
	
	public string image_path = string.Empty;
	public int image_version;
	
	public bool product_activated;
	public string product_price;
	
	public string date_change = string.Empty;
	public int designer_ID;
	
	
	//Language specific and cutted strings for usage in the application - initialized on database loading.
	public string translatedProductName;
	public string translatedProductHeader;
	public string translatedProductDescription;
	public string translatedURL;
	
	//url-path of all imagezoom-images.
	private string[] requestedImagePaths;
	
	//Product thumbimage and downloaded Image.
	public Texture2D[] _productImage;
	private List<Texture2D> _imagelist;
	
	
	/// <summary>
	/// Never returns an empty array: when nothing is loaded, it replaces the content with the error
	/// image.
	/// </summary>
	public Texture2D[] productImage{
		get{
			if(_productImage.Length > 0){
				return _productImage;
			}else{
				_productImage = new Texture2D[1];
				_productImage[0] = DownloadManager.ErrorImage;
				return _productImage;
			}
		}
	}
	
	private int loadedImageCounter = 0;
	
	//reference to the downloadet 3d modell - or the dummyObject
	public GameObject FurnitureModell;
	
	//Events to delegate the a loading process
	public event ContentLoadedEventHandler OnImageLoaded;
	public event ContentLoadedEventHandler OnAssetLoaded;
	
	//Constructor which sets up the Dummyobject
	public ProductObject(){
		// The download placeholder is shown until the first image arrives.
		_productImage = new Texture2D[1];
		_productImage[0] = DownloadManager.DownloadImage;
		
		_imagelist = new List<Texture2D>();
	}
	
	//First step in the hirarchical loading process => Chose the right strings for the system language
	public void CreateTranslation(){
		// Any language other than French or Italian falls back to the German texts.
		switch(LanguageManager.usedLanguage){
		case SystemLanguage.French:
			translatedProductName = product_name_fr;
			translatedProductHeader = product_header_fr;
			translatedProductDescription = product_description_fr;
			translatedURL = URL_fr;
			break;
		case SystemLanguage.Italian:
			translatedProductName = product_name_it;
			translatedProductHeader = product_header_it;
			translatedProductDescription = product_description_it;
			translatedURL = URL_it;
			break;
		default:
			translatedProductName = product_name_de;
			translatedProductHeader = product_header_de;
			translatedProductDescription = product_description_de;
			translatedURL = URL_de;
			break;
		}
	}
	
	//Second Step in the loading process => load the images with the DownloadManager
	public void LoadImage(){
		DownloadManager.OnImageBundleLoaded += ImageLoaded;
		loadedImageCounter = 0;
		// Expects at least one image name, since index 0 is requested first.
		requestedImagePaths = new string[DeviceSpecificRescources.imageNames.Length];
		
		requestedImagePaths[0] = image_path + "/" + DeviceSpecificRescources.imageNames[0];
		DownloadManager.LoadImageBundle(requestedImagePaths[0], image_version);
		
		// The remaining images are requested from the last index down to 1, after the first image.
		for(int i=DeviceSpecificRescources.imageNames.Length-1; i>0; i--){
			requestedImagePaths[i] = image_path + "/" + DeviceSpecificRescources.imageNames[i];
			DownloadManager.LoadImageBundle(requestedImagePaths[i] , image_version);
		}
	}
	
	//Third Step in the loading process => load the 3d Model via the DownloadManager
	public void LoadAsset(){
		DownloadManager.OnAssetLoaded += AssetLoaded;
		DownloadManager.OnAssetLoadFailed += AssetLoadError;
		
		// With no model path, listeners get a failed asset event at once; the DownloadManager
		// handlers still stay registered until Destroy.
		if(modell_path != string.Empty){
			DownloadManager.LoadAsset(ID_intern, modell_path, modell_version);
		}else{
			if(OnAssetLoaded != null){
				OnAssetLoaded(false);
			}
		}
	}
	
	//Image loading finished handler
	public void ImageLoaded(string imagePath, bool successful){
		// Events for every object arrive here, so only paths this product asked for are counted; a
		// handled slot is cleared so a repeated event is not counted twice.
		for(int i=0;i<requestedImagePaths.Length;i++){
			if(requestedImagePaths[i] == imagePath){
				requestedImagePaths[i] = string.Empty;
				loadedImageCounter++;
				if(successful){
					_imagelist.Add(DownloadManager.GetImageTexture(imagePath , this));
					// The array holds only the images that succeeded, in the order they arrived,
					// and it replaces the download placeholder.
					_productImage = _imagelist.ToArray();
				}
				
				if(OnImageLoaded != null){
					OnImageLoaded(successful);
				}
				break;
			}
		}
		
		// Unsubscribes once every requested path has reported, whether it succeeded or failed.
		if(loadedImageCounter >= requestedImagePaths.Length){
			DownloadManager.OnImageBundleLoaded -= ImageLoaded;
			// with none loaded the array empties, so the getter gives the error image
			_productImage = _imagelist.ToArray();
		}
	}
	
	//Asset loading success from the DownloadManager -Toggle the Listeners
	public void AssetLoaded(AssetDownloadValues assetInformation){
		// Asset events are shared by all products, so only the one with the matching intern ID is
		// handled.
		if(assetInformation.internId == ID_intern){
			Debug.Log("Asset successfully loaded");
			DownloadManager.OnAssetLoaded -= AssetLoaded;
			DownloadManager.OnAssetLoadFailed -= AssetLoadError;
			
			FurnitureModell = assetInformation.asset;
			
			
			if(OnAssetLoaded != null){
				OnAssetLoaded(true);
			}
		}
	}
	
	//Asset loading failed from the DownloadManager - Toggle the Listeners
	public void AssetLoadError(AssetDownloadValues assetInformation){
		if(assetInformation.internId == ID_intern){
			Debug.Log("Asset loading error: " + assetInformation.error);
			DownloadManager.OnAssetLoaded -= AssetLoaded;
			DownloadManager.OnAssetLoadFailed -= AssetLoadError;
			
			if(OnAssetLoaded != null){
				OnAssetLoaded(false);
			}
		}
	}
	
	//Called to toogle the DownloadManager Listeners and deletes the memory in which the Images are stored
	public void Destroy(){
		DownloadManager.OnAssetLoaded -= AssetLoaded;
		DownloadManager.OnAssetLoadFailed -= AssetLoadError;
		
		// The cached asset is keyed by the intern ID as a string.
		DownloadManager.CleanAssetFromCash(ID_intern.ToString());
		
		DownloadManager.OnImageBundleLoaded -= ImageLoaded;
		// Every image path is released, including ones that never finished loading.
		for(int i=DeviceSpecificRescources.imageNames.Length-1; i>-1; i--){
			DownloadManager.UnloadImage(image_path + "/" + DeviceSpecificRescources.imageNames[i] ,  this );
		}
	}
}
