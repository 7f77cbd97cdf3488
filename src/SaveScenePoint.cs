/*
 * Navigation point for a locally saved album or scene. Its image starts as the shared download
 * placeholder and is never downloaded, so LoadImage does nothing, and Destroy frees any other
 * texture assigned to _img.
 */
using UnityEngine;

public class SaveScenePoint : INavigationPoint {

	public int _idToOpen;
	public int AlbumId;
	public int SceneId;

	private LinkedObj _linkedObject;
	private string _header;

	public Texture2D _img;
	
	/// <summary>
	/// Chains to the parameterless constructor so the placeholder image is set before the ids,
	/// header and link are stored.
	/// </summary>
	public SaveScenePoint(int AlbumId, int SceneId, string header, LinkedObj linkedObject) : this(){
		this.AlbumId = AlbumId;
		this.SceneId = SceneId;
		this.header = header;
		this.linkedObject = linkedObject;
	}
	
	public SaveScenePoint(){
		_img = DownloadManager.DownloadImage;
	}
	
	/// <summary>
	/// The getter returns AlbumId for an album link, SceneId for a scene link and 0 for any other
	/// kind.
	/// </summary>
	public int idToOpen{
		get{
			switch(linkedObject){
			case LinkedObj.Album:
				return AlbumId;
			case LinkedObj.Scene:
				return SceneId;
			default: 
				return 0;
			}
		}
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
	
	
	//upload share = thumb-image => no download needed
	public void LoadImage(){}
	
	public void Destroy(){
		// The download placeholder is shared by every point and is left alone.
		if(_img != null && _img != DownloadManager.DownloadImage){
			UnityEngine.Object.DestroyImmediate(_img, true);
		}
	}
	
}
