/*
 * Shows one shop's details: its name, a photo that changes every three seconds, a touch-scrollable
 * block of address, opening hours and description, and buttons for map, mail, phone and the shop
 * list. GetShopInformation loads the shop named by ActiveObjects.shop and measures the text
 * heights. CalculateRects then uses those heights to stack the text rects, so it must run second.
 * Each Update turns the first touch into drag, momentum and edge spring-back on the stacked rects,
 * then resizes the scrollbar. Confirming a call sets blackoutTime, and OnGUI draws a black overlay
 * for two seconds.
 */
using System;
using System.Collections;
using UnityEngine;

public class GUIShopPage : GUIPage
{
    public Texture2D sliderTex;
    Rect imageRect;
    Rect titleRect;
    Rect textRect;
    /// <summary>
    /// The address, opening and description rects are in textRect's own coordinates and stacked in
    /// that order. The address rect's y is the scroll offset, and the other two follow directly
    /// below it.
    /// </summary>
    Rect variableDescriptionRect;
    Rect variableAdressRect;
    Rect variableOpeningRect;
    Rect sliderRect;
    /// <summary>
    /// -2 keeps the black overlay hidden at startup; OnGUI shows it for 2 seconds after
    /// blackoutTime.
    /// </summary>
    float blackoutTime = -2;
	Rect locationButtonRect;
	Rect shopListButtonrect;
	Rect mailButtonRect;
	Rect phoneButtonRect;
	public Texture2D loacationLogo;
	public Texture2D mailLogo;
	public Texture2D phoneLogo;
    public Texture2D mapLogo;
	
	bool dragActive = false;
	/// <summary>
	/// dragStart is the address y at touch start, and startFrame is the frame when the touch began.
	/// Together they turn a finished drag into a speed in pixels per frame.
	/// </summary>
	float dragStart;
	Vector2 InputStartPos;
	float Startdist;
	float dragSpeed;
	int startFrame;
	bool showSlider;
	/// <summary>
	/// Index into shopImage, advanced by SwitchImages and read by OnGUI.
	/// </summary>
	int SwitchimgCounter = 0;
	public Texture2D black;
	ShopObject shopInformation;
    private void Start()
    {
        SetUpPage(true);
		SetupPageHandlerButtons( true, true, false);
		GetShopInformation();
        CalculateRects();
    }
	
	/// <summary>
	/// Repeats the load-then-layout sequence, so a changed ActiveObjects.shop is picked up.
	/// </summary>
	public override void ResetPage()
	{
		GetShopInformation();
		CalculateRects();
	}
	
	void GetShopInformation()
	{
		shopInformation = DatabaseManager.GetShopInformation(ActiveObjects.shop);
		shopInformation.CreateTranslation();
		shopInformation.LoadImage();
		StartCoroutine(SwitchImages());
		
		GUIStyle variableStyle = gSkin.GetStyle("FontRegularBlack22");
		// Only the height is kept, measured at the wrap width of half the screen minus a margin.
		// CalculateRects later sets position and width.
		float variableHeight = variableStyle.CalcHeight(new GUIContent(shopInformation.translatedShopDescription),Screen.width / 2 - Screen.height / 16);
		variableDescriptionRect = new Rect(0, 0, 0, variableHeight);
        // The appended newline adds a line to the measured height, leaving space below the
        // address.
        variableHeight = variableStyle.CalcHeight(new GUIContent(shopInformation.translatedShopZip + "\n"), Screen.width / 2 - Screen.height / 16);
		variableAdressRect = new Rect(0, 0, 0, variableHeight);
		
		variableHeight = variableStyle.CalcHeight(new GUIContent(shopInformation.shopOpenDays + "\n"), Screen.width / 2 - Screen.height / 16);
		variableOpeningRect = new Rect(0, 0, 0, variableHeight);
	}
	
    void CalculateRects()
    {
		float spaceSize = 0;
        if (!DeviceProperties.isTablet)
        {
            // Phone layout puts the photo on the left half and the title and text on the right
            // half. All sizes are fractions of Screen.height.
            imageRect = new Rect(Screen.height / 32, 41 * Screen.height / 320, Screen.width / 2 - Screen.height / 16, 23 * Screen.height / 32);
            titleRect = new Rect(Screen.width / 2 + Screen.height / 32, 7 * Screen.height / 128, Screen.width / 2 - Screen.height / 15, 4 * Screen.height / 64);
            textRect = new Rect(Screen.width / 2 + Screen.height / 32, 82 * Screen.height / 640, Screen.width / 2 - Screen.height / 15, 450 * Screen.height / 640);
            spaceSize = Screen.height / 64;
            // Four equal buttons sit in a bottom row with five gaps of spaceSize. With a 1280x640
            // screen, spaceSize is 10 and each width is (1280 - 50) / 4 = 307.5. The x values are
            // 10, 327.5, 645 and 962.5, and y is 640 - 10 - 64 = 566.
            locationButtonRect = new Rect(spaceSize, Screen.height - spaceSize - Screen.height / 10, (Screen.width - 5 * spaceSize) / 4, Screen.height / 10);
            mailButtonRect = new Rect(2 * spaceSize + (Screen.width - 5 * spaceSize) / 4, Screen.height - spaceSize - Screen.height / 10, (Screen.width - 5 * spaceSize) / 4, Screen.height / 10);
            phoneButtonRect = new Rect(3 * spaceSize + 2 * ((Screen.width - 5 * spaceSize) / 4), Screen.height - spaceSize - Screen.height / 10, (Screen.width - 5 * spaceSize) / 4, Screen.height / 10);
            shopListButtonrect = new Rect(4 * spaceSize + 3 * ((Screen.width - 5 * spaceSize) / 4), Screen.height - spaceSize - Screen.height / 10, (Screen.width - 5 * spaceSize) / 4, Screen.height / 10);
        }
        else
        {
            // Tablet layout puts the buttons in a top-right row, each as wide as its label plus
            // 32/768 of the height. They are placed right to left: mail, location, shop list. No
            // phone rect is set here, and OnGUI skips the phone button on tablets.
            SetupPageHandlerButtons(true, false, false);
            spaceSize = 20 * Screen.height / 768;
            imageRect = new Rect(spaceSize, 66 * Screen.height / 768, Screen.width / 2 - 2 * spaceSize, 635 * Screen.height / 768);
            titleRect = new Rect(Screen.width / 2 + spaceSize, 66 * Screen.height / 768, Screen.width / 2 - 2 * spaceSize, 30 * Screen.height / 768);
            textRect = new Rect(Screen.width / 2 + spaceSize, 96 * Screen.height / 768, Screen.width / 2 - 3 * spaceSize, 608 * Screen.height / 768);
            float mailButtonWith = gSkin.GetStyle("StandartButtonOneline").CalcSize(new GUIContent(LanguageManager.GetString("mailQuestion"))).x + 32 * Screen.height / 768;
            mailButtonRect = new Rect(Screen.width - spaceSize - mailButtonWith, spaceSize, mailButtonWith, 32 * Screen.height / 768);
            float locationWidth = gSkin.GetStyle("StandartButtonOneline").CalcSize(new GUIContent(LanguageManager.GetString("showInMap"))).x + 32 * Screen.height / 768;
            locationButtonRect = new Rect(mailButtonRect.x - spaceSize / 2 - locationWidth, spaceSize, locationWidth, 32 * Screen.height / 768);
            float shopListButtonWith = gSkin.GetStyle("StandartButtonOneline").CalcSize(new GUIContent(LanguageManager.GetString("allShops"))).x + 32 * Screen.height / 768;
            shopListButtonrect = new Rect(locationButtonRect.x - spaceSize / 2 - shopListButtonWith, spaceSize, shopListButtonWith, 32 * Screen.height / 768);
        }
		// Stacks the three text blocks from the top of textRect using the heights measured in
		// GetShopInformation.
		variableAdressRect = new Rect(0,0,textRect.width,variableAdressRect.height);
		variableOpeningRect = new Rect(0,variableAdressRect.height,textRect.width,variableOpeningRect.height);
		variableDescriptionRect = new Rect(0,variableOpeningRect.y+variableOpeningRect.height,textRect.width,variableDescriptionRect.height);
		// Scrollbar sits 5 pixels right of textRect and is 5 wide. RecalcSliderRect replaces its
		// height and y on every Update.
		sliderRect = new Rect(textRect.x + textRect.width + 5, 41 * Screen.height / 320, 5, textRect.height * (textRect.height / variableDescriptionRect.height));
		// Each button rect is adjusted by the StandartButton style's overflow offsets.
		RectOffset rectOffset = gSkin.GetStyle("StandartButton").overflow;
		locationButtonRect = CalculateRectOverflow(locationButtonRect, rectOffset);
		mailButtonRect = CalculateRectOverflow(mailButtonRect, rectOffset);
		phoneButtonRect = CalculateRectOverflow(phoneButtonRect, rectOffset);
		shopListButtonrect = CalculateRectOverflow(shopListButtonrect, rectOffset);
    }
	
	/// <summary>
	/// Sets GuiActive itself and keeps cycling only while the page stays active.
	/// </summary>
	IEnumerator SwitchImages()
	{
		GuiActive = true;
		// The first step raises it to 0, so the first photo is shown first.
		SwitchimgCounter = -1;
		while (GuiActive) 
		{
			SwitchimgCounter ++;
			// Wraps to the first photo. With three photos the index runs 0, 1, 2, 0.
			if(SwitchimgCounter>= shopInformation.shopImage.Length)
			{
				SwitchimgCounter = 0;
			}
			yield return new WaitForSeconds(3);
		}
	}
	
	void Update()
	{
		if(!GuiActive)return;
		InputState ActiveInputState = InputState.None;
		Vector2 InputPosition = Vector2.zero;
		AndroidBack();
		
		if(Input.touchCount > 0)
		{
			// Only the first touch counts. Its y is flipped because touch coordinates start at the
			// bottom, while GUI coordinates start at the top.
			InputPosition = new Vector2(Input.GetTouch(0).position.x, Screen.height - Input.GetTouch(0).position.y);
			switch (Input.GetTouch(0).phase)
			{
			case TouchPhase.Began:
				ActiveInputState = InputState.Began;
				break;
			case TouchPhase.Canceled:
				ActiveInputState = InputState.Ended;
				break;
			case TouchPhase.Stationary:
				ActiveInputState = InputState.Active;
				break;
			case TouchPhase.Moved:
				ActiveInputState = InputState.Active;
				break;
			case TouchPhase.Ended:
				ActiveInputState = InputState.Ended;
				break;
			}
			
		}
		else
		{
			InputPosition = Vector2.zero;
			ActiveInputState = InputState.None;
		}
		
		switch (ActiveInputState)
		{
		case InputState.Began:
			if(textRect.Contains(InputPosition))
			{
				// Dragging and the scrollbar are enabled only when the stacked text is taller than
				// textRect. The start values are still recorded either way.
				if(variableAdressRect.height + variableDescriptionRect.height + variableOpeningRect.height > textRect.height)
				{
					dragActive = true;
					showSlider = true;
				}
				InputStartPos = InputPosition;
				dragStart = variableAdressRect.y;
				startFrame = Time.frameCount;
				dragSpeed = 0;
			}
			break;
		case InputState.Active:
			if(dragActive)
			{
				// Content follows the finger: the new y is the y at touch start plus the finger's
				// vertical movement.
				variableAdressRect =  new Rect(variableAdressRect.x, dragStart + InputPosition.y - InputStartPos.y,variableAdressRect.width,variableAdressRect.height);
				variableOpeningRect = new Rect(variableOpeningRect.x, variableAdressRect.y + variableAdressRect.height, textRect.width, variableOpeningRect.height);
				variableDescriptionRect = new Rect(variableDescriptionRect.x, variableOpeningRect.y + variableOpeningRect.height, variableDescriptionRect.width, variableDescriptionRect.height);
				
			}
			break;
		case InputState.Ended:
			if(dragActive)
			{
				// Average pixels per frame over the whole touch, positive when the finger moved
				// up. Moving from y 500 to y 300 over 10 frames gives 20.
				dragSpeed = (InputStartPos.y - InputPosition.y) / (Time.frameCount - startFrame);
			}
			dragActive = false;
			break;
		case InputState.None:
			dragActive = false;
			break;
		}
		
		bool calcAnimation = false;
		if(!dragActive)
		{
			if(Mathf.Abs(dragSpeed) > 0.1f)
			{
				// Momentum moves the content by dragSpeed and keeps 98% of the speed each frame. A
				// speed of 20 gives steps of 20, 19.6, 19.21 and so on, until it drops to 0.1 or
				// below.
				variableAdressRect = new Rect(variableAdressRect.x, variableAdressRect.y - dragSpeed, variableAdressRect.width, variableAdressRect.height);
				variableOpeningRect = new Rect(variableOpeningRect.x, variableAdressRect.y + variableAdressRect.height, textRect.width, variableOpeningRect.height);
				variableDescriptionRect = new Rect(variableDescriptionRect.x, variableOpeningRect.y + variableOpeningRect.height, variableDescriptionRect.width, variableDescriptionRect.height);
				dragSpeed = dragSpeed * 0.98f;
				calcAnimation = true;
			}
			// Content pulled below the top edge eases back toward 0 by 7% per frame, and its
			// momentum is cancelled. At y 100 the next y is Lerp(99, 0, 0.07) = 92.07. The extra
			// -1 lets it actually reach 0.
			if(variableAdressRect.y > 0)
			{
				variableAdressRect = new Rect(variableAdressRect.x, Mathf.Lerp(variableAdressRect.y - 1, 0f, 0.07f), variableAdressRect.width, variableAdressRect.height);
				variableOpeningRect = new Rect(variableOpeningRect.x, variableAdressRect.y + variableAdressRect.height, textRect.width, variableOpeningRect.height);
				variableDescriptionRect = new Rect(variableDescriptionRect.x, variableOpeningRect.y + variableOpeningRect.height, variableDescriptionRect.width, variableDescriptionRect.height);
				dragSpeed = 0;
				calcAnimation = true;
			}
			// Bottom spring-back applies only to content taller than textRect, once it scrolls
			// past the lowest allowed y (textRect.height minus total height). With height 400 and
			// total 1000 the limit is -600, and y -700 moves to about -692.93.
			if(variableAdressRect.y < textRect.height - (variableAdressRect.height + variableDescriptionRect.height + variableOpeningRect.height) && variableAdressRect.height + variableDescriptionRect.height + variableOpeningRect.height > textRect.height)
			{
				variableAdressRect = new Rect(variableAdressRect.x, Mathf.Lerp(variableAdressRect.y, textRect.height - (variableAdressRect.height + variableDescriptionRect.height + variableOpeningRect.height) + 1,  0.07f), variableAdressRect.width, variableAdressRect.height);
				variableOpeningRect = new Rect(variableOpeningRect.x, variableAdressRect.y + variableAdressRect.height, textRect.width, variableOpeningRect.height);
				variableDescriptionRect = new Rect(variableDescriptionRect.x, variableOpeningRect.y + variableOpeningRect.height, variableDescriptionRect.width, variableDescriptionRect.height);
				dragSpeed = 0;
				calcAnimation = true;
			}
			if(!calcAnimation)
			{
				// Hides the scrollbar once the content stops moving and no finger is dragging.
				showSlider = false;
			}
		}
		RecalcSliderRect();
	}
	
	/// <summary>
	/// Thumb length is the visible fraction of the content, shortened while overscrolled past
	/// either end, scaled to textRect.height and at least sliderRect.width. With track 400, total
	/// 1000 and y -300, the length is 160 and the top is textRect.y + 120, clamped so the thumb
	/// stays inside the track.
	/// </summary>
	void RecalcSliderRect()
	{
		float sliderHeight = textRect.height / (variableAdressRect.height + variableOpeningRect.height + variableDescriptionRect.height);
		sliderHeight = Mathf.Clamp((textRect.height - variableAdressRect.y) / (variableAdressRect.height + variableOpeningRect.height + variableDescriptionRect.height),0, sliderHeight);
		sliderHeight = Mathf.Clamp((variableAdressRect.y + (variableAdressRect.height + variableOpeningRect.height + variableDescriptionRect.height)) / (variableAdressRect.height + variableOpeningRect.height + variableDescriptionRect.height),0, sliderHeight);
		sliderHeight *= textRect.height;
		sliderHeight = Mathf.Max(sliderHeight, sliderRect.width);
		sliderRect = new Rect(sliderRect.x, Mathf.Clamp(textRect.y + (-1) * variableAdressRect.y * textRect.height / (variableAdressRect.height + variableOpeningRect.height + variableDescriptionRect.height), textRect.y, textRect.y + textRect.height - sliderHeight), sliderRect.width, sliderHeight);
	}
	
	void OnGUI()
	{
		GUI.skin = gSkin;
		GUI.depth = gDepth;
		GUI.DrawTexture(PageRect, BackgroundColor);
		GUI.BeginGroup(PageRect);
		DrawStandartPage();
		
		GUI.Label(titleRect, shopInformation.translatedShopName, "FontBoldBlack36");
		if(showSlider)
		GUI.DrawTexture(sliderRect, sliderTex);
		// A null photo slot draws nothing for that three-second turn.
		if(shopInformation.shopImage[SwitchimgCounter] != null)
		GUI.DrawTexture(imageRect, shopInformation.shopImage[SwitchimgCounter],ScaleMode.ScaleAndCrop);
        // The map, mail and phone buttons are drawn every frame, but act only while GuiActive is
        // set.
        if (GUI.Button(locationButtonRect,new GUIContent(LanguageManager.GetString("showInMap"),loacationLogo), "StandartButton") && GuiActive)
		{
            Application.OpenURL("http://maps.google.com/maps?q=" + shopInformation.shop_lat+","+shopInformation.shop_long);
		}
		
		if(GUI.Button(mailButtonRect,new GUIContent(LanguageManager.GetString("mailQuestion"),mailLogo), "StandartButton")  && GuiActive)
		{
			EtceteraAndroid.showEmailComposer(LanguageManager.GetString("mailAdress"),LanguageManager.GetString("shopMailTitle"),LanguageManager.GetString("shopMailBody"),false);
		}
		
		if(!DeviceProperties.isTablet)
        if(GUI.Button(phoneButtonRect,new GUIContent(LanguageManager.GetString("callShop"),phoneLogo), "StandartButton")  && GuiActive)
		{
			// Both alert events are hooked before the dialog opens. DescicionResponse removes both
			// as soon as either fires.
			EtceteraAndroidManager.alertCancelledEvent += DescicionResponse;
			EtceteraAndroidManager.alertButtonClickedEvent += DescicionResponse;
			EtceteraAndroid.showAlert(LanguageManager.GetString("callLorrorix"),LanguageManager.GetString("callLorrorixQuestion"), LanguageManager.GetString("No"),LanguageManager.GetString("Yes"));
		}

        if (GUI.Button(shopListButtonrect, new GUIContent(LanguageManager.GetString("allShops"),mapLogo), "StandartButton"))
		{
			guiHandler.NewPage(GUIPageToOpen.ShopNavigation);
		}
		
		// The inner group makes the text rects relative to textRect and clips text scrolled
		// outside it.
		GUI.BeginGroup(textRect);
		GUI.Label (variableAdressRect, shopInformation.translatedShopZip,"FontRegularBlack22");
		
		GUI.Label (variableOpeningRect, shopInformation.shopOpenDays,"FontRegularBlack22");
		// Same rect with a right-aligned style puts the opening times on the same line as the
		// days.
		GUI.Label (variableOpeningRect, shopInformation.shopOpenTimes,"FontRegularBlack22Right");
		GUI.Label (variableDescriptionRect, shopInformation.translatedShopDescription,"FontRegularBlack22");
		GUI.EndGroup();
		GUI.EndGroup();
		// Drawn after both groups close, so the black texture covers the whole page for two
		// seconds after blackoutTime.
		if(Time.time - blackoutTime <2)
			GUI.DrawTexture(PageRect,black);
    }

	/// <summary>
	/// The cancel event passes no button label. This overload forwards to the string version, so
	/// both events share one cleanup path.
	/// </summary>
	void DescicionResponse()
	{
		DescicionResponse(string.Empty);
	}
	
	void DescicionResponse(string response)
	{
		EtceteraAndroidManager.alertCancelledEvent -= DescicionResponse;
		EtceteraAndroidManager.alertButtonClickedEvent -= DescicionResponse;
		// Compares the clicked label with the localized "Yes" text that was passed to showAlert as
		// a button.
		if(response == LanguageManager.GetString("Yes"))
        {
            blackoutTime = Time.time;
            Application.OpenURL("tel:" + LanguageManager.GetString("lorrorixPhoneNumber"));
		}
	}
}
