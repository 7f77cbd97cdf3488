/*
 * Puts the loaded photo on this plane, or waits for it to load, then turns the plane to match the
 * photo's orientation and scales it by the camera's field of view and the screen ratio.
 */
using UnityEngine;

public class LoadImage : MonoBehaviour {

	public Texture2D standartImage;
	public Camera sceneCamera;


	void Start () {
		if(PhotoManager.photoLoaded){
			renderer.material.mainTexture = PhotoManager.photo;
			RecalcPlaneSize(new Vector2(PhotoManager.photo.width, PhotoManager.photo.height));
		}
		else
			PhotoManager.OnImageLoaded += ImageLoaded;
	}

	/// <summary>
	/// The texture is set only when photoLoaded is true, while the resize reads PhotoManager.photo
	/// either way.
	/// </summary>
	void ImageLoaded(){
		PhotoManager.OnImageLoaded -= ImageLoaded;
		if(PhotoManager.photoLoaded)
			renderer.material.mainTexture = PhotoManager.photo;

		RecalcPlaneSize(new Vector2(PhotoManager.photo.width, PhotoManager.photo.height));
	}
		
	/// <summary>
	/// Works on the portrait form: a landscape size is swapped so imageratio is the long side over
	/// the short side. Example: a 1920×1080 photo becomes 1080×1920 with imageratio 1.78. On a
	/// 1280×800 screen screenratio is 1.6, so the plane is sized from the visible height, and the
	/// flipped branch swaps x and z.
	/// </summary>
	void RecalcPlaneSize(Vector2 imagesize){
		RecalPlaneRotation(imagesize);

		bool flippedScale = false;
		if (imagesize.x > imagesize.y) {
			imagesize = new Vector2(imagesize.y, imagesize.x);
			flippedScale = true;
		}
		float distance =  transform.localPosition.z;
		float screenratio = (float)Screen.width / (float)Screen.height;
		float imageratio = imagesize.y / imagesize.x;

		if(imageratio > screenratio){
			float visibleHeight = distance * Mathf.Tan (Mathf.Deg2Rad * (sceneCamera.fieldOfView * 0.5f)) * 0.2f;

			if(flippedScale)
				transform.localScale = new Vector3(visibleHeight * imageratio, 1f, visibleHeight); 
			else
				transform.localScale = new Vector3(visibleHeight, 1f, visibleHeight * imageratio);
		}
		else{
			// Gets the horizontal half-angle from the vertical one through the aspect; the outer
			// Tan undoes the Atan, leaving tan(fov/2)·aspect.
			float visibleWidth = distance * Mathf.Tan (Mathf.Atan(Mathf.Tan (sceneCamera.fieldOfView * 0.5f * Mathf.Deg2Rad) * sceneCamera.aspect)) * 0.2f;
			
			if (flippedScale)
				transform.localScale = new Vector3(visibleWidth, 1f, visibleWidth / imageratio); 
			else
				transform.localScale = new Vector3(visibleWidth / imageratio, 1f, visibleWidth); 
		}
	}

	/// <summary>
	/// Landscape photos get one fixed rotation. Portrait ones choose between two by the signs of
	/// PhotoManager.x and y, with x ≥ 0, y ≤ 0 and x &lt; 0, y &gt; 0 sharing one.
	/// </summary>
	void RecalPlaneRotation(Vector2 imagesize){
		if (imagesize.x > imagesize.y) {
			transform.localEulerAngles = new Vector3(90, 180, 0);
		}
		else {
			if (PhotoManager.x >= 0) {
				if (PhotoManager.y <= 0) {
					transform.localEulerAngles = new Vector3(0, -90, 90);
				}
				else {
					transform.localEulerAngles = new Vector3(0, 90, -90);
				}
			}
			else {
				if (PhotoManager.y <= 0) {
					transform.localEulerAngles = new Vector3(0, 90, -90);
				}
				else {
					transform.localEulerAngles = new Vector3(0, -90, 90);
				}
			}
		}
	}



	void OnDestroy(){
		PhotoManager.OnImageLoaded -= ImageLoaded;
	}

}
