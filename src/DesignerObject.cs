using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Designer record with its translated description and downloadable images.
/// </summary>
public class DesignerObject {
	public int designer_ID;
	
	public string designer_name = string.Empty;
	
	public string designer_header = string.Empty;
	
	public string designer_description_de = string.Empty;
	public string designer_description_fr = string.Empty;
	public string designer_description_it = string.Empty;
	
	
	public string translatedDesignerDescription;

	private string[] requestedImagePaths;
	private Texture2D[] _designerImage;
	private List<Texture2D> _imagelist;
	
	/// <summary>
	/// Falls back to a single error image when no image could be loaded.
	/// </summary>
	public Texture2D[] designerImage{
		get{
			if( _designerImage.Length > 0){
				return _designerImage;
			}else{
				_designerImage = new Texture2D[1];
				_designerImage[0] = DownloadManager.ErrorImage;
				return _designerImage;
			}
			
		}
	}


	public string designer_image_path = string.Empty;
	public int designer_image_version;
	
	public bool designer_activated;
	
	private int loadedImageCounter = 0;
	
	public DesignerObject(){
		_designerImage = new Texture2D[1];
		_designerImage[0] = DownloadManager.DownloadImage;

		_imagelist = new List<Texture2D>();
	}
		

	
	//First step in the hirarchical loading process => Chose the right strings for the system language
	public void CreateTranslation(){
		// Any language other than French or Italian uses the German description.
		switch(LanguageManager.usedLanguage){
		case SystemLanguage.French:
			translatedDesignerDescription = designer_description_fr;
			break;
		case SystemLanguage.Italian:
			translatedDesignerDescription = designer_description_it;
			break;
		default:
			translatedDesignerDescription = designer_description_de;
			break;
		}
	}
	
	//Second Step in the loading process => load the images with the DownloadManager
	public void LoadImage(){
		DownloadManager.OnImageBundleLoaded += ImageLoaded;
		loadedImageCounter = 0;
		requestedImagePaths = new string[DeviceSpecificRescources.imageNames.Length];
		
		requestedImagePaths[0] = designer_image_path + "/" + DeviceSpecificRescources.imageNames[0];
		DownloadManager.LoadImageBundle(requestedImagePaths[0], designer_image_version);
		
		// Index 0 is requested first, then the other indexes from highest to lowest.
		for(int i=DeviceSpecificRescources.imageNames.Length-1; i>0; i--){
			requestedImagePaths[i] = designer_image_path + "/" + DeviceSpecificRescources.imageNames[i];
			DownloadManager.LoadImageBundle(requestedImagePaths[i] , designer_image_version);
		}
	}
	
	//Image loading finished handler
	public void ImageLoaded(string imagePath, bool successful){
		// Only paths this designer requested are counted; cleared slots stop duplicate events from
		// being counted twice.
		for(int i=0;i<requestedImagePaths.Length;i++){
			if(requestedImagePaths[i] == imagePath){
				requestedImagePaths[i] = string.Empty;
				loadedImageCounter++;
				if(successful){
					_imagelist.Add(DownloadManager.GetImageTexture(imagePath , this));
					_designerImage = _imagelist.ToArray();
				}
				break;
			}
		}
		
		// The handler removes itself once all requested images have reported.
		if(loadedImageCounter >= requestedImagePaths.Length){
			DownloadManager.OnImageBundleLoaded -= ImageLoaded;
			// with none loaded the array empties, so the getter gives the error image
			_designerImage = _imagelist.ToArray();
		}
	}
	
	//Called to toogle the DownloadManager Listeners and deletes the memory in which the Images are stored
	public void Destroy(){
		DownloadManager.OnImageBundleLoaded -= ImageLoaded;
		// Releases every image path, whether it loaded or not.
		for(int i=DeviceSpecificRescources.imageNames.Length-1; i>-1; i--){
			DownloadManager.UnloadImage(designer_image_path + "/" + DeviceSpecificRescources.imageNames[i] ,  this );
		}
	}
}
