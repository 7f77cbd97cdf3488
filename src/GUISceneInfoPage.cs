/*
 * Displays one saved scene as its image, with buttons to send, favourite, delete and modify it.
 * Start loads the scene's SceneInformation and image before computing the layout, because the
 * layout depends on whether the scene is empty. The image comes either from SaveManager's
 * in-memory saved image or from disk through a retrying coroutine. A tap on the image or the
 * modify button runs ScaleImageUp, which grows the image to full screen and then loads the
 * visualisation level. Delete goes through a native yes/no alert whose handlers unsubscribe
 * themselves.
 */
using UnityEngine;
using System.Collections;
using System.Text;

public class GUISceneInfoPage : GUIPage {
	
	public Texture2D sendIcon;
	public Texture2D favoriteIcon;
	public Texture2D deleteIcon;
	public Texture2D cameraIcon;
	public Texture2D galerieIcon;
	public Texture2D transparentWhite;

	public Texture2D sendIconCopy;
	public Texture2D sendIconMail;
	public Texture2D sendIconFacebook;
	public Texture2D sendIconUpload;

	Rect sendImageButtonRect;
	Rect favoritesButtonRect;
	Rect deleteSceneButtonRect;
	Rect newPictureButtonRect;
	Rect modifeyeButtonRect;
	Rect sendButtonCopyRect;
	Rect sendButtonMailRect;
	Rect sendButtonFacebookRect;
	Rect sendButtonUploadRect;

	Texture2D sceneImage;
	Rect sceneImageRect;
	
	int loadErrorCounter;

	bool imageButtonActive;		//if true SceneImage is clicked down
	bool sendMenu;

	SceneInformation sceneInformation;

	public Texture2D blackTex;
	bool blackScreen = false;

	void  Start()
	{

		SetUpPage(true);
		if(DeviceProperties.isTablet)
		{
			SetupPageHandlerButtons(true,false,true);
		}
		else
		{
			SetupPageHandlerButtons(true,true,true);
		}

		loadErrorCounter = 0;
		// Must run before CalculateRects, which reads sceneInformation.isEmptyScene, and that
		// field is set here.
		LoadPageContent();
		CalculateRects();


	}
	
	void CalculateRects()
	{

		int spacing = 0;
		float width = 0;
		if(!DeviceProperties.isTablet)
		{
			// Phone layout: four equal buttons along the bottom with five gaps of spacing, e.g. at
			// 1280x640 the spacing is 10 and each button is (1280 - 50)/4 = 307 wide after integer
			// division.
			spacing = Screen.height/64;
			sendImageButtonRect = new Rect(spacing, Screen.height - spacing - Screen.height/10, (Screen.width - 5*spacing)/4, Screen.height/10);
			favoritesButtonRect = new Rect(2*spacing + (Screen.width - 5*spacing)/4, Screen.height - spacing - Screen.height/10, (Screen.width - 5*spacing)/4, Screen.height/10);
			if(!sceneInformation.isEmptyScene)
			{
				deleteSceneButtonRect = new Rect(favoritesButtonRect.x + favoritesButtonRect.width + spacing, Screen.height - spacing - Screen.height/10, (Screen.width - 5*spacing)/4, Screen.height/10);
				modifeyeButtonRect = new Rect(deleteSceneButtonRect.x + deleteSceneButtonRect.width + spacing, Screen.height - spacing - Screen.height/10, (Screen.width - 5*spacing)/4, Screen.height/10);
			}
			else
			{
				// Without a delete button the modify button moves into the third slot, and
				// deleteSceneButtonRect keeps its default value.
				modifeyeButtonRect = new Rect(favoritesButtonRect.x + favoritesButtonRect.width + spacing, Screen.height - spacing - Screen.height/10, (Screen.width - 5*spacing)/4, Screen.height/10);
			}
			// The image is centred horizontally: the x offset 690*h/1280 is half the width
			// 690*h/640, so at height 640 the image is 690 wide and starts 345 left of centre.
			sceneImageRect = new Rect(Screen.width/2 - 690*Screen.height/1280, 95*Screen.height/640, 690*Screen.height/640, 440*Screen.height/640);

			width = 350*Screen.height/640;
			sendButtonCopyRect = new Rect(Screen.width/2-width/2, 190*Screen.height/640, width, 80*Screen.height/640);
			sendButtonMailRect = new Rect(Screen.width/2-width/2, sendButtonCopyRect.y + sendButtonCopyRect.height + spacing, width, 80*Screen.height/640);
			sendButtonFacebookRect = new Rect(Screen.width/2-width/2, sendButtonMailRect.y + sendButtonMailRect.height + spacing, width, 80*Screen.height/640);
		}
		else
		{
			spacing = 20*Screen.height/768;
			// Tablet layout: buttons are placed right to left along the top. Each is sized to its
			// label text plus 32*h/768 padding, and x moves left by the button width plus half a
			// spacing after each one.
			float x = Screen.width - spacing;
			if(!sceneInformation.isEmptyScene)
			{
				width = gSkin.GetStyle("StandartButtonOneline").CalcSize(new GUIContent(LanguageManager.GetString("deleteImage"))).x + 32*Screen.height/768;
				deleteSceneButtonRect = new Rect(x- width, spacing, width, 32*Screen.height/768);
				x = deleteSceneButtonRect.x - spacing/2;
			}

			// The favourites button is sized from the add label, whichever of the two labels OnGUI
			// shows.
			width = gSkin.GetStyle("StandartButtonOneline").CalcSize(new GUIContent(LanguageManager.GetString("addFavorites"))).x + 32*Screen.height/768;
			favoritesButtonRect = new Rect(x- width, spacing, width, 32*Screen.height/768);
			x = favoritesButtonRect.x - spacing/2;

			width = gSkin.GetStyle("StandartButtonOneline").CalcSize(new GUIContent(LanguageManager.GetString("sendImage"))).x + 32*Screen.height/768;
			sendImageButtonRect = new Rect(x- width, spacing, width, 32*Screen.height/768);
			x = sendImageButtonRect.x - spacing/2;

			width = gSkin.GetStyle("StandartButtonOneline").CalcSize(new GUIContent(LanguageManager.GetString("modifeye"))).x + 32*Screen.height/768;
			modifeyeButtonRect = new Rect(x- width, spacing, width, 32*Screen.height/768);

			width = Screen.width - 4*spacing;
			sceneImageRect = new Rect(Screen.width/2 - width/2f, 73*Screen.height/768, width, 625*Screen.height/768);

			width = 320*Screen.height/768;
			sendButtonCopyRect = new Rect(Screen.width/2-width/2, 275*Screen.height/768, width, 70*Screen.height/768);
			sendButtonMailRect = new Rect(Screen.width/2-width/2, sendButtonCopyRect.y + sendButtonCopyRect.height + spacing/2, width, 70*Screen.height/768);
			sendButtonFacebookRect = new Rect(Screen.width/2-width/2, sendButtonMailRect.y + sendButtonMailRect.height + spacing/2, width, 70*Screen.height/768);
		}

		// Only the five button rectangles go through CalculateRectOverflow; the image and
		// send-menu rectangles keep their computed values.
		RectOffset overflow = gSkin.GetStyle("StandartButton").overflow;

		sendImageButtonRect = CalculateRectOverflow(sendImageButtonRect, overflow);
		favoritesButtonRect = CalculateRectOverflow(favoritesButtonRect, overflow);
		deleteSceneButtonRect = CalculateRectOverflow(deleteSceneButtonRect, overflow);
		newPictureButtonRect = CalculateRectOverflow(newPictureButtonRect, overflow);
		modifeyeButtonRect = CalculateRectOverflow(modifeyeButtonRect, overflow);
	}

	
	void LoadPageContent()
	{
		//Load Image
		sceneInformation = SaveManager.GetSceneInformation(ActiveObjects.scene);


		// In the visualisation level the image is already held by SaveManager, so no file is read.
		if(Application.loadedLevelName == "VisualizeSzene")
		{
			sceneImage = SaveManager.savedImage;
		}
		else
		{
			StartCoroutine(loadSceneImage());
		}
	}

	IEnumerator loadSceneImage()
	{

		WWW imageWWW = new WWW("file://"+FileManager.savePath+sceneInformation.Albumid+"/Scene"+sceneInformation.Sceneid+"/SceneImage.jpg");
		yield return imageWWW;
		
		if(imageWWW.error != null)
		{
			Debug.Log("Image URL: "+imageWWW.url);
			yield return new WaitForSeconds(0.8f);
			// Retries go through LoadPageContent, which fetches the scene information again and
			// starts a new coroutine. Trace: failures raise the counter 0→1→2→3, and the fourth
			// failure calls Backwards.
			if(loadErrorCounter < 3)
			{
				loadErrorCounter+= 1;
				LoadPageContent();
				yield break;
			}
			else
			{
				Backwards();
				yield break;
			}
		}


		// Only reached on success; UnregisterListeners destroys this texture when the page goes
		// away.
		sceneImage = imageWWW.texture;

	}

	void  Update()
	{
		if(!GuiActive)
			return;


		AndroidBack();
		// Tap handling on the image runs only in the phone main menu level.
		if(Application.loadedLevelName == "MainMenu_Phone")
		{
			
			// While the send menu is open, a release inside the image area (not on the mail button
			// drawn over it) closes it and all other touch handling is skipped.
			if(sendMenu)
			{
				if(Input.GetMouseButtonUp(0))
				{
					if(sceneImageRect.Contains(new Vector2(Input.mousePosition.x, Screen.height - Input.mousePosition.y)) && !sendButtonMailRect.Contains(new Vector2(Input.mousePosition.x, Screen.height - Input.mousePosition.y)))
						sendMenu = false;
				}
				return;
			}


			Vector2 finger_touch_pos = Vector2.zero;
			InputState finger_state = InputState.None;

			if(Input.touchCount > 0)
			{
				// Touch y is flipped because touch positions start at the bottom edge while GUI
				// rectangles start at the top.
				finger_touch_pos = new Vector2(Input.GetTouch(0).position.x, Screen.height-Input.GetTouch(0).position.y);

				// Moved and Stationary both count as a held finger, and Canceled counts as a
				// release like Ended.
				switch(Input.GetTouch(0).phase)
				{

					case TouchPhase.Began:
						finger_state = InputState.Began;
						break;

					case TouchPhase.Moved:
						finger_state = InputState.Active;
						break;

					case TouchPhase.Ended:
						finger_state = InputState.Ended;
						break;
					case TouchPhase.Canceled:
						finger_state = InputState.Ended;
						break;
					case TouchPhase.Stationary:
						finger_state = InputState.Active;
						break;
				}   
			}   
			else
			{
				finger_touch_pos = Vector2.zero;
				finger_state = InputState.None;
			}
			
			// A press that starts on the image arms the tap, and OnGUI draws the image gray while
			// it is armed.
			if(finger_state == InputState.Began && (sceneImageRect.Contains(finger_touch_pos)) && GuiActive)
			{
				imageButtonActive = true;
			}
			
			if(imageButtonActive)
			{
				// With no touches the position is (0,0), which lies above the image's top edge. So
				// a tap opens the scene only if the frame with the Ended or Canceled phase is seen
				// inside the image.
				if(finger_state == InputState.None || finger_state == InputState.Ended)
				{
					imageButtonActive = false;
					if(sceneImageRect.Contains(finger_touch_pos) && GuiActive)
					{
						StartCoroutine(ScaleImageUp());
						// Clearing GuiActive stops Update and the page's main buttons from
						// starting a second transition while ScaleImageUp runs.
						GuiActive = false;
					}
				}
			}

		}
	}
	
	IEnumerator ScaleImageUp()
	{
		ActiveObjects.loading = LanguageManager.GetString("loadVisualizeScene");
		// The loading page opens first and shows the loadVisualizeScene text set just above.
		guiHandler.NewPage(GUIPageToOpen.loadingContent);
		
		// This local copy from the database shadows the field; its accelerometer vector is passed
		// on as a three-element array.
		SceneInformation sceneInformation = DatabaseManager.loadAndSaveAcessObject.GetSceneInformation(ActiveObjects.scene);
		float[] accelData = new float[3];
		accelData[0] = sceneInformation.acellerometerValues.x;
		accelData[1] = sceneInformation.acellerometerValues.y;
		accelData[2] = sceneInformation.acellerometerValues.z;
		PhotoManager.parseAccelData(accelData);

		PhotoManager.LoadImg(FileManager.savePath+sceneInformation.Albumid+"/AlbumBackground.jpg");

		float counter = 0;
		Rect startRect= sceneImageRect;
		// Each step adds 0.2 to the interpolation factor and waits about 1/30 s, moving the
		// image's centre, width and height linearly towards full screen. Mathf.Lerp clamps the
		// factor at 1, where the height equals Screen.height and the loop ends after about five
		// steps.
		while(sceneImageRect.height < Screen.height)
		{
			float center = Mathf.Lerp(startRect.y + startRect.height/2, Screen.height/2 ,counter);
			float height = Mathf.Lerp(startRect.height, Screen.height ,counter);
			float width = Mathf.Lerp(startRect.width, Screen.width ,counter);
			sceneImageRect = new Rect(Screen.width/2 - width/2,center - height/2, width, height);
			counter += 0.2f;
			yield return new WaitForSeconds(0.033333333f);

		}
		
		// The next level loads only after the grow animation has finished.
		AsyncOperation async = Application.LoadLevelAsync("VisualizeSzene");
		yield return async;
	}
	
	void OnGUI()
	{

		GUI.skin = gSkin;
		GUI.depth = gDepth;

		// While blackScreen is set, only a full-screen black texture is drawn; the post callbacks
		// below clear it.
		if(blackScreen)
		{
			GUI.DrawTexture(new Rect(0,0,Screen.width, Screen.height), blackTex);
			return;
		}
		
		GUI.DrawTexture(PageRect, BackgroundColor);
		// Rectangles drawn inside this group are relative to PageRect's top-left corner.
		GUI.BeginGroup(PageRect);
	
		DrawStandartPage();
		
		// The send button toggles the send menu that is drawn over the image further down.
		if(GUI.Button(sendImageButtonRect, new GUIContent(LanguageManager.GetString("sendImage"),sendIcon), "StandartButton") && GuiActive)
		{
			if(sendMenu)
			{
				sendMenu = false;
			}
			else
			{
				sendMenu = true;
			}
		
		}
		
		if(sceneInformation.isFavorite)
		{
			if(GUI.Button(favoritesButtonRect, new GUIContent(LanguageManager.GetString("removeFavorites"),favoriteIcon), "StandartButton") && GuiActive)
			{
				// The local flag is updated along with the database so the next OnGUI pass shows
				// the opposite label.
				DatabaseManager.loadAndSaveAcessObject.SetSceneFavorite(sceneInformation.Sceneid,false);
				sceneInformation.isFavorite = false;
			}
		}
		else
		{
			if(GUI.Button(favoritesButtonRect, new GUIContent(LanguageManager.GetString("addFavorites"),favoriteIcon), "StandartButton") && GuiActive)
			{
				DatabaseManager.loadAndSaveAcessObject.SetSceneFavorite(sceneInformation.Sceneid,true);
				sceneInformation.isFavorite = true;
			}
		}
		
		if(!sceneInformation.isEmptyScene)
		{
			if(GUI.Button(deleteSceneButtonRect, new GUIContent(LanguageManager.GetString("deleteImage"),deleteIcon), "StandartButton") && GuiActive)
			{
				// Both alert outcomes are routed to DescicionResponse, which unsubscribes again,
				// so each press makes a fresh subscription.
				EtceteraAndroidManager.alertButtonClickedEvent += DescicionResponse;
				EtceteraAndroidManager.alertCancelledEvent += DescicionResponse;
				EtceteraAndroid.showAlert( LanguageManager.GetString("DeleteImageTitle"), LanguageManager.GetString("deleteQuestion"),  LanguageManager.GetString("Yes"),  LanguageManager.GetString("No"));


			}
		}

		if(GUI.Button(modifeyeButtonRect, new GUIContent(LanguageManager.GetString("modifeye"), galerieIcon), "StandartButton") && GuiActive)
		{
			StartCoroutine(ScaleImageUp());
			GuiActive = false;
		}
		
		// Setting GUI.color tints everything drawn after it in this pass, including the scene
		// image.
		if(imageButtonActive)
			GUI.color = Color.gray;
		
		GUI.Box(sceneImageRect, string.Empty ,"NavigationButton");
		if(sceneImage != null)
		{
			// ScaleAndCrop fills the rectangle while keeping the image's aspect ratio, cropping
			// whatever overflows.
			GUI.DrawTexture(sceneImageRect, sceneImage, ScaleMode.ScaleAndCrop);
		}

		if(sendMenu)
		{
			// The send menu draws only the mail button, and that button is not guarded by
			// GuiActive.
			GUI.DrawTexture(sceneImageRect, transparentWhite, ScaleMode.StretchToFill);

			if(GUI.Button(sendButtonMailRect, new GUIContent(LanguageManager.GetString("sendByMail"),sendIconMail) , "sendButton"))
			{
				EtceteraAndroid.showEmailComposer("", LanguageManager.GetString("mailSendPictureTitle"), LanguageManager.GetString("mailSendPictureBody"), false, FileManager.savePath + sceneInformation.Albumid + "/Scene" + sceneInformation.Sceneid + "/SceneImage.jpg");
				sendMenu = false;
			}
			
		}
		
		GUI.EndGroup();
	}

	void OnDestroy()
	{
	}

	void FacebookLoginSuccessIOS()
	{
	}


	void FacebookLoginSuccessAndroid()
	{
		Debug.Log("Android Login Successfull");

		// Unsubscribes itself so a later login does not open the post dialog again.
		FacebookManager.loginSucceededEvent -= FacebookLoginSuccessAndroid;




		string filePath = string.Empty;
		Debug.Log("Img path: "+filePath);
		
		// The completed and not-completed dialog outcomes share one handler, and every outcome
		// clears blackScreen.
		FacebookManager.dialogCompletedEvent += PostSuccessfullAndroid;
		FacebookManager.dialogDidNotCompleteEvent += PostSuccessfullAndroid;
		FacebookManager.dialogFailedEvent += PostFailedAndroid;
		
	
		FacebookAndroid.showPostMessageDialogWithOptions("https://www.facebook.com/atelierlorrorix","Atelier Lorrorix",filePath,LanguageManager.GetString("Screenshotcaption"));
		
		
	}

	void PostSuccessfullAndroid()
	{
		blackScreen = false;
	}
	void PostFailedAndroid(string message)
	{
		blackScreen = false;
	}


	void PostSuccessful(object blah)
	{

	}

	void PostFailed(string error)
	{

	}

	/// <summary>
	/// This parameterless overload lets the cancel event subscribe under the same handler name; it
	/// forwards to the string overload.
	/// </summary>
	void DescicionResponse()
	{
		DescicionResponse(string.Empty);
	}
	
	void DescicionResponse(string response)
	{
		// Unsubscribing first makes each alert trigger at most one response.
		EtceteraAndroidManager.alertButtonClickedEvent -= DescicionResponse;
		EtceteraAndroidManager.alertCancelledEvent -= DescicionResponse;

		// The response is compared with the localized Yes text, the same string passed as the
		// alert's positive button label.
		if(response == LanguageManager.GetString("Yes"))
		{
			DeleteScene();
		}
	}
	
	
	void DeleteScene()
	{
		SaveManager.DeleteScene(sceneInformation);
		Backwards();
	}

	protected override void UnregisterListeners() {
	
		// The texture is destroyed explicitly because textures created at runtime are not freed
		// with the page; SaveManager's saved image is not this page's to destroy.
		if(sceneImage != null && sceneImage != SaveManager.savedImage)
			DestroyImmediate(sceneImage, true);
	}

}
