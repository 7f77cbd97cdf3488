/*
 * Presents one designer: photos that change every three seconds on the left, and the name and a
 * drag-scrollable localized description on the right. Start computes the layout, then
 * GetDesignerInformation loads the record for ActiveObjects.designer, measures the text, loads the
 * images, activates the page and starts SwitchImages. Update handles touch scrolling, momentum and
 * elastic ends, and refreshes the scroll bar through RecalcSliderRect. OnGUI draws the photo at
 * SwitchimgCounter and the text clipped to textRect, and OnDestroy passes cleanup to the record's
 * Destroy.
 */
using UnityEngine;
using System.Collections;

public class GUIDesignerPage : GUIPage {
	
	public Texture2D blackdot;
	
	//image rect
	private Rect imageRect;
	private Rect titleRect;
	private Rect textRect;
	
	private Rect variableTextRect;
	
	private Rect sliderRect;
	
	private string designerTitle;
	private string designerText;
	private Texture2D[] designerImages;
	
	Texture2D activeImage;
	
	string[] downloadpath;
	
	private bool dragActive;
	private float dragStart;
	private Vector2 InputStartPos;
	
	private float dragSpeed;
	
	private int startFrame;
	
	private bool showSlider;
	
	private DesignerObject designerInfos;
	
	private int SwitchimgCounter;
	
	void Start () {    
		SetUpPage(true);
		
		SetupPageHandlerButtons (true, true, false);
		
		//--------------------------------------------------------------------------------
		//		Calculating GUI Elements
		//--------------------------------------------------------------------------------
		
		CalculateRects ();
		
		GetDesignerInformation();
		
	}
	
	private void CalculateRects (){
		float border = 0;
		
		if (!DeviceProperties.isTablet) {
		
			border = Screen.height/64;
			
			//calculating image rects
			imageRect = new Rect(Screen.height/32, 41 * Screen.height/320, Screen.width/2 - Screen.height/16, 55 * Screen.height/64);
			titleRect = new Rect(Screen.width/2 + Screen.height/32, 7 * Screen.height/128, Screen.width/2 - Screen.height/16, 4 * Screen.height/64);
		
			//calculating text field rects
			textRect = new Rect(Screen.width/2 + Screen.height/32, 41 * Screen.height/320, Screen.width/2 - Screen.height/16, 55 * Screen.height/64);
		}else {	//tablet version
			border = 20 * Screen.height/768;
			
			//calculating image rects
			imageRect = new Rect(border, 66 * Screen.height/768, Screen.width/2 - 2*border, 635 *Screen.height/768);
			titleRect = new Rect(Screen.width/2 + border, 66 *Screen.height/768, Screen.width/2 - 2*border, 20 *Screen.height/768);
		
			//calculating text field rects
			textRect = new Rect(Screen.width/2 + border, 96 *Screen.height/768, Screen.width/2 - 2*border, 608 *Screen.height/768);
		}
		
		//calculating text rect
		variableTextRect = new Rect(0,0, textRect.width, textRect.height);
		
		sliderRect = new Rect(textRect.x + textRect.width + Screen.height/128, 41 * Screen.height/320, 5, textRect.height * (textRect.height/variableTextRect.height));
	}
	
	private void GetDesignerInformation () {
		designerInfos = DatabaseManager.GetDesignerInformation(ActiveObjects.designer);
		
		designerTitle = designerInfos.designer_name;
		
		// French and Italian have their own descriptions; every other language falls back to the
		// German text.
		switch (LanguageManager.usedLanguage) {
			case SystemLanguage.French :
				designerText = designerInfos.designer_description_fr;
				break;
			case SystemLanguage.Italian :
				designerText = designerInfos.designer_description_it;
			    break;
			default :
				designerText = designerInfos.designer_description_de;
				break;
		}
		
		
		//calculate height of text
		float textHeight = gSkin.GetStyle("FontRegularBlack22").CalcHeight(new GUIContent(designerText),variableTextRect.width);
		//calculating text rect
		variableTextRect = new Rect(variableTextRect.x , variableTextRect.y, variableTextRect.width, textHeight);
		
		
		downloadpath = new string[1];
		downloadpath[0] = designerInfos.designer_image_path+"/"+DeviceSpecificRescources.imageNames[0];
		
		// Index 0 is read right after loading, so LoadImage is expected to leave at least one
		// image; activeImage serves only as a non-null check in OnGUI.
		designerInfos.LoadImage();
		activeImage = designerInfos.designerImage[0];
		
		// GuiActive is set before the coroutine starts because its loop tests it first and would
		// exit at once. StartCoroutine runs the body up to the first yield right away, so
		// SwitchimgCounter is already 0 before OnGUI reads it.
		GuiActive = true;
		StartCoroutine(SwitchImages());
	}
	
	IEnumerator SwitchImages() {
		SwitchimgCounter = -1;
		
		// Once GuiActive turns false, the loop ends after the current wait and leaves the last
		// photo index in place.
		while (GuiActive) {
		// Index wraps to 0 at the image count, so with 3 photos it runs 0, 1, 2, 0. The first
		// photo is shown for 3 seconds before it moves on.
		SwitchimgCounter++;
			if (SwitchimgCounter >= designerInfos.designerImage.Length) {
				SwitchimgCounter = 0;
			}
			
			yield return new WaitForSeconds(3);
		}
		
	}
	
	void Update () {
		if (!GuiActive) return;
		
		InputState state = InputState.None;
		Vector2 position = Vector2.zero;
		
		AndroidBack ();
		
		if(Input.touchCount > 0) {
			 position = new Vector2(Input.GetTouch(0).position.x, Screen.height - Input.GetTouch(0).position.y);
			     
			switch(Input.GetTouch(0).phase) {
			  	case TouchPhase.Began: state = InputState.Began; break;
			  	case TouchPhase.Stationary: state = InputState.Active; break;
			  	case TouchPhase.Moved: state = InputState.Active; break;
			  	case TouchPhase.Ended: state = InputState.Ended; break;
			  	case TouchPhase.Canceled: state = InputState.Ended; break;
			}
		
		}else {
			position = Vector2.zero;
		}
		
		switch (state) {
		case InputState.Began:
			// Only text taller than the window can be dragged; a tap on short text just resets the
			// fling speed.
			if (variableTextRect.height > textRect.height) {
				dragActive = true;
				showSlider = true;
			}
			
			InputStartPos = position;
			dragStart = variableTextRect.y;
			startFrame = Time.frameCount;
			
			dragSpeed = 0;
		    break;
		case InputState.Active:
			if (dragActive) {
				variableTextRect = new Rect(variableTextRect.x, dragStart + (position.y - InputStartPos.y), variableTextRect.width, variableTextRect.height);
			}
			break;
		case InputState.Ended:
			if (dragActive) {
				dragActive = false;
				// A swipe of 150 pixels upward over 5 frames gives 30, and the text then keeps
				// moving up by 30, 29.4, 28.8 and so on per frame.
				dragSpeed = (InputStartPos.y - position.y) / (Time.frameCount - startFrame);
			}
			break;
		}
		
		//dragactive false part
		bool showSliderBool = false;
		if (!dragActive) {
			if ( Mathf.Abs (dragSpeed) > 0.1f) {
				
				variableTextRect = new Rect(variableTextRect.x, variableTextRect.y - dragSpeed, variableTextRect.width, variableTextRect.height);
				
				dragSpeed = dragSpeed * 0.98f;
				
				showSliderBool = true;
			}
			
			//if we are +y
			if (variableTextRect.y > 0) {
				// Pull-back toward y 0 closes 7% of the gap per frame after a 1-pixel head start,
				// so it ends instead of creeping; any momentum is dropped.
				variableTextRect = new Rect(variableTextRect.x, Mathf.Lerp(variableTextRect.y - 1 , 0 , 0.07f), variableTextRect.width, variableTextRect.height);
				dragSpeed = 0;
				
				showSliderBool = true;
			}
			
			// The bottom limit is window height minus text height; the target sits 1 pixel inside
			// it so this condition stops holding.
			if (variableTextRect.y < (textRect.height - variableTextRect.height) && variableTextRect.height > textRect.height) {
				variableTextRect = new Rect(variableTextRect.x, Mathf.Lerp(variableTextRect.y , textRect.height - variableTextRect.height + 1 , 0.07f), variableTextRect.width, variableTextRect.height);
				dragSpeed = 0;
				
				showSliderBool = true;
			}
			
			if (showSliderBool == false) showSlider = false;
		}
	
		
		RecalcSliderRect ();
		
	}
	
	private void RecalcSliderRect (){
		float percentage = textRect.height/variableTextRect.height;
		
		// Each clamp shortens the bar while the text is pulled past its top or bottom edge, down
		// to the part of the text still in view.
		percentage = Mathf.Clamp ( (textRect.height - (variableTextRect.y)) / variableTextRect.height, 0 , percentage);
		percentage = Mathf.Clamp ( (variableTextRect.y + variableTextRect.height) / variableTextRect.height, 0 , percentage);
		
		percentage = Mathf.Max( percentage = percentage * textRect.height , sliderRect.width);
		
		// The offset scales scrolling by window/text: with a window of 608 and text of 1216, y
		// -304 puts the 304-pixel bar 152 pixels down, and y -608 sets it flush with the bottom.
		sliderRect = new Rect( sliderRect.x , Mathf.Clamp (textRect.y  + -1 * variableTextRect.y * textRect.height / variableTextRect.height, textRect.y, textRect.y + textRect.height - percentage), sliderRect.width , percentage );
	}
	
	void OnGUI () {
		
		GUI.skin = gSkin;
		GUI.depth = gDepth;
	
		GUI.DrawTexture(PageRect, BackgroundColor, ScaleMode.StretchToFill);
		
		GUI.BeginGroup(PageRect);
		
		DrawStandartPage ();
		
		if (activeImage != null) {
			GUI.DrawTexture(imageRect ,designerInfos.designerImage[SwitchimgCounter]  , ScaleMode.ScaleToFit);
		}
		GUI.Label (titleRect, designerTitle, "FontBoldBlack36");
		
		if (showSlider) {
			GUI.DrawTexture(sliderRect, blackdot);
		}
		
		
		//drawing text field
		GUI.BeginGroup(textRect);
		
		GUI.Label (variableTextRect, designerText, "FontRegularBlack22");
		
		GUI.EndGroup();
		
		
		GUI.EndGroup();
	}
	
	void OnDestroy () {
		designerInfos.Destroy ();
	}
}
