/*
 * Shows the localized credits text as a block that scrolls vertically under one finger, with
 * momentum after release and an elastic pull-back at either end. CalculateRects sizes the window
 * and measures the full text once. Update turns the first touch into drag, fling and pull-back
 * steps on variableTextRect, then calls RecalcSliderRect. OnGUI draws the text clipped to textRect
 * and shows the thin scroll bar only while the text is moving.
 */
using UnityEngine;

public class GUICreditsPage : GUIPage {
	
	public Texture2D blackdot;
	
	private Rect textRect;
	
	private Rect variableTextRect;
	private Rect sliderRect;
	
	private string designerText;
	
	private bool dragActive;
	private float dragStart;
	private Vector2 InputStartPos;
	
	private float dragSpeed;
	
	private int startFrame;
	
	private bool showSlider;
	
	void Start () {    
		SetUpPage (true);
		
		SetupPageHandlerButtons (true, false, false);
		
		//--------------------------------------------------------------------------------
		//		Calculating GUI Elements
		//--------------------------------------------------------------------------------
		
		CalculateRects ();
		
	}
	
	/// <summary>
	/// Sizes use integer arithmetic on Screen.height, so fractions truncate; on a 640-high phone
	/// textRect is (20, 120, Screen.width - 40, 510). Text 1020 high in that 510 window starts with
	/// a 255-pixel slider.
	/// </summary>
	private void CalculateRects (){
		float border = 0;
		
		if (!DeviceProperties.isTablet) {
		
			border = Screen.height/64;
			
			//calculating text field rects
			textRect = new Rect(Screen.height/32, 120 * Screen.height/640, Screen.width - Screen.height/16, 510 * Screen.height/640);
		}else {	//tablet version
			border = 20 * Screen.height/768;
			
			//calculating text field rects
			textRect = new Rect(border, 96 * Screen.height/768, Screen.width - 2*border, 608 *Screen.height/768);
		}
		
		//calculate height of text
		float textHeight = gSkin.GetStyle("FontRegularBlack22").CalcHeight(new GUIContent(LanguageManager.GetString("credits")),textRect.width);
		
		//calculating text rect
		variableTextRect = new Rect(0,0, textRect.width, textHeight);
		
		sliderRect = new Rect(textRect.x + textRect.width + Screen.height/128, 41 * Screen.height/320, 5, textRect.height * (textRect.height/variableTextRect.height));
	}
	
	void Update () {
		if (!GuiActive) return;
		
		InputState state = InputState.None;
		Vector2 position = Vector2.zero;
		
		AndroidBack ();
		
		// Touch y is flipped because touches count up from the bottom while GUI rects count down
		// from the top.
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
			// Dragging is armed only when the text is taller than its window; shorter text records
			// a start point but never moves.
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
				// Fling speed is the signed average pixels per frame: a swipe from GUI y 400 up to
				// 200 over 10 frames gives 20, and the text keeps moving up 20 pixels per frame.
				dragSpeed = (InputStartPos.y - position.y) / (Time.frameCount - startFrame);
			}
			break;
		}
		
		//dragactive false part
		bool showSliderBool = false;
		if (!dragActive) {
			if ( Mathf.Abs (dragSpeed) > 0.1f) {
				
				variableTextRect = new Rect(variableTextRect.x, variableTextRect.y - dragSpeed, variableTextRect.width, variableTextRect.height);
				
				// Momentum shrinks by 2% per frame and stops once its size is 0.1 or less.
				dragSpeed = dragSpeed * 0.98f;
				
				showSliderBool = true;
			}
			
			//if we are +y
			if (variableTextRect.y > 0) {
				// Closes 7% of a top overscroll per frame; subtracting 1 first lets y cross 0
				// instead of creeping toward it, e.g. y 100 becomes 92.07. Any fling is cancelled.
				variableTextRect = new Rect(variableTextRect.x, Mathf.Lerp(variableTextRect.y - 1 , 0 , 0.07f), variableTextRect.width, variableTextRect.height);
				dragSpeed = 0;
				
				showSliderBool = true;
			}
			
			// The lowest allowed y is window minus text height (510 - 1020 = -510); aiming one
			// pixel past it ends the pull-back once y climbs above that limit.
			if (variableTextRect.y < (textRect.height - variableTextRect.height) && variableTextRect.height > textRect.height) {
				variableTextRect = new Rect(variableTextRect.x, Mathf.Lerp(variableTextRect.y , textRect.height - variableTextRect.height + 1 , 0.07f), variableTextRect.width, variableTextRect.height);
				dragSpeed = 0;
				
				showSliderBool = true;
			}
			
			if (showSliderBool == false) showSlider = false;
		}
	
		
		RecalcSliderRect ();
		
	}
	
	/// <summary>
	/// Bar length is the visible fraction of the text, shrunk while either end is overscrolled,
	/// turned into pixels with the 5-pixel width as a minimum; its top moves one pixel per pixel
	/// scrolled, clamped inside the window.
	/// </summary>
	private void RecalcSliderRect (){
		float percentage = textRect.height/variableTextRect.height;
		
		percentage = Mathf.Clamp ( (textRect.height - (variableTextRect.y)) / variableTextRect.height, 0 , percentage);
		percentage = Mathf.Clamp ( (variableTextRect.y + variableTextRect.height) / variableTextRect.height, 0 , percentage);
		
		percentage = Mathf.Max( percentage = percentage * textRect.height , sliderRect.width);
		
		sliderRect = new Rect( sliderRect.x , Mathf.Clamp (textRect.y  + -1 * variableTextRect.y, textRect.y, textRect.y + textRect.height - percentage), sliderRect.width , percentage );
	}
	
	void OnGUI () {
		
		GUI.skin = gSkin;
		GUI.depth = gDepth;
	
		GUI.DrawTexture(PageRect, BackgroundColor, ScaleMode.StretchToFill);
		
		GUI.BeginGroup(PageRect);
		
		DrawStandartPage ();
		
		if (showSlider) {
			GUI.DrawTexture(sliderRect, blackdot);
		}
		
		
		//drawing text field
		GUI.BeginGroup(textRect);
		
		GUI.Label (variableTextRect, LanguageManager.GetString("credits"), "FontRegularBlack22");
		
		GUI.EndGroup();
		
		
		GUI.EndGroup();
	}
	
}
