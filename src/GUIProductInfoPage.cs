/*
 * Shows one product, chosen by ActiveObjects.product, as an image slideshow on the left and a
 * localized title and scrollable text on the right, sliding in through the base page's fade. Start
 * must fetch the product before computing rects, because the layout reads the measured text height
 * from variableTextRect. Update turns single-touch drags into a scroll offset stored in
 * variableTextRect.y, adding momentum and an eased return at both ends. RecalcSliderRect turns
 * that offset into a scrollbar thumb. OnGUI draws everything inside PageRect, so the whole page
 * moves while it fades.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GUIProductInfoPage : GUIPage
{
	public Texture2D sliderTex;
	
	private Rect imageRect, titleRect, textRect, variableTextRect, sliderRect;
	
	private string productTitle, productText;
	
	
	public string productWebURL;
	
	string[] downloadpath;
	
	/// <summary>
	/// Only becomes true when a touch starts inside textRect and the text is taller than that area.
	/// </summary>
	private bool dragActive;
	private float dragStart;
	private Vector2 InputStartPos;
	private float Startdist;
	/// <summary>
	/// Scroll momentum in pixels per frame; positive values move the text up.
	/// </summary>
	float dragSpeed;
	int startFrame;
	bool showSlider = false;
	
	/// <summary>
	/// Index into productInfos.productImage that OnGUI draws and SwitchImages advances.
	/// </summary>
	int SwitchimgCounter = 0;

	ProductObject productInfos;
	
	void Start ()
	{
		SetUpPage(true);
		
		// Replaces the back-only buttons set by SetUpPage with back and home buttons.
		SetupPageHandlerButtons(true, true, false);
		GetProductInformation();
		CalculateRects();
	}
	
	void CalculateRects()
	{
		if (DeviceProperties.isTablet)
		{	
			float standardOffset = Screen.height/64;
			imageRect = new Rect(standardOffset,66*Screen.height/768,Screen.width/2-(2f*standardOffset), 635*Screen.height/768);
		    titleRect = new Rect(Screen.width/2+standardOffset,66*Screen.height/768,Screen.width/2-(2f*standardOffset), 30*Screen.height/768);
		    textRect = new Rect(Screen.width/2+standardOffset,96*Screen.height/768,Screen.width/2 - (3f*standardOffset), 608*Screen.height/768);
			// Keeps the height measured in GetProductInformation and takes only the width from
			// textRect; y 0 puts the text at the top of its clipping group.
			variableTextRect = new Rect(0,0,textRect.width,variableTextRect.height);
			// The starting thumb height is textRect.height scaled by the visible fraction: a 600
			// px area with 1200 px of text gives a 300 px thumb.
			sliderRect = new Rect(textRect.x+textRect.width+ 5* Screen.height/640,41*Screen.height/320,5,textRect.height*(textRect.height/variableTextRect.height));
			
			// When the text fits, the text area shrinks to the text height and is centred
			// vertically in the page above the 45/768-high bar, and the title is placed directly
			// above it.
			if (variableTextRect.height < textRect.height)
			{
				textRect = new Rect(textRect.x, (Screen.height - 45*Screen.height/768)/2 - variableTextRect.height/2,textRect.width,variableTextRect.height);
				titleRect = new Rect(titleRect.x, textRect.y - titleRect.height ,titleRect.width, titleRect.height);
			}
		}
		else
		{
			imageRect = new Rect(Screen.height/32,41*Screen.height/320,Screen.width/2-Screen.height/16, 23*Screen.height/32);
		    titleRect = new Rect(Screen.width/2+Screen.height/32,7*Screen.height/128,Screen.width/2-Screen.height/16, 4*Screen.height/64);
		    textRect = new Rect(Screen.width/2+Screen.height/32,41*Screen.height/320,Screen.width/2 - Screen.height/16, 23*Screen.height/32);
			variableTextRect = new Rect(0,0,textRect.width,variableTextRect.height);
			sliderRect = new Rect(textRect.x+textRect.width+ 5* Screen.height/640,41*Screen.height/320,5,textRect.height*(textRect.height/variableTextRect.height));
		}
	}
			
	void GetProductInformation()
	{
		productInfos = DatabaseManager.GetProductInformation(ActiveObjects.product);
		
		// The body is the price, then the designer, then the localized description, separated by
		// blank lines.
		productText  = "\n" + productInfos.product_price + "\n\n";
		
		productText += "Designer: " + productInfos.product_designer + "\n\n";
		
		// French and Italian have their own fields; any other language falls back to the _de
		// fields.
		switch(LanguageManager.usedLanguage)
		{
			case SystemLanguage.French:
				productTitle = productInfos.product_name_fr;	
				productText += productInfos.product_description_fr;
				productWebURL = productInfos.URL_fr;
			break;
			case SystemLanguage.Italian:
				productTitle = productInfos.product_name_it;
				productText += productInfos.product_description_it;
				productWebURL = productInfos.URL_it;
			break;
			default:
				productTitle = productInfos.product_name_de;
				productText += productInfos.product_description_de;
				productWebURL = productInfos.URL_de;
			break;
		}
		
		GUIStyle TextStyle = gSkin.GetStyle("FontRegularBlack22");
		
		// Measured at the phone text width Screen.width/2 - Screen.height/16 for both layouts;
		// only the height is kept, and x, y and width stay 0 until CalculateRects runs.
		float variableHeight = TextStyle.CalcHeight(new GUIContent(productText),Screen.width/2 - Screen.height/16);
		variableTextRect = new Rect(0,0, 0, variableHeight);
		
		productInfos.LoadImage();
		
		StartCoroutine(SwitchImages());
	}
	
	
	IEnumerator SwitchImages()
	{
		// Setting GuiActive here enables touch handling at once; the loop ends after Backwards,
		// Home or GUIDeaktivate clears the flag.
		GuiActive = true;
		
		SwitchimgCounter = 0;
		
		while (GuiActive)
		{
			// The first increment runs as soon as the coroutine starts, so with three images the
			// index goes 1, 2, 0, 1 and holds each value for three seconds.
			SwitchimgCounter++;
			if(SwitchimgCounter >= productInfos.productImage.Length)
						SwitchimgCounter = 0;
			Debug.Log(SwitchimgCounter);
			yield return new WaitForSeconds(3f);
		}
		
		
	}

	void Update ()
	{
		if (!GuiActive)	return;
		
		InputState inputState = InputState.None;
		Vector2 currentInput = Vector2.zero;
		
		AndroidBack();
		
		if (Input.touchCount > 0)
		{
			 // Touch y counts from the bottom of the screen and GUI y from the top, so y is
			 // flipped before it is compared with textRect.
			 currentInput = new Vector2(Input.GetTouch(0).position.x,Screen.height - Input.GetTouch(0).position.y);
			
			switch(Input.GetTouch(0).phase)
			{
			case TouchPhase.Began:
				inputState = InputState.Began;
				break;
				
			case TouchPhase.Moved:
				inputState = InputState.Active;
				break;	
				
			case TouchPhase.Stationary:
				inputState = InputState.Active;
				break;	
				
			case TouchPhase.Ended:
				inputState = InputState.Ended;
				break;
				
			case TouchPhase.Canceled:
				inputState = InputState.Ended;
				break;	
			}
		}
		else
		{
			currentInput = Vector2.zero;
			inputState = InputState.None;
		}
		
		switch(inputState)
		{
		case InputState.Began:
			// Start position and offset are recorded even when the text fits, but later phases
			// move the text only while dragActive is set.
			if (textRect.Contains(currentInput))
			{
				if ( variableTextRect.height > textRect.height)
				{
					dragActive = true;
					showSlider = true;
				}
				
				InputStartPos = currentInput;
				dragStart = variableTextRect.y;
				
				startFrame = Time.frameCount;
				dragSpeed = 0;
				
			}
			break;
			
		case InputState.Active:
			if (dragActive)
				variableTextRect = new Rect(variableTextRect.x,dragStart + currentInput.y - InputStartPos.y , variableTextRect.width,variableTextRect.height);
			break;
			
		case InputState.Ended:
			if (dragActive)
				dragSpeed = (InputStartPos.y - currentInput.y)/(Time.frameCount - startFrame);
			
			dragActive = false;
				break;
			
		case InputState.None:
			dragActive = false;
			break;
		} 
		
		bool isAnimating = false;
		
		if (!dragActive)
		{
			if (Mathf.Abs(dragSpeed) > 0.1f)
			{
				print(dragSpeed);
				variableTextRect = new Rect(variableTextRect.x,variableTextRect.y - dragSpeed , variableTextRect.width,variableTextRect.height);
				dragSpeed *= 0.98f;
				isAnimating = true;
			}
			
			// Pulled past the top, the offset eases toward 0 by 7% per frame, and momentum is
			// dropped. Subtracting 1 first lets y reach 0 or below so the return ends: y 10
			// becomes 8.37.
			if (variableTextRect.y > 0)
			{
				variableTextRect = new Rect(variableTextRect.x, Mathf.Lerp(variableTextRect.y - 1,0, 0.07f), variableTextRect.width,variableTextRect.height);
				dragSpeed = 0;
				
				isAnimating = true;
			}
			
			// Scrolled past the bottom, the offset eases toward the lowest allowed offset. The +1
			// lets the condition end, and momentum is dropped here too.
			if (variableTextRect.y < textRect.height - variableTextRect.height  && variableTextRect.height > textRect.height)
			{
				variableTextRect = new Rect(variableTextRect.x, Mathf.Lerp(variableTextRect.y, textRect.height - variableTextRect.height+1, 0.07f), variableTextRect.width,variableTextRect.height);
				dragSpeed = 0;
				isAnimating = true;
			}

			
			// The scrollbar stays visible while dragging, coasting or easing back, and hides once
			// the text is at rest.
			if (!isAnimating)
				showSlider = false;
		}
					
		RecalcSliderRect();			
	}
	
	void RecalcSliderRect()
	{
		// Starts from the visible fraction. The first clamp shrinks it when the text is pulled
		// below the top, and the second when it is pushed past the bottom.
		float sliderHeight = textRect.height/variableTextRect.height;
		
		sliderHeight = Mathf.Clamp((textRect.height - variableTextRect.y)/variableTextRect.height, 0,sliderHeight);
		sliderHeight = Mathf.Clamp((variableTextRect.y + variableTextRect.height)/variableTextRect.height, 0, sliderHeight);
		
		sliderHeight = sliderHeight * textRect.height;
		// Converted to pixels, and never shorter than the thumb width.
		sliderHeight = Mathf.Max(sliderHeight,sliderRect.width);
			
		// The thumb moves by the scroll distance and is clamped so it stays inside the text area.
		sliderRect = new Rect(sliderRect.x, Mathf.Clamp(textRect.y + -1f*variableTextRect.y,textRect.y, textRect.y + textRect.height - sliderHeight),sliderRect.width,sliderHeight);
		
	}
	
	void OnGUI()
	{
		GUI.skin = gSkin;
		GUI.depth = gDepth;
			
		GUI.DrawTexture(PageRect,BackgroundColor,ScaleMode.StretchToFill);
		
		GUI.BeginGroup(PageRect);
		
		DrawStandartPage();	
		
		//draw image
		GUI.DrawTexture(imageRect, productInfos.productImage[SwitchimgCounter], ScaleMode.ScaleAndCrop);
		
		//draw title
		GUI.Label(titleRect,productTitle,"FontBoldBlack36");
		
		if (showSlider)
			GUI.DrawTexture(sliderRect,sliderTex);
			
		// The nested group clips the full-height label to textRect, so variableTextRect.y acts as
		// a scroll offset.
		GUI.BeginGroup(textRect);
		GUI.Label(variableTextRect, productText, "FontRegularBlack22");
		GUI.EndGroup();
		
		GUI.EndGroup();
			
	}
	
	void OnDestroy()
	{
		productInfos.Destroy();
	}
	
}
