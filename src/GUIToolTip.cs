/*
 * Shows a floating product card for whichever object the drag manager highlights. On a highlight
 * event, UpdateToolTip reads the product id from the object's name and loads the product data. It
 * then builds the layout in Calrects, asks VisualMarker for a marker ring and starts FadeInfoField
 * to slide the card in, and SetMarkerValues later stores the finished marker. Each frame, Update
 * moves the card along with the marker on tablets, or handles dragging and flinging the tab on
 * phones; OnGUI draws the card, its buttons and its colour swatches. Un-highlighting fades the
 * card out, and DeactivateHightlightSettings then clears the state and carries out any pending
 * delete.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GUIToolTip : GUIPage
{
	public Texture2D markerBallTex;
	public Texture2D laschenTex;
	public Texture2D infoIcon;
	public Texture2D dublicateIcon;
	public Texture2D lockIcon;
	public Texture2D trashIcon;
	public Texture2D shopIcon;
	private static Component _DragInputHandler;
	/// <summary>
	/// Finds the scene's ObjectDraggerManagerMobile on first use and caches it in a static field
	/// shared by every tooltip. While none exists the cache stays null, so the scene is searched
	/// again on each access.
	/// </summary>
	public static Component DragInputHandler {
		get {
			if (_DragInputHandler != null) return _DragInputHandler;
			_DragInputHandler = (Component)FindObjectOfType(typeof(ObjectDraggerManagerMobile));
			return _DragInputHandler;
		}
	}
	/// <summary>
	/// Written only by SetLastActiveObject, which is subscribed to OnNewDraggerObject.
	/// </summary>
	public static Transform lastActiveObject;
	/// <summary>
	/// True from ActivateHightlightSettings until DeactivateHightlightSettings; Update and OnGUI do
	/// nothing while it is false.
	/// </summary>
	public static bool highlightBool;
	private VisualMarker markerMeshHandler;
	private GameObject marker;
	private Transform highlightTarget;
	private ProductObject productInformation;
	/// <summary>
	/// Both values come from the marker creation callback and are multiplied by the target's
	/// lossyScale.y wherever they are used.
	/// </summary>
	private float startSize;
	private Vector2 toolTipPos;
	private float objectheight;
	private bool isGroupped;
	private SnapScript snapScriptToUnlock;
	private ColorPicker colorScript;
	private Color[]colorList;
	/// <summary>
	/// Top-left of the phone card in GUI pixels. Vertical drags cap y at 0, so the card can be
	/// pushed up off screen but never below its resting place.
	/// </summary>
	private Vector2 iPhoneTooltipPos;
	/// <summary>
	/// A delete request is held here and carried out only after the fade-out, in
	/// DeactivateHightlightSettings.
	/// </summary>
	private bool deleteObject;
	//iPhone variables
	private bool lascheActive;
	private float toolTipHeight;
	/// <summary>
	/// Offset from the touch point to the card, so the card keeps the same position relative to the
	/// finger while dragged.
	/// </summary>
	private Vector2 inputLaschendelta;
	private Vector2 inputStartPosition;
	private float inputStartTime;
	private float slideSpeed;
	private bool sliding;
	/// <summary>
	/// Locked to one axis by the first Moved event of a drag and reset to Undeclared when a slide
	/// ends.
	/// </summary>
	private GUIMovementStyle moveStyle;
	//iPhone rects
	private Rect tooltipRect;
	private Rect laschenRect;
	private Rect interactiveLaschenRect;
	//GUI rects
	private Rect titleRect;
	private Rect priceRect;
	private Rect informationButtonRect;
	private Rect dublicateButtonRect;
	private Rect unlockButtonRect;
	private Rect deleteButtonRect;
	private Rect shopButtonRect;
	private Rect []colorButtonRects;
	
	void Start()
	{
		// OnEnable has subscribed already; each handler is taken off first so it runs once.
		ObjectDraggerManagerMobile.OnObjectHighlight-=UpdateToolTip;
		ObjectDraggerManagerMobile.OnObjectHighlight+=UpdateToolTip;
		ObjectDraggerManagerMobile.OnNewDraggerObject-=SetLastActiveObject;
		ObjectDraggerManagerMobile.OnNewDraggerObject+=SetLastActiveObject;
		
		markerMeshHandler=new VisualMarker();
		
		highlightBool=false;
		
		SetUpPage(false);
	}
	
	void Update () 
	{
		if (highlightBool&&GuiActive)
		{
			if (marker!=null)
			{
				// The marker is moved onto the target every frame, so it follows the object while
				// it is dragged.
				marker.transform.position=highlightTarget.position;
				marker.transform.transform.rotation=highlightTarget.rotation;
				// Offset upward by the marker height scaled by the target's y scale so the card
				// sits above the object, as in RecalculateScale.
				Vector3 tooltipPosition=Camera.main.WorldToScreenPoint(marker.transform.position+Vector3.up*objectheight*highlightTarget.lossyScale.y);
				
				// Screen space counts y from the bottom, but GUI space counts it from the top,
				// hence the flip.
				toolTipPos=new Vector2(tooltipPosition.x,Screen.height-tooltipPosition.y);
				
			}
			if(DeviceProperties.isTablet)
			{
				// Tablet card: centred over the anchor, 30 px above it and clamped to the screen,
				// leaving 50*Screen.height/768 px free at the bottom. Example on a 1024x768 screen
				// with a card 210 wide: an anchor x of 20 gives 20-105=-85, which is clamped to 1.
				tooltipRect=new Rect(Mathf.Clamp(toolTipPos.x-tooltipRect.width/2,1,Screen.width-tooltipRect.width),Mathf.Clamp(toolTipPos.y-tooltipRect.height-30,1,Screen.height-50*Screen.height/768-tooltipRect.height),tooltipRect.width,tooltipRect.height);
			}
			else
			{
				Vector2 iPhoneTouchPosition=Vector2.zero;
				if(Input.touchCount>0)
				{
					iPhoneTouchPosition=new Vector2(Input.GetTouch(0).position.x,Screen.height-Input.GetTouch(0).position.y);
				}
				//a new input was placed on the screen
				if(Input.touchCount>0)
				{
					if(Input.GetTouch(0).phase==TouchPhase.Began)
					{
						// Touch zone around the tab: a strip centred at card x+165, 50 px wider
						// than the tab on each side, reaching from 20 px above the tab's
						// bottom-aligned area to 30 px below it.
						Rect laschenTouchRect=new Rect(iPhoneTooltipPos.x+165-laschenTex.width/2-50,iPhoneTooltipPos.y+toolTipHeight-laschenTex.height-20,laschenTex.width+100,laschenTex.height+50);
						
						if(laschenTouchRect.Contains(iPhoneTouchPosition))
						{
							inputStartTime=Time.time;
							
							lascheActive=true;
							sliding=false;
							slideSpeed=0;
							
							inputStartPosition=iPhoneTouchPosition;
							// A touch that starts outside this zone leaves lascheActive false, so
							// the card ignores that gesture.
							inputLaschendelta=iPhoneTooltipPos-inputStartPosition;
						}
					}
				}
				//input still active an dframe finished => GUI repaint
				if(lascheActive&&Input.touchCount>0)
				{
					if(Input.GetTouch(0).phase==TouchPhase.Moved)
					{
						switch(moveStyle)
						{
							// The first move only decides the axis, by comparing the larger delta;
							// the card itself starts moving on the next Moved event.
							case GUIMovementStyle.Undeclared:
								Vector2 moveDelta=iPhoneTouchPosition-inputStartPosition;
								if(Mathf.Abs(moveDelta.x)>Mathf.Abs(moveDelta.y))
								{
									moveStyle=GUIMovementStyle.Horizontal;
								}
								else
								{
									moveStyle=GUIMovementStyle.Vertical;
								}
								break;
							case GUIMovementStyle.Horizontal:
								// Horizontal range runs from 180*Screen.height/640 up to the
								// resting x set in Calrects. Example at 1136x640: 180 to
								// 1136-10-380=746.
								iPhoneTooltipPos=new Vector2(Mathf.Clamp(iPhoneTouchPosition.x+inputLaschendelta.x,180*Screen.height/640,Screen.width-Screen.height/64-38*Screen.height/64),iPhoneTooltipPos.y);
								break;
							case GUIMovementStyle.Vertical:
								// The card may be pushed up, but y is capped at 0 so it never
								// moves below its resting top.
								iPhoneTooltipPos=new Vector2(iPhoneTooltipPos.x,Mathf.Min(iPhoneTouchPosition.y+inputLaschendelta.y,0));
								break;
						}
					}
				}
				//input has ended
				if(lascheActive&&Input.touchCount>0)
				{
					if(Input.GetTouch(0).phase==TouchPhase.Ended)
					{
						lascheActive=false;
						sliding=true;
						if(moveStyle==GUIMovementStyle.Vertical)
						{
							// Speed in pixels per second over the whole gesture. Only vertical
							// drags get one; a horizontal drag keeps the 0 set at Began, so its
							// slide ends on the next frame.
							slideSpeed=(iPhoneTouchPosition.y-inputStartPosition.y)/(Time.time-inputStartTime);
						}
					}
				}
				//if movestyle is vertical we need to slide a little after finishing input
				if(Input.touchCount==0&&sliding)
				{
					if(moveStyle==GUIMovementStyle.Vertical)
					{
						iPhoneTooltipPos=new Vector2(iPhoneTooltipPos.x,Mathf.Min(iPhoneTooltipPos.y+slideSpeed*Time.deltaTime,0));
					}
					// Each frame multiplies the speed by 1-20*deltaTime. At 30 fps that is about a
					// third per frame: 600 becomes 200, then 67, 22, 7.4 and 2.5, so the slide
					// stops after five frames.
					slideSpeed=slideSpeed-slideSpeed*Time.deltaTime*20;
					//the slide has ended => set boolean and resett values
					if(Mathf.Abs(slideSpeed)<5)
					{
						sliding=false;
						moveStyle=GUIMovementStyle.Undeclared;
						
						// If more than half the card height has been pushed above the screen, the
						// drag manager is asked to reset its highlight. Otherwise the card
						// animates back to y=0.
						if(iPhoneTooltipPos.y<-toolTipHeight/2)
						{
							DragInputHandler.SendMessage("ResettHighlight");
						}
						else
						{
							StartCoroutine("FadeInfoField",new FadeObject(iPhoneTooltipPos,new Vector2(iPhoneTooltipPos.x,0),true));
						}
					}
				}
				// On phones the rect follows iPhoneTooltipPos every frame and keeps the size
				// computed in Calrects.
				tooltipRect=new Rect(iPhoneTooltipPos.x,iPhoneTooltipPos.y,tooltipRect.width,tooltipRect.height);
			}
		}
	}
	
	void OnGUI()
	{
		GUI.skin=gSkin;
		GUI.depth=gDepth;
		
		// On tablets, Calrects leaves x at 0 and Update then clamps it to at least 1, so this
		// check skips drawing until the card has been positioned once.
		if (highlightBool&&productInformation!=null&&tooltipRect.x!=0)
		{
			//markerBall for isPad
			if(DeviceProperties.isTablet)
			{
				GUI.DrawTexture(new Rect(toolTipPos.x-markerBallTex.width/2,toolTipPos.y-markerBallTex.height-10,markerBallTex.width,markerBallTex.height),markerBallTex);
			}
			GUI.BeginGroup(tooltipRect);
			// The rect is registered again on every GUI pass, so the drag manager ignores touches
			// at the card's current position.
			SetIgnoreRect(tooltipRect);
			GUI.Box(new Rect(0,0,tooltipRect.width,tooltipRect.height),string.Empty,"TransparentRounded");
			
			GUI.Label(titleRect,productInformation.translatedProductHeader,"FontBoldWhite28");
			GUI.Label(priceRect,productInformation.product_price,"FontRegularWhite28");
			
			// The product id is stored in ActiveObjects.product for the info page to read, and
			// this page then stops taking input.
			if(GUI.Button(informationButtonRect,infoIcon,"ToolTip")&&GuiActive)
			{
				//open info page
				ActiveObjects.product=productInformation.ID_intern;
				guiHandler.NewPage(GUIPageToOpen.MinimalProductInfo);
				GuiActive=false;
			}
			if(GUI.Button(dublicateButtonRect,dublicateIcon,"ToolTip")&&GuiActive)
			{
				//copy object
				InstantiateManager.DublicateProduct(highlightTarget.gameObject);
			}
			if(isGroupped&&GUI.Button(unlockButtonRect,lockIcon,"ToolTip")&&GuiActive)
			{
				//unlock groupped object
				
			}
			if(GUI.Button(deleteButtonRect,trashIcon,"ToolTip")&&GuiActive)
			{
				// Deletion is deferred; the reset starts the fade-out, and
				// DeactivateHightlightSettings removes the object at the end of it.
				deleteObject=true;
				DragInputHandler.SendMessage("ResettHighlight");
			}
			// The shop button is shown only when the product has a translated URL.
			if(productInformation.translatedURL!=string.Empty&&GUI.Button(shopButtonRect,shopIcon,"ToolTip")&&GuiActive)
			{
				//open shop page
				EtceteraAndroid.showWebView("Shop",productInformation.translatedURL);
				// The web view is Android's; other players open the browser.
				if(Application.platform!=RuntimePlatform.Android)
					Application.OpenURL(productInformation.translatedURL);
			}
			
			//draw the laschen for iPhone
			if(!DeviceProperties.isTablet)
			{
				GUI.DrawTexture(laschenRect,laschenTex,ScaleMode.ScaleToFit);
			}
			
			// Each swatch is drawn as a white frame, followed by a button inset by 1 px and tinted
			// with colorList[i]. The same index i is passed to SetMaterial, so button order
			// matches the colour list.
			for(int i=colorButtonRects.Length-1;i>-1;i--)
			{
				GUI.color=Color.white;
				GUI.Box(colorButtonRects[i],string.Empty,"ColorPicker");
				GUI.color=colorList[i];
				if(GUI.Button(new Rect(colorButtonRects[i].x+1,colorButtonRects[i].y+1,colorButtonRects[i].width-2,colorButtonRects[i].height-2),string.Empty,"ColorPicker")&&GuiActive)
				{
					colorScript.SetMaterial(i);
				}
			}
			
			GUI.EndGroup();
		}
		
	}
	
	private int CountLineChanges(string stringToCheck)
	{
		int numLinechanges=0;
		string tmpString=stringToCheck;
		
		if(tmpString.Contains("\n"))
		{
			numLinechanges++;
			tmpString=tmpString.Replace("\n",string.Empty);
			numLinechanges+=CountLineChanges(tmpString);
		}
		
		return numLinechanges;
	}
	
	/// <summary>
	/// Lays out every rect in pixels scaled from a reference height: 640 on phones and 768 on
	/// tablets. It needs productInformation, colorList and isGroupped to be set first, which
	/// ActivateHightlightSettings does before calling it.
	/// </summary>
	private void Calrects()
	{
		//
		// iPhone version
		//
		if(!DeviceProperties.isTablet)
		{
			// calc tooltip size and rects because unity skin seems to have a bug
			
			float dynamicHeight=gSkin.GetStyle("FontRegularWhite28").CalcHeight(new GUIContent(productInformation.product_price),344*Screen.height/640);
			
			// Price text is wrapped to a 344-wide reference width; its height pushes the buttons
			// and swatches down. Example at height 640 with 7 colours: ceil(7/4)=2 rows, giving
			// 190+180=370 px plus the text height. Rows are capped at 3, which fits the 12-swatch
			// limit.
			toolTipHeight=(190f+90f*Mathf.Min(Mathf.Ceil(colorList.Length/4f),3))*Screen.height/640f+dynamicHeight;
			// The card is 380*h/640 wide and sits h/64 from the right edge. It starts 10 px above
			// the screen, with 10 px of extra height, so its top edge stays hidden.
			tooltipRect=new Rect(Screen.width-Screen.height/64-38*Screen.height/64,-10*1,380*Screen.height/640,toolTipHeight+10);
			iPhoneTooltipPos=new Vector2(tooltipRect.x,tooltipRect.y);
			laschenRect=new Rect(tooltipRect.width/2-50*Screen.height/640,tooltipRect.height-40*Screen.height/640,100*Screen.height/640,35*Screen.height/640);
			interactiveLaschenRect=new Rect(tooltipRect.x,tooltipRect.y+tooltipRect.height-45*Screen.height/640,tooltipRect.width,45*Screen.height/640);
			
			//1st row => first button, space and so on
			informationButtonRect=new Rect(25*Screen.height/640,80*Screen.height/640+dynamicHeight,6*Screen.height/64,6*Screen.height/64);
			// Buttons are 60 px at height 640 and spaced 90 px apart, all on the row of the
			// information button.
			dublicateButtonRect=new Rect(informationButtonRect.x+90*Screen.height/640,informationButtonRect.y,informationButtonRect.width,informationButtonRect.height);
			unlockButtonRect=new Rect(dublicateButtonRect.x+90*Screen.height/640,informationButtonRect.y,informationButtonRect.width,informationButtonRect.height);
			if(isGroupped)
			{
				deleteButtonRect=new Rect(unlockButtonRect.x+90*Screen.height/640,informationButtonRect.y,informationButtonRect.width,informationButtonRect.height);
			}
			else
			{
				// A card that is not grouped has no unlock button, so delete takes over its slot
				// and leaves no gap.
				deleteButtonRect=new Rect(dublicateButtonRect.x+90*Screen.height/640,informationButtonRect.y,informationButtonRect.width,informationButtonRect.height);
			}
			shopButtonRect=new Rect(deleteButtonRect.x+90*Screen.height/640,informationButtonRect.y,informationButtonRect.width,informationButtonRect.height);
			
			//aplly overflow of button style
			RectOffset overFlow=gSkin.GetStyle("ToolTip").overflow;
			Debug.Log(informationButtonRect);
			informationButtonRect=CalculateRectOverflow(informationButtonRect,overFlow);
			Debug.Log(informationButtonRect);
			dublicateButtonRect=CalculateRectOverflow(dublicateButtonRect,overFlow);
			unlockButtonRect=CalculateRectOverflow(unlockButtonRect,overFlow);
			deleteButtonRect=CalculateRectOverflow(deleteButtonRect,overFlow);
			shopButtonRect=CalculateRectOverflow(shopButtonRect,overFlow);
			
			//recalc the colors
			colorButtonRects=new Rect[Mathf.Min(colorList.Length,12)];
			overFlow=gSkin.GetStyle("ColorPicker").overflow;
			// At most 12 swatches are laid out, in a grid of 4 columns. Example at height 640: i=5
			// falls in column 1 and row 1 (integer i/4), giving x=25+90=115 and y=170+90 plus the
			// text height.
			for(int i=colorButtonRects.Length-1;i>-1;i--)
			{
				float x=25*Screen.height/640+i%4*90*Screen.height/640;
				float y=170*Screen.height/640+Mathf.Floor((float)(i/4))*90*Screen.height/640+dynamicHeight;
				colorButtonRects[i]=new Rect(x,y,6*Screen.height/64,6*Screen.height/64);
				colorButtonRects[i]=CalculateRectOverflow(colorButtonRects[i],overFlow);
			}
			
			//texts
			titleRect=new Rect(18*Screen.height/640,25*Screen.height/640,tooltipRect.width-36*Screen.height/640,20);
			priceRect=new Rect(18*Screen.height/640,58*Screen.height/640,tooltipRect.width-36*Screen.height/640,20);
		}
		
		//
		// ipad
		//
		else 
		{
			float dynamicHeight=gSkin.GetStyle("FontRegularWhite28").CalcHeight(new GUIContent(productInformation.product_price),186*Screen.height/768);
			
			// Tablets fit 5 swatches per row, and the row count is not capped. Example with 7
			// colours: 2 rows, giving (80+80)*h/768 plus the text height.
			toolTipHeight=(80f+40*Mathf.Ceil(colorList.Length/5f))*Screen.height/768f+dynamicHeight;
			// Position is left at 0,0 here; Update places the card over the marker.
			tooltipRect=new Rect(0,0,210*Screen.height/768,toolTipHeight);
			
			//1st row => first button, space and so on
			informationButtonRect=new Rect(10*Screen.height/768,35*Screen.height/768+dynamicHeight,30*Screen.height/768,30*Screen.height/768);
			dublicateButtonRect=new Rect(informationButtonRect.x+40*Screen.height/768,informationButtonRect.y,informationButtonRect.width,informationButtonRect.height);
			unlockButtonRect=new Rect(dublicateButtonRect.x+40*Screen.height/768,informationButtonRect.y,informationButtonRect.width,informationButtonRect.height);
			if(isGroupped)
			{
				deleteButtonRect=new Rect(unlockButtonRect.x+40*Screen.height/768,informationButtonRect.y,informationButtonRect.width,informationButtonRect.height);
			}
			else
			{
				deleteButtonRect=new Rect(dublicateButtonRect.x+40*Screen.height/768,informationButtonRect.y,informationButtonRect.width,informationButtonRect.height);
			}
			shopButtonRect=new Rect(deleteButtonRect.x+40*Screen.height/768,informationButtonRect.y,informationButtonRect.width,informationButtonRect.height);
			
			//aplly overflow of button style
			RectOffset overFlow=gSkin.GetStyle("ToolTip").overflow;
			Debug.Log(informationButtonRect);
			informationButtonRect=CalculateRectOverflow(informationButtonRect,overFlow);
			Debug.Log(informationButtonRect);
			dublicateButtonRect=CalculateRectOverflow(dublicateButtonRect,overFlow);
			unlockButtonRect=CalculateRectOverflow(unlockButtonRect,overFlow);
			deleteButtonRect=CalculateRectOverflow(deleteButtonRect,overFlow);
			shopButtonRect=CalculateRectOverflow(shopButtonRect,overFlow);
			
			//recalc the colors
			colorButtonRects=new Rect[Mathf.Min(colorList.Length,12)];
			overFlow=gSkin.GetStyle("ColorPicker").overflow;
			for(int i=colorButtonRects.Length-1;i>-1;i--)
			{
				// Tablet grid of 5 columns with a 40 px step between swatches.
				float x=10*Screen.height/768+i%5*40*Screen.height/768;
				float y=75*Screen.height/768+Mathf.Floor((float)(i/5))*40*Screen.height/768+dynamicHeight;
				colorButtonRects[i]=new Rect(x,y,30*Screen.height/768,30*Screen.height/768);
				colorButtonRects[i]=CalculateRectOverflow(colorButtonRects[i],overFlow);
			}
			
			titleRect=new Rect(12*Screen.height/768,10*Screen.height/768,tooltipRect.width-24*Screen.height/768,15*Screen.height/768);
			priceRect=new Rect(12*Screen.height/768,28*Screen.height/768,tooltipRect.width-24*Screen.height/768,15*Screen.height/768);
		}
	}
	
	public static void SetLastActiveObject(Transform getObject)
	{
		lastActiveObject=getObject;
	}
	
	public static void ResettHighlight()
	{
		
	}
	
	public void UpdateToolTip(bool isHighlighted,Transform targetObject)
	{
		if(isHighlighted)
		{	
			// Added once however often the highlight comes; DeactivateHightlightSettings removes it.
			ObjectDraggerManagerMobile.OnScaleSizeChanged-=RecalculateScale;
			ObjectDraggerManagerMobile.OnScaleSizeChanged+=RecalculateScale;
			
			// Highlighting the same target again returns here, after the scale handler has been
			// re-subscribed.
			if(highlightTarget==targetObject)
			{
				return;
			}
			
			// Product id is read from the object name before the first underscore; names without
			// one keep the previous product and target shown.
			if(!targetObject.name.Contains("_"))
			{
				return;
			}
			
			highlightTarget=targetObject;
			deleteObject=false;
			
			// For a name such as "123_chair", the text before the first underscore, "123", becomes
			// the product id. int.Parse throws if that text is not a number.
			string productID=highlightTarget.name.Substring(0,highlightTarget.name.IndexOf('_'));
			productInformation=DatabaseManager.GetProductInformation(int.Parse(productID));
			productInformation.CreateTranslation();
			
			ActivateHightlightSettings();
			
			// Slides the card in from one card height above the screen down to y=0, keeping the
			// current x.
			StartCoroutine("FadeInfoField",new FadeObject(new Vector2(tooltipRect.x,-toolTipHeight),new Vector2(tooltipRect.x,0),true));
			
			// The handler is subscribed before CreateMarker runs, so the callback is caught even
			// if it fires at once; SetMarkerValues unsubscribes itself.
			VisualMarker.OnMarkerCreationFinished+=SetMarkerValues;
			markerMeshHandler.CreateMarker(targetObject,marker);
		}
		else
		{
			if(highlightBool)
			{
				// Fades out from the current phone position to above the screen. With activate
				// false, FadeInfoField ends by calling DeactivateHightlightSettings.
				StartCoroutine("FadeInfoField",new FadeObject(iPhoneTooltipPos,new Vector2(tooltipRect.x,-toolTipHeight),false));
			}
		}
	}
	
	public void SetMarkerValues(GameObject getMarker,float getSize,float getHeight)
	{
		VisualMarker.OnMarkerCreationFinished-=SetMarkerValues;
		marker=getMarker;
		startSize=getSize;
		objectheight=getHeight;
		
		// The marker ring is sized to the target's y scale plus a 0.1 margin; RecalculateScale
		// repeats this on scale changes.
		markerMeshHandler.UpdateMarker(startSize*highlightTarget.lossyScale.y+0.1f,marker);
		marker.transform.position=highlightTarget.position;
		marker.transform.transform.rotation=highlightTarget.rotation;
		marker.active=true;
	}
	
	/// <summary>
	/// Steps the position in increments of 0.2 of the distance, about 0.033 s apart, then sets the
	/// end position exactly. Only iPhoneTooltipPos moves, so on tablets the fade only delays
	/// deactivation.
	/// </summary>
	private IEnumerator FadeInfoField(FadeObject fadeObj)
	{
		//fadein from outside of the screen
		float counter=0.0f;
		while(counter<1.0f)
		{
			iPhoneTooltipPos=Vector2.Lerp(fadeObj.fromPosition,fadeObj.toPosition,counter);		
			counter+=0.2f;
			yield return new WaitForSeconds(0.033f);
		}
		iPhoneTooltipPos=fadeObj.toPosition;
		
		//fadeout from inside the screen
		if(!fadeObj.activate)
		{
			DeactivateHightlightSettings();
		}
	}
	
	
	/// <summary>
	/// The order matters: colorList and isGroupped must be set before Calrects uses them for sizes
	/// and button slots.
	/// </summary>
	private void ActivateHightlightSettings()
	{
		highlightBool=true;
		moveStyle=GUIMovementStyle.Undeclared;
		
		colorScript=highlightTarget.GetComponent<ColorPicker>();
		if(colorScript!=null)
		{
			colorList=colorScript.GetColorList();
		}
		else
		{
			colorList=new Color[0];
			// With no ColorPicker the arrays are empty, so the card gets no swatch rows and
			// OnGUI's loop draws none.
			colorButtonRects=new Rect[0];
		}
		
		isGroupped=FindGroupParent(highlightTarget,out snapScriptToUnlock);
		
		//the GUI rects arent getting calculated correctly and seem to have a bug
		//maybe its a bug in unity gui skin or im to dumb to calculate rects
		//anyway its working like that
	
		Calrects();
	}
	
	/// <summary>
	/// Walks up the parent chain until it finds an object tagged as a group parent. It returns true
	/// with that object's SnapScript, or false with null once it passes the root.
	/// </summary>
	private bool FindGroupParent(Transform target,out SnapScript scriptToSearch)
	{
		if(target.gameObject.CompareTag(ObjectDraggerInfo.groupParentTag))
		{
			scriptToSearch=target.GetComponent<SnapScript>();
			return true;
		}
		else 
		{
			if(target.parent==null)
			{
				scriptToSearch=null;
				return false;
			}
			else
			{
				return FindGroupParent(target.parent,out scriptToSearch);
			}
		}
	}
	
	private void DeactivateHightlightSettings()
	{
		ObjectDraggerManagerMobile.OnScaleSizeChanged-=RecalculateScale;
		
		RemoveIgnoreRect();
		highlightBool=false;
		moveStyle=GUIMovementStyle.Undeclared;
		colorList=new Color[0];
		// No marker is made for a piece without a ring mesh (VisualMarker gives it size 0).
		if(marker!=null)
			marker.active=false;
		lascheActive=false;
		isGroupped=false;
		// The pending delete runs here, before highlightTarget is cleared, because it needs the
		// target's GameObject.
		if(deleteObject)
		{
			InstantiateManager.DeleteObject(highlightTarget.gameObject);
			deleteObject=false;
		}
		highlightTarget=null;
	}
	
	/// <summary>
	/// Called on OnScaleSizeChanged. It resizes the marker and recomputes the screen anchor the
	/// same way Update does.
	/// </summary>
	private void RecalculateScale()
	{
		if(highlightTarget!=null)
		{	
			markerMeshHandler.UpdateMarker(startSize*highlightTarget.lossyScale.y+0.1f,marker);
			Vector3 tooltipPosition=Camera.main.WorldToScreenPoint(marker.transform.position+Vector3.up*objectheight*highlightTarget.lossyScale.y);
			
			toolTipPos=new Vector2(tooltipPosition.x,Screen.height-tooltipPosition.y);		
		}
	}
	
	/// <summary>
	/// StopCoroutine by name works because FadeInfoField is always started by name.
	/// </summary>
	void OnDisable()
	{
		RemoveIgnoreRect();
		StopCoroutine("FadeInfoField");
		ObjectDraggerManagerMobile.OnObjectHighlight-=UpdateToolTip;
		ObjectDraggerManagerMobile.OnNewDraggerObject-=SetLastActiveObject;
	}
	
	void OnDestroy()
	{
		ObjectDraggerManagerMobile.OnObjectHighlight-=UpdateToolTip;
		ObjectDraggerManagerMobile.OnNewDraggerObject-=SetLastActiveObject;
	}
	
	/// <summary>
	/// The ignore rect is registered with whatever tooltipRect holds at this point.
	/// </summary>
	void OnEnable()
	{
		SetIgnoreRect(tooltipRect);
		ObjectDraggerManagerMobile.OnObjectHighlight+=UpdateToolTip;
		ObjectDraggerManagerMobile.OnNewDraggerObject+=SetLastActiveObject;
	}
	
	/// <summary>
	/// Always uses the key "tooltipRect", the same key RemoveIgnoreRect passes. If there is no drag
	/// manager, nothing happens.
	/// </summary>
	private void SetIgnoreRect(Rect toIgnore)
	{
		if(DragInputHandler!=null)
		{
			(DragInputHandler as ObjectDraggerManagerMobile).SetIgnoreRect("tooltipRect",toIgnore);
		}
	}
	private void RemoveIgnoreRect()
	{
		if(DragInputHandler!=null)
		{
			(DragInputHandler as ObjectDraggerManagerMobile).RemoveIgnoreRect("tooltipRect");
		}
	}
}
