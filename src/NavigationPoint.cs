/*
 * Navigation point that shows a downloadable thumbnail. LoadImage subscribes to the
 * DownloadManager image event and requests the thumbnail bundle, ImageLoaded swaps the download
 * placeholder for the loaded texture, and Destroy unsubscribes and unloads it. img returns the
 * error image whenever the texture is null.
 */
using UnityEngine;

public class NavigationPoint : INavigationPoint {
	public string imgPath;
	
	//To fullfill the Interface
	private int _idToOpen;
	private string _header;
	private LinkedObj _linkedObject;
	private Texture2D _img;	
	
	public NavigationPoint(){
		_img = DownloadManager.DownloadImage;
	}

	public int idToOpen{
		get{return _idToOpen;}
		set{_idToOpen = value;}
	}
	
	public string header{
		get{return _header;}
		set{_header = value;}
	}
	
	public LinkedObj linkedObject{
		get{return _linkedObject;}
		set{_linkedObject = value;}
	}
	
	public Texture2D img{
		get{
			if(_img != null){
				return _img;
			}else{
				return DownloadManager.ErrorImage;
			}
		}
	}
	
	public int imgVersion;
	
	//use DownloadManager to load Thumbnail
	public void LoadImage(){
		DownloadManager.OnImageBundleLoaded += ImageLoaded;
		DownloadManager.LoadImageBundle(imgPath + "/" + DeviceSpecificRescources.thumbnailName, imgVersion);
	}
	
	
	//Destroy listeners and delete downloaded Imageassets from memory
	public void Destroy(){
		DownloadManager.OnImageBundleLoaded -= ImageLoaded;
		DownloadManager.UnloadImage(imgPath + "/" + DeviceSpecificRescources.thumbnailName ,  this );
	}
	
	public void ImageLoaded(string path, bool success){
		// The image event is raised for every requested bundle, so only the callback for this
		// point's own thumbnail path is handled.
		if(imgPath + "/" + DeviceSpecificRescources.thumbnailName == path){
			if(success){
				_img = DownloadManager.GetImageTexture(imgPath + "/" + DeviceSpecificRescources.thumbnailName , this);
				DownloadManager.OnImageBundleLoaded -= ImageLoaded;
			}else{
				// A failed load shows the error image instead of the download placeholder.
				_img = DownloadManager.ErrorImage;
			}
		}
	}
	
}
