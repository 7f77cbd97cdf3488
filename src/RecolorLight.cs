/*
 * Tints the attached light and rescales its intensity from the photo's color and brightness, at
 * once if the photo is already loaded, otherwise on PhotoManager.OnImageLoaded.
 */
using UnityEngine;

public class RecolorLight : MonoBehaviour {

	void Awake() {
		if(PhotoManager.photoLoaded){
			light.color = CalculateLightColor();
			// Scales intensity by (0.7 + brightness) / 1.7: brightness 1 keeps it, brightness 0.5
			// gives about 0.71 times.
			light.intensity = ((light.intensity * 0.7f) + (light.intensity * PhotoManager.imageBrightness)) / 1.7f;
		}
		else
			PhotoManager.OnImageLoaded += ImageLoaded;
	}

	void ImageLoaded() {
		PhotoManager.OnImageLoaded -= ImageLoaded;
		light.color = CalculateLightColor();
		light.intensity = ((light.intensity * 0.7f) + (light.intensity * PhotoManager.imageBrightness)) / 1.7f;
		Debug.Log("Image Color: " + PhotoManager.imageColor.ToString());
		Debug.Log("Image Brightness: " + PhotoManager.imageBrightness);
	}

	void OnDestroy() {
		PhotoManager.OnImageLoaded -= ImageLoaded;
	}

	Color CalculateLightColor(){
		Vector4 imageColor = PhotoManager.imageColor;

		// Each channel becomes (c + 1.7) / 3, so black gives about 0.57 and white gives 0.9.
		return (Color)((imageColor + (new Vector4(1.7f,1.7f,1.7f,1.7f)))/3f);
	}
}
