/*
 * Shows one product as a GUI page: a rotating set of product pictures, a title, a
 * price/designer/description text that scrolls by touch, and buttons for the designer page, an
 * online shop web view and a 3D model view with a colour bar. Start loads the product record
 * (GetProductInformation) before laying out rects, because the layout needs the measured text
 * height and the asset/designer/URL flags. Once the page has finished fading in, PageFaded starts
 * the model load, and AssetLoaded instantiates the model, sets up the camera and colour pickers,
 * and lays out again. Update turns touches into text scrolling, model rotation and pinch zoom, and
 * animates the colour bar; OnGUI draws everything from the shared rects and flags.
 */
using UnityEngine;

public class GUIProductPage : GUIPage {

	public Texture2D sliderTex;

	Rect imageRect;

	Rect titleRect;

	Rect textRect;

	/// <summary>
	/// Scrolling text area in textRect's local space: y is the scroll offset (0 at top, negative
	/// when scrolled down) and height is the measured text height set in GetProductInformation.
	/// </summary>
	Rect variableTextRect;

	Rect sliderRect;

	Rect colorWheelButtonRect;

	Rect threeDButtonRect;

	Rect designerButtonRect;

	Rect onlineButtonRect;

	Rect visualizeButtonRect;

	Rect colorBarRect;

	Rect[] colorPickerRect;

	public Texture2D colorWheelLogo;

	public Texture2D threeDLogo;

	public Texture2D twoDLogo;

	public Texture2D designerLogo;

	public Texture2D onlineLogo;

	public Texture2D visualizeLogo;

	public Light ownLight;

	string productTitle;

	string productText;

	public string productWebURL;

	bool show3dModell = false;

	string[] downloadpath;

	bool hasAsset = false;
	bool assetLoaded;

	bool hasColors = false;

	bool showColors = false;
	/// <summary>
	/// Runs from 0 to 1 over animationTime seconds (0.5 s) while the colour bar slides; any value
	/// below 1 means an animation is in progress.
	/// </summary>
	float animCounter = 1f;
	float animationTime = 0.5f;

	ColorPicker[] picker;

	bool dragActive;
	float dragStart;
	Vector2 InputStartPos;
	float Startdist;
	/// <summary>
	/// Pixels per frame the text keeps moving after a release; positive values move the text
	/// upward, and the value decays by 2 % each frame.
	/// </summary>
	float dragSpeed;
	int startFrame;
	bool showSlider;

	/// <summary>
	/// Index into productInfos.productImage; advanced every 3 seconds in Update and wrapped back to
	/// 0.
	/// </summary>
	int SwitchimgCounter = 0;
	float switchTime = 0;
	GameObject asset;
	/// <summary>
	/// Parent that is created in SetUpRenderCamera; it carries the vertical tilt of the model while
	/// the model itself spins about its own up axis.
	/// </summary>
	GameObject rotationParent;
	float StartFOV;
	/// <summary>
	/// Pinch-zoom limits for the camera field of view, set in SetUpRenderCamera from the model's
	/// mesh size.
	/// </summary>
	float fovMin;
	float fovMax;
	bool rotationModell;
	Vector3 parentRotationStart;
	Quaternion modelRotationStart;

	ProductObject productInfos;

	void Start () {

		SetUpPage(true);
		SetupPageHandlerButtons(true, true, false);

		GetProductInformation();
		CalculateRects();
	}

	/// <summary>
	/// Lays out all rects from the screen size, separately for phones and tablets. It needs
	/// variableTextRect.height, hasAsset, productInfos and productWebURL to be set already, and is
	/// called again once the asset has loaded.
	/// </summary>
	void CalculateRects(){
		// Screen.height is an int, so these divisions truncate; at a height of 640 the gap is 10
		// px.
		float buttonSpace = Screen.height/64;
		float nextspace = buttonSpace;
		if(!DeviceProperties.isTablet){
			imageRect = new Rect(Screen.height/32, 41*Screen.height/320, Screen.width/2-Screen.height/16, 23*Screen.height/32);
			titleRect = new Rect(Screen.width/2+Screen.height/32, 7*Screen.height/128, Screen.width/2-Screen.height/16, 4*Screen.height/64); 
			textRect = new Rect(Screen.width/2+Screen.height/32, 41*Screen.height/320, Screen.width/2-Screen.height/16, 23*Screen.height/32);
			// Keeps the text height measured in GetProductInformation and only sets the width.
			variableTextRect = new Rect(0,0,textRect.width, variableTextRect.height);
			sliderRect = new Rect(textRect.x+textRect.width+5*Screen.height/640, 41*Screen.height/320, 5, textRect.height*(textRect.height/variableTextRect.height));

			buttonSpace = Screen.height/64;
			nextspace = buttonSpace;
			// On phones the buttons share the bottom row in equal slots, (width - 5 gaps)/4 each,
			// filled left to right by whichever buttons apply. At 1136×640 each slot is 271.5 px
			// wide and 64 px high at y 566.
			if(hasAsset){
				threeDButtonRect = new Rect(nextspace, Screen.height-buttonSpace-Screen.height/10, (Screen.width-5*buttonSpace)/4, Screen.height/10);
				nextspace = nextspace + buttonSpace + (Screen.width-5*buttonSpace)/4;
			}
			
			if(productInfos.designer_ID != 0){
				designerButtonRect = new Rect(nextspace, Screen.height-buttonSpace-Screen.height/10, (Screen.width-5*buttonSpace)/4, Screen.height/10);
				nextspace = nextspace + buttonSpace + (Screen.width-5*buttonSpace)/4;
			}
			
			if(productWebURL != string.Empty){
				onlineButtonRect = new Rect(nextspace, Screen.height-buttonSpace-Screen.height/10, (Screen.width-5*buttonSpace)/4, Screen.height/10);
				nextspace = nextspace + buttonSpace + (Screen.width-5*buttonSpace)/4;
			}
			if(hasAsset){
				visualizeButtonRect = new Rect(nextspace, Screen.height-buttonSpace-Screen.height/10, (Screen.width-5*buttonSpace)/4, Screen.height/10);
			}

			colorWheelButtonRect = new Rect(Screen.width/2-Screen.height/10, buttonSpace, Screen.height/10, 60*Screen.height/640);
		}else{
			imageRect = new Rect(buttonSpace, 66*Screen.height/768, Screen.width/2-2*buttonSpace, 635*Screen.height/768);
			titleRect = new Rect(Screen.width/2+buttonSpace, 66*Screen.height/768, Screen.width/2-2*buttonSpace, 30*Screen.height/768); 
			textRect = new Rect(Screen.width/2+buttonSpace, 96*Screen.height/768, Screen.width/2-3*buttonSpace, 608*Screen.height/768);
			variableTextRect = new Rect(0,0,textRect.width, variableTextRect.height);
			sliderRect = new Rect(textRect.x+textRect.width+5*Screen.height/640, 41*Screen.height/320, 5, textRect.height*(textRect.height/variableTextRect.height));
			// On tablets, text shorter than its box is centred vertically: the box shrinks to the
			// text height and the title is placed directly above it. At a height of 768, a 200 px
			// text starts at y 261.5.
			if(variableTextRect.height < textRect.height){
				textRect = new Rect(textRect.x, (Screen.height-45*Screen.height/768)/2-variableTextRect.height/2, textRect.width, variableTextRect.height);
				titleRect = new Rect(titleRect.x, textRect.y-titleRect.height, titleRect.width, titleRect.height);
			}

			// On tablets the buttons are right-aligned in a top row and placed leftward from the
			// right edge; each is as wide as its label plus 32 px padding at 768 px height.
			buttonSpace = 20*Screen.height/768;
			nextspace = Screen.width-buttonSpace;
			float buttonWidth = new float();
			if(productWebURL != string.Empty){
				buttonWidth = gSkin.GetStyle("StandartButtonOneline").CalcSize(new GUIContent(LanguageManager.GetString("OnlineKaufen"))).x + 32*Screen.height/768;
				onlineButtonRect = new Rect(nextspace-buttonWidth, buttonSpace, buttonWidth, 32*Screen.height/768);
				nextspace = nextspace - buttonWidth - buttonSpace/2;
			}
			if(productInfos.designer_ID != 0){
				buttonWidth = gSkin.GetStyle("StandartButtonOneline").CalcSize(new GUIContent(LanguageManager.GetString("DesignerPortrait"))).x + 32*Screen.height/768;
				designerButtonRect = new Rect(nextspace-buttonWidth, buttonSpace, buttonWidth, 32*Screen.height/768);
				nextspace = nextspace - buttonWidth - buttonSpace/2;
			}
			if(hasAsset){
				// Until the model has loaded, the 3D button is sized for the "loading..." label;
				// the call from AssetLoaded resizes it for the real label.
				if(assetLoaded){
					buttonWidth = gSkin.GetStyle("StandartButtonOneline").CalcSize(new GUIContent(LanguageManager.GetString("show3d"))).x + 32*Screen.height/768;
					threeDButtonRect = new Rect(nextspace-buttonWidth, buttonSpace, buttonWidth, 32*Screen.height/768);
				} else {
					buttonWidth = gSkin.GetStyle("StandartButtonOneline").CalcSize(new GUIContent("loading...")).x + 32*Screen.height/768;
					threeDButtonRect = new Rect(nextspace-buttonWidth, buttonSpace, buttonWidth, 32*Screen.height/768);
				}
				nextspace = nextspace - buttonWidth - buttonSpace/2;
				// The square colour-wheel button sits just left of the 3D button, so it only gets
				// a position when there is an asset.
				colorWheelButtonRect = new Rect(nextspace-45*Screen.height/768, buttonSpace, 45*Screen.height/768, 32*Screen.height/768);
			}
		}

		// Every button rect passes through CalculateRectOverflow with the StandartButton overflow;
		// rects never assigned above stay at their default value.
		RectOffset buttonOverflow = gSkin.GetStyle("StandartButton").overflow;

		threeDButtonRect = CalculateRectOverflow ( threeDButtonRect, buttonOverflow );
		colorWheelButtonRect = CalculateRectOverflow( colorWheelButtonRect, buttonOverflow );
		designerButtonRect = CalculateRectOverflow( designerButtonRect, buttonOverflow);
		onlineButtonRect = CalculateRectOverflow( onlineButtonRect, buttonOverflow );
		visualizeButtonRect = CalculateRectOverflow( visualizeButtonRect, buttonOverflow );
	}

	/// <summary>
	/// Lays out the colour bar and one cell per colour of the first picker; every picker is assumed
	/// to offer at least as many colours. Tablets use one column on a 38 px pitch: with 4 colours
	/// at 768 px height, the bar is 172 px tall at y 298 and the first cell is at y 308.
	/// </summary>
	void CalculateColorRects(){
		if(DeviceProperties.isTablet){
			float barheight = 38*Screen.height/768 * picker[0].colors.Length + 20*Screen.height/768;
			colorBarRect = new Rect(-5*Screen.height/768, Screen.height/2-barheight/2, 60*Screen.height/768, barheight);
			colorPickerRect = new Rect[picker[0].colors.Length];
			RectOffset pickeroverflow = gSkin.GetStyle("ColorPicker").overflow;
			for(int i=0; i<picker[0].colors.Length; i++){

				colorPickerRect[i] = new Rect(11*Screen.height/768, Screen.height/2-barheight/2+10*Screen.height/768 + i*(38*Screen.height/768), 32*Screen.height/768, 32*Screen.height/768);
				colorPickerRect[i] = CalculateRectOverflow(colorPickerRect[i], pickeroverflow);

			}
		}else{
			float height = 70*Screen.height/640;
			// Phones use two columns on a 70 px pitch with ceil(n/2) rows. With 5 colours at 640
			// px height the bar is 240 px tall, and cell 3 lands at x 80, y 290.
			float barheight = height*Mathf.Ceil((float)picker[0].colors.Length/2f)+ 30*Screen.height/640;
			colorBarRect = new Rect(-5*Screen.height/640, Screen.height/2-barheight/2, 18*Screen.height/640+((picker[0].colors.Length > 1) ? 2*height : height), barheight);
			colorPickerRect = new Rect[picker[0].colors.Length];
			RectOffset pickeroverflow = gSkin.GetStyle("ColorPicker").overflow;
			for(int i=0; i<picker[0].colors.Length; i++){
				
				colorPickerRect[i] = new Rect(10*Screen.height/640+(i%2)*height, Screen.height/2-barheight/2+20*Screen.height/640+Mathf.Floor((float)i/2)*height, 62*Screen.height/640, 62*Screen.height/640);
				colorPickerRect[i] = CalculateRectOverflow(colorPickerRect[i], pickeroverflow);
				
			}
		}
	}

	/// <summary>
	/// Loads the record for ActiveObjects.product and builds the display text from the price line,
	/// the designer line and the description in the current language. French and Italian have their
	/// own fields, and every other language uses the German ones.
	/// </summary>
	void GetProductInformation(){

		// On a reload, the previous model parent and product data are released first.
		if(productInfos != null){
			Destroy(rotationParent);
			productInfos.Destroy();
		}

		productInfos = DatabaseManager.GetProductInformation(ActiveObjects.product);

		productText = "\n" + productInfos.product_price + "\n\n";
		productText = productText +  "Designer: "+productInfos.product_designer+ "\n\n";

		switch (LanguageManager.usedLanguage) {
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

		GUIStyle textStyle = gSkin.GetStyle("FontRegularBlack22");

		// The text is measured at the phone text width (half the screen minus a margin). The
		// result is stored as the scroll area's height with its offset at 0.
		float textheight = textStyle.CalcHeight(new GUIContent(productText), (float)(Screen.width/2-Screen.height/16));

		variableTextRect = new Rect(0,0,0,textheight);

		productInfos.LoadImage();

		if(productInfos.modell_path != string.Empty){
			hasAsset = true;
			assetLoaded = false;
		}else{
			hasAsset = false;
		}
		// A page already at y 0 has finished moving in, so the asset load starts at once;
		// otherwise it waits for the fade event.
		if(PageRect.y == 0){
			PageFaded(true, null);
		}else{
			OnPageFadingEnded+= new PageFadingEventHandler(PageFaded);
		}
	}

	/// <summary>
	/// Runs once per subscription: it detaches itself, and an active page then starts the asset
	/// load. The handler is attached before LoadAsset is called.
	/// </summary>
	void PageFaded(bool pageActive, GameObject sender){
		OnPageFadingEnded-= new PageFadingEventHandler(PageFaded);

		if(pageActive){
			productInfos.OnAssetLoaded+=new ProductObject.ContentLoadedEventHandler(AssetLoaded);
			productInfos.LoadAsset();
			show3dModell = false;
		}
		hasColors = false;
		showColors = false;
	}

	/// <summary>
	/// Completion handler for the asset load; it also detaches itself. SetUpRenderCamera replaces
	/// asset with its instantiated copy, so the ColorPickers are gathered from that copy.
	/// </summary>
	void AssetLoaded(bool isloaded){
		productInfos.OnAssetLoaded-=new ProductObject.ContentLoadedEventHandler(AssetLoaded);
		assetLoaded = isloaded;
		if(isloaded){
			asset = productInfos.FurnitureModell;
			// A second layout pass swaps the "loading..." button for the real 3D button and
			// positions the colour-wheel button.
			CalculateRects();
			SetUpRenderCamera();
			if(asset != null){
				picker = asset.GetComponentsInChildren<ColorPicker>();

				if(picker != null && picker.Length >0){
					hasColors = true;
					CalculateColorRects();
				}else{
					hasColors = false;
				}
			}
		}


	}

	/// <summary>
	/// Places a copy of the model 4 units in front of this object under a parent tilted to 330°,
	/// turns it by 150° about Y, and derives the zoom range from the mesh size. The camera stays
	/// off until the 3D view is opened.
	/// </summary>
	void SetUpRenderCamera(){

		camera.enabled = false;
		rotationParent = new GameObject("rotationParent");
		rotationParent.transform.position = Vector3.zero;

		rotationParent.transform.localEulerAngles = new Vector3(330,0, 0);

		asset = Instantiate(asset, Vector3.zero, Quaternion.Euler(0,180,0)) as GameObject;

		asset.transform.parent = rotationParent.transform;
		asset.transform.localEulerAngles = new Vector3(0,150, 0);
		VisualMarker v = new VisualMarker();
		Mesh m = v.GetCorrectMesh(asset.transform);

		if(m){
			// Lowering the parent by half the mesh height centres the model vertically in front of
			// the camera.
			rotationParent.transform.position = transform.position + Vector3.forward*4 + Vector3.down*(m.bounds.size.y/2);
			// With a largest mesh extent of 1.5, atan(0.5) gives 26.57°, which is within the 15–60
			// clamp. The code below then sets fovMax to 65 and the start view to 45.2°.
			fovMin = Mathf.Clamp(Mathf.Atan(Mathf.Max(m.bounds.size.y, m.bounds.size.x, m.bounds.size.z)/3)*Mathf.Rad2Deg,15,60);
		}else{
			rotationParent.transform.position = transform.position + Vector3.forward*4 + Vector3.down*(0);
			fovMin = 25;
		}

		// Zooming out is capped at 2.5 × the minimum field of view or 65°, whichever is smaller.
		// The view starts at 1.7 × the minimum, within that cap.
		fovMax = Mathf.Min(2.5f*fovMin,65);

		camera.fieldOfView = Mathf.Min(fovMin*1.7f, fovMax);
	}

	void Update () {

		// Nothing in the page reacts while its GUI is inactive, including the slideshow and the
		// colour-bar animation.
		if(!GuiActive){
			return;
		}

		if(animCounter < 1){
			animCounter += (1/animationTime)*Time.deltaTime;
		Debug.Log(animCounter);
			// The bar slides between x −5 (on screen) and a position further left by its own
			// width. When showColors is true it moves from the far position to −5, and otherwise
			// it moves back out. The cells follow the bar, with the second column offset by 70 px
			// on phones.
			float closedX = DeviceProperties.isTablet ? -5*Screen.height/768 : -5*Screen.height/640; 
			float openedX = DeviceProperties.isTablet ? -65*Screen.height/768 : -23*Screen.height/640 - ((picker[0].colors.Length > 1) ? 140*Screen.height/640 : 70*Screen.height/640);

			if(showColors){
				float posX =  Mathf.Lerp(openedX, closedX, animCounter);
				colorBarRect = new Rect(posX , colorBarRect.y, colorBarRect.width, colorBarRect.height);
				for(int i=0;i<colorPickerRect.Length;i++){
					colorPickerRect[i] = new Rect( DeviceProperties.isTablet ? posX+12*Screen.height/768 : posX+5*Screen.height/640 + (i%2)*(70*Screen.height/640) , colorPickerRect[i].y, colorPickerRect[i].width, colorPickerRect[i].height );
				}
			}else{
				float posX =  Mathf.Lerp(closedX, openedX, animCounter);
				colorBarRect = new Rect(posX , colorBarRect.y, colorBarRect.width, colorBarRect.height);
				for(int i=0;i<colorPickerRect.Length;i++){
					colorPickerRect[i] = new Rect( DeviceProperties.isTablet ? posX+12*Screen.height/768 : posX+5*Screen.height/640 + (i%2)*(70*Screen.height/640), colorPickerRect[i].y, colorPickerRect[i].width, colorPickerRect[i].height );
				}
			}
		}

		// Advances the slideshow every 3 seconds; with 3 pictures the index runs 0, 1, 2, 0.
		if(switchTime+3f < Time.time){
			switchTime = Time.time;
			SwitchimgCounter++;
			if(SwitchimgCounter >= productInfos.productImage.Length){
				SwitchimgCounter = 0;
			}
		}

		InputState currentState = InputState.None;
		Vector2 firstPos = Vector2.zero;
		Vector2 secondPos = Vector2.zero;

		AndroidBack();

		if(Input.touchCount > 0){
			// Touch y is flipped so that positions match GUI coordinates, whose origin is at the
			// top left.
			firstPos = new Vector2(Input.GetTouch(0).position.x, Screen.height - Input.GetTouch(0).position.y);
			
			switch(Input.GetTouch(0).phase){
			case TouchPhase.Began:
				currentState = InputState.Began;
				break;
			case TouchPhase.Moved:
				currentState = InputState.Active;
				break;
			case TouchPhase.Stationary:
				currentState = InputState.Active;
				break;
			case TouchPhase.Ended:
				currentState = InputState.Ended;
				break;
			case TouchPhase.Canceled:
				currentState = InputState.Ended;
				break;
			}
		}else{
			firstPos = Vector2.zero;
			currentState = InputState.None;
		}

		// Two-finger pinch, only in the 3D view. On the frame the second touch begins, the squared
		// distance and the current FOV are stored and the frame ends there. Afterwards FOV scales
		// with the squared distance ratio: from 40° at 100 px, spreading to 200 px gives 10°,
		// which is clamped to fovMin. Setting the state to None cancels any scroll or rotation.
		if(Input.touchCount > 1 && show3dModell){
			secondPos = new Vector2(Input.GetTouch(1).position.x, Screen.height - Input.GetTouch(1).position.y);
			if(Input.GetTouch(1).phase == TouchPhase.Began){
				Startdist = (secondPos-firstPos).sqrMagnitude;
				StartFOV = camera.fieldOfView;
				return;
			}else{
				float newFOV = StartFOV*Startdist/(secondPos-firstPos).sqrMagnitude;
				camera.fieldOfView = Mathf.Clamp(newFOV, fovMin,fovMax);
				currentState = InputState.None;
			}
		}

		switch(currentState){
		case InputState.Began:

			// A touch in the text box always records the start and stops any inertia, but it
			// scrolls only when the text is taller than the box.
			if(textRect.Contains(firstPos)){
				if(variableTextRect.height >textRect.height){
					dragActive = true;
					showSlider = true;
				}
				InputStartPos = firstPos;
				dragStart = variableTextRect.y;
				startFrame = Time.frameCount;
				dragSpeed = 0;
			}
			// While the model is shown, a touch inside the image area rotates it; the starting
			// rotations are captured so that each frame applies the total finger offset.
			if(show3dModell && imageRect.Contains(firstPos)){
				rotationModell = true;
				parentRotationStart = rotationParent.transform.eulerAngles;
				modelRotationStart = asset.transform.localRotation;
				InputStartPos = firstPos;
			}

			break;
		case InputState.Active:
			if(dragActive){
				// The text follows the finger: the start offset plus the vertical movement since
				// the touch began.
				variableTextRect = new Rect(variableTextRect.x, dragStart + firstPos.y - InputStartPos.y, variableTextRect.width, variableTextRect.height);
			}
			if(rotationModell){
				
				// Horizontal movement spins the model 1° per pixel about its up axis. Upward
				// movement raises the parent's tilt, which is kept between 270° and 359°.
				asset.transform.localRotation = modelRotationStart * Quaternion.AngleAxis((InputStartPos.x-firstPos.x),Vector3.up);
				rotationParent.transform.localRotation = Quaternion.Euler(new Vector3(Mathf.Clamp(parentRotationStart.x + (InputStartPos.y-firstPos.y),270,359),parentRotationStart.y,parentRotationStart.z));
			}
			break;
		case InputState.Ended:
			if(dragActive){
				// Release speed is the upward distance per frame averaged over the gesture; 120 px
				// over 10 frames gives 12.
				dragSpeed = (InputStartPos.y-firstPos.y)/(Time.frameCount-startFrame);
			}
			dragActive = false;
			rotationModell = false;
			break;
		case InputState.None:
			dragActive = false;
			rotationModell = false;
			break;
		}

		bool inertia = false;
		if(!dragActive){
			// Inertia keeps the text moving by dragSpeed and decays it by 0.98 each frame until it
			// falls to 0.1 or less.
			if(Mathf.Abs(dragSpeed) > 0.1f){
				print(dragSpeed);
				variableTextRect = new Rect(variableTextRect.x, variableTextRect.y-dragSpeed, variableTextRect.width, variableTextRect.height);
				dragSpeed = dragSpeed *0.98f;
				inertia = true;
			}

			// Overscroll past the top eases back to 0, keeping 93 % of (y − 1) each frame; the
			// extra pixel lets y actually reach 0 instead of approaching it forever.
			if(variableTextRect.y > 0){
				variableTextRect = new Rect(variableTextRect.x, Mathf.Lerp(variableTextRect.y-1, 0, 0.07f), variableTextRect.width, variableTextRect.height);
				dragSpeed = 0;
				inertia = true;
			}

			// Overscroll past the end (only for text taller than the box) eases toward the lowest
			// valid offset plus one pixel.
			if(variableTextRect.y < textRect.height - variableTextRect.height && variableTextRect.height > textRect.height){
				variableTextRect = new Rect(variableTextRect.x, Mathf.Lerp(variableTextRect.y, textRect.height- variableTextRect.height+1, 0.07f), variableTextRect.width, variableTextRect.height);
				dragSpeed = 0;
				inertia = true;
			}

			if(!inertia){
				showSlider = false;
			}
		}

		RecalcSliderRect();

	}

	/// <summary>
	/// Sizes and places the scroll thumb: its height is the visible fraction of the text, and it
	/// shrinks further while the text is overscrolled at either end, but never below the thumb
	/// width. For a 400 px box, 1000 px of text and offset −300, the thumb is 160 px tall and 120
	/// px below the top of the box.
	/// </summary>
	void RecalcSliderRect(){
		float sliderHeight = textRect.height/variableTextRect.height;
		
		sliderHeight = Mathf.Clamp((textRect.height-variableTextRect.y)/variableTextRect.height, 0, sliderHeight);
		sliderHeight = Mathf.Clamp((variableTextRect.y + variableTextRect.height)/variableTextRect.height, 0, sliderHeight);
		
		sliderHeight = sliderHeight * textRect.height;
		sliderHeight = Mathf.Max(sliderHeight, sliderRect.width);
		
		sliderRect = new Rect(sliderRect.x, 
		                      Mathf.Clamp(textRect.y+(-1f*variableTextRect.y)*textRect.height/variableTextRect.height, textRect.y, textRect.y+textRect.height-(sliderHeight)), 
		                      sliderRect.width, 
		                      sliderHeight);
	}

	/// <summary>
	/// Hides the 3D view and turns off the camera and the light when the page closes.
	/// </summary>
	protected override void OnPageClose() {
		Debug.Log("Start Fading out");

		show3dModell = false;

		if(camera){
			camera.enabled = false;
		}
		ownLight.enabled = false;
	}

	void OnGUI () {

		GUI.skin = gSkin;
		GUI.depth = gDepth;
		// In the 3D view only the right half gets the background, which leaves the left half
		// uncovered.
		if(show3dModell && GuiActive){
			GUI.DrawTexture(new Rect(PageRect.x+PageRect.width/2,PageRect.y,PageRect.width/2,PageRect.height), BackgroundColor, ScaleMode.StretchToFill);
		}else{
			GUI.DrawTexture(PageRect, BackgroundColor, ScaleMode.StretchToFill);
		}
		// Everything drawn below is relative to PageRect, so the content moves along with the page
		// while it fades.
		GUI.BeginGroup(PageRect);	
		DrawStandartPage();
		if(!show3dModell && productInfos.productImage[SwitchimgCounter] != null){
			GUI.DrawTexture(imageRect, productInfos.productImage[SwitchimgCounter], ScaleMode.ScaleToFit);
		}

		GUI.Label(titleRect, productTitle, "FontBoldBlack36");

		if(showSlider){
			GUI.DrawTexture(sliderRect, sliderTex);
		}

		// The nested group clips the text to textRect, and variableTextRect's negative y scrolls
		// it within the box.
		GUI.BeginGroup(textRect);
		GUI.Label(variableTextRect, productText, "FontRegularBlack22");
		GUI.EndGroup();

		Texture2D tex;
		if(show3dModell){
			tex = twoDLogo;
		}else{
			tex = threeDLogo;
		}
		if(productInfos.designer_ID != 0){
			// GUI.Button is evaluated first so that the button is always drawn; the click counts
			// only while the GUI is active, and it disables the GUI before switching pages.
			if(GUI.Button(designerButtonRect, new GUIContent(LanguageManager.GetString("DesignerPortrait"),designerLogo), "StandartButton")&& GuiActive){
				GuiActive = false;
				ActiveObjects.designer = productInfos.designer_ID;
				guiHandler.NewPage(GUIPageToOpen.DesignerInfo);
			}
		}
		if(productWebURL != string.Empty){
			if(GUI.Button(onlineButtonRect, new GUIContent(LanguageManager.GetString("OnlineKaufen"), onlineLogo), "StandartButton")&& GuiActive){
				EtceteraAndroid.showWebView(LanguageManager.GetString("lorrorixShop"), productWebURL);
			}
		}

		if(hasAsset){
			if(assetLoaded){
				// Toggling the 3D view switches the camera and the light with it, closes the
				// colour bar without animation, and raises the quality level when the view opens.
				if(GUI.Button(threeDButtonRect, new GUIContent(LanguageManager.GetString("show3d"), tex), "StandartButton")&& GuiActive){
					show3dModell = !show3dModell;
					camera.enabled = show3dModell;
					ownLight.enabled = show3dModell;
					showColors = false;

					if(show3dModell)
						QualityManager.SetQualityUp();
				}
			}else{
				GUI.color = new Color(1,1,1,0.8f);
				GUI.Box(threeDButtonRect, new GUIContent("loading...", tex), "StandartButton");
			}
		}

		if(show3dModell && hasColors){
			// This style is built anew on every OnGUI call; it shows only the wheel icon, centred.
			GUIStyle colorButtonStyle = new GUIStyle(gSkin.GetStyle("StandartButton"));
			colorButtonStyle.alignment = TextAnchor.MiddleCenter;
			colorButtonStyle.imagePosition = ImagePosition.ImageOnly;
			colorButtonStyle.padding = new RectOffset(8,8,23,9);
			if(GUI.Button(colorWheelButtonRect, colorWheelLogo, colorButtonStyle)){
				SwitchColorBar();
			}
		}


		// The bar is also drawn while an animation runs, so that it stays visible as it slides
		// out.
		if(showColors || animCounter < 1){
			GUI.color = new Color(1,1,1,0.8f);
			GUI.Box(colorBarRect, string.Empty, "ColorBar");
			for(int i=0; i<picker[0].colors.Length; i++){
				GUI.color = new Color(0.65f,0.65f,0.65f,1);
				GUI.Box(colorPickerRect[i],string.Empty, "ColorPicker");
				
				GUI.color = picker[0].colors[i];
				// Each colour button is inset by 1 px inside its grey frame. A click passes the
				// colour index from the first picker's list to every picker and then closes the
				// bar.
				Rect colorRect = new Rect( colorPickerRect[i].x+1, colorPickerRect[i].y+1, colorPickerRect[i].width-2,colorPickerRect[i].height-2);
				if( GUI.Button(colorRect,string.Empty, "ColorPicker")){
					for(int j=0;j<picker.Length;j++){
						picker[j].SetMaterial(i);
					}
					SwitchColorBar();
				}
			}
		}
		
		GUI.EndGroup();
	}


	/// <summary>
	/// Toggles the bar and restarts its slide animation, which Update advances.
	/// </summary>
	void SwitchColorBar(){
		showColors = !showColors;
		animCounter = 0;
	}

	/// <summary>
	/// Releases the product data, the instantiated model and its parent.
	/// </summary>
	void OnDestroy(){
		productInfos.Destroy();

		Destroy(asset);
		Destroy(rotationParent);
	}
}
