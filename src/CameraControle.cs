/*
 * Drives the photo screen: Start sets up the page, registers the scene's cameras with the GUI
 * handler, and starts the camera plugin with a target path for the photo. The public methods
 * photoTaken, photoFailed and goHome receive the outcome: success parses the accelerometer string,
 * loads the saved image and starts loading the visualize scene, while failure or a home request
 * returns to the home page. OnGUI only draws the iris overlay across the whole screen.
 */
using System.Collections;
using UnityEngine;


public class CameraControle : GUIPage {
	string _imgPath;

	public Texture2D irisImage;
	public Texture2D cameraIcon;
	
	bool showIris = false;
	
	
	private Rect PhotoButtonRect;
		
	private void Start() {
		SetUpPage (false);
		SetupPageHandlerButtons(false, true, false);
		guiHandler.NewScene(GUIPageToOpen.CameraScene, gameObject, (Camera[])FindObjectsOfType(typeof(Camera)));

		_imgPath = SaveManager.GetPhotoFolder() + "/AlbumBackground.jpg";
		
		CameraPlugin.startCam("CameraObject", 1024, 768, 0.95f, _imgPath);
	}
	
	private void CalculateRects() {

		int boarder = Screen.height / 64;
		// Border is 1/64 of the screen height and the button a quarter of the width left after
		// five borders: at 1024x768 that is 12 and (1024 - 60) / 4 = 241.
		float resultingWidth = (Screen.width - 5 * boarder) / 4f;

		if (!DeviceProperties.isTablet) {
			PhotoButtonRect = new Rect(Screen.width / 2 - resultingWidth / 2, Screen.height - boarder - Screen.height / 10, resultingWidth, Screen.height / 10);
		} else {
			PhotoButtonRect = new Rect(Screen.width / 2 - resultingWidth / 2, Screen.height - boarder - Screen.height / 10, resultingWidth, Screen.height / 10);
		}

		RectOffset Overflow = gSkin.GetStyle("StandartButtonCentered").overflow;

		PhotoButtonRect = CalculateRectOverflow(PhotoButtonRect, Overflow);	
	}
	
	private void OnGUI() {
		GUI.depth = 10;

		//draw iris image
		GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), irisImage);
	}
	
	public void photoTaken (string accelerometerValues) {
		Debug.Log("photoTaken: " + accelerometerValues);
		Debug.Log("Unity Accelerometer: " + Input.acceleration.ToString());
		parseAccelData(accelerometerValues);

		PhotoManager.LoadImg(_imgPath);
		StartCoroutine(Loadlevel());
	}
	
	public void photoFailed () {
		Debug.Log("photoFailed");
		Home();
	}

	public void goHome () {
		Debug.Log("goHome");
		Home();
	}

	public void CallbackTest(string message) {
		Debug.Log("CallbackTest: " + message);
	}

	IEnumerator Loadlevel() {
		// The waits put a frame boundary before the loading page opens and another before the
		// scene load starts.
		yield return new WaitForEndOfFrame();
		
		guiHandler.NewPage(GUIPageToOpen.loadingContent);
		ActiveObjects.loading = LanguageManager.GetString("loadVisualizeScene");
		
		yield return new WaitForEndOfFrame();
        AsyncOperation async = Application.LoadLevelAsync("VisualizeSzene");
        yield return async;
		
	}

	void parseAccelData (string accelString) {
		string[] splittedValues;
		float[] inputValues = new float[3];
		
		// Expects three numbers separated by '/'; "5/2/-9.8" gives -0.5, -0.2, 0.98 on phones.
		splittedValues = accelString.Split("/"[0]);
		inputValues[0] = float.Parse(splittedValues[0]);
		inputValues[1] = float.Parse(splittedValues[1]);
		inputValues[2] = float.Parse(splittedValues[2]);
		
		//Reverse engineered
		if (DeviceProperties.isTablet) {
			float firstValue = inputValues[0];
			inputValues[0] = -inputValues[1] / 10;
			inputValues[1] = -firstValue / 10;
			inputValues[2] = -inputValues[2] / 10;
		} else {
			inputValues[0] = -inputValues[0] / 10;
			inputValues[1] = -inputValues[1] / 10;
			inputValues[2] = -inputValues[2] / 10;
		}

		PhotoManager.parseAccelData(inputValues);
		
	}
}
