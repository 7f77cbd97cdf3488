/*
 * Runs the overlay for the furniture scene. On phones a bottom row of four buttons opens the
 * catalogue, toggles the tooltip highlight, shows or hides the scale object and saves the scene.
 * On any device a keep-photo prompt appears after SaveManager reports a new picture. Start
 * registers the page with guiHandler along with every camera found, lays out the rects, then finds
 * the ObjectDraggerManagerMobile and passes it the four button rects. The scale toggle keeps the
 * active state of ScaleObject and inputManager.scaleDesicion in step.
 */
using UnityEngine;

public class GUIFurnitureMenu : GUIPage {
	
	public Texture2D productIcon;
	public Texture2D toolTipIcon;
	public Texture2D scalingIcon;
	public Texture2D saveIcon;
	
	public Vector2 Buttonsize = new Vector2(228 , 64);
	public int Buttondistance = 12;
	
	private bool tooltipOn;
	private bool scalingOn;
	
	public GameObject ScaleObject;
	
	private Rect CatalogueButtonRect;
	private Rect ToolTipButtonRect;
	private Rect ScalingButtonRect;
	private Rect SaveButtonRect;
	
	private Rect helpBoxRect;
	private Rect helpTitleRect;
	private Rect helpTextRect;
	//the two help buttons close and confirm
	private Rect helpHideButtonRect;
	private Rect helpConfirmButtonRect;
	
	
	private Rect descicionRect;
	private Rect keepButtonRect;
	private Rect takeNewPictureButtonRect;
	private bool deciceImageKeep;
	
	public Texture2D cameraIcon;
	
	private ObjectDraggerManagerMobile inputManager;
	
	void Start() {
		
		SetUpPage(false);
		
		// Phones start with the scale object hidden, which matches the initial false of scalingOn;
		// tablets leave it as the scene has it.
		if (!DeviceProperties.isTablet) ScaleObject.SetActiveRecursively(false);
		
		guiHandler.NewScene (GUIPageToOpen.FurnitureScene, gameObject, (Camera[])FindObjectsOfType(typeof(Camera)));
		
		
		//--------------------------------------------------------------------------------
		//		Setting up PageHandler
		//--------------------------------------------------------------------------------
		
		SetupPageHandlerButtons (false, true, true);
		
		//--------------------------------------------------------------------------------
		//		Calculating GUI Elements
		//--------------------------------------------------------------------------------
		
		SetRects ();
		
		// inputManager must be found before SetIgnoreRects calls into it, and SetRects must
		// already have run so the rects passed are final.
		inputManager = (ObjectDraggerManagerMobile)FindObjectOfType (typeof (ObjectDraggerManagerMobile));
		
		SetIgnoreRects ();
	}
	
	private void SetRects () {
		//-------------------------------Rects---------------------------------
		int border= 0;
		
		
		// Each new page starts with the keep-photo prompt undecided.
		deciceImageKeep = false;
		
		RectOffset rOffset = gSkin.GetStyle("StandartButton").overflow;
		
		if (!DeviceProperties.isTablet) {
			border = Screen.height/64;
			
			// Four equal buttons share the width with five border gaps: on a 1136x640 phone border
			// is 10 and each button is (1136 - 50)/4 = 271 wide and 64 high. Their tops are at y
			// 566 and, after integer division, their left edges at 10, 291, 573 and 854.
			CatalogueButtonRect = new Rect (border, Screen.height-border- Screen.height/10, (Screen.width-5*border)/4, Screen.height /10);
			ToolTipButtonRect = new Rect (2*border + (Screen.width-5*border)/4, Screen.height-border- Screen.height /10, (Screen.width-5*border)/4, Screen.height /10);
			ScalingButtonRect = new Rect (3*border + (Screen.width-5*border)/2, Screen.height-border- Screen.height /10, (Screen.width-5*border)/4, Screen.height /10);
			SaveButtonRect = new Rect (4*border +3*(Screen.width-5*border)/4, Screen.height-border- Screen.height /10, (Screen.width-5*border)/4, Screen.height /10);
			
			
			descicionRect = new Rect(Screen.width/2 - 255 * Screen.height/640, 200 * Screen.height/640, 490 * Screen.height/640, 160 * Screen.height/640);
			keepButtonRect = new Rect(descicionRect.x, 380 * Screen.height/640, 120 * Screen.height/640, 60 * Screen.height/640);
			// The take-new-picture button is right-aligned with the prompt box, while the Yes box
			// sits at its left edge.
			takeNewPictureButtonRect = new Rect(descicionRect.x + descicionRect.width - 350 * Screen.height/640, 380 * Screen.height/640, 350 * Screen.height/640, 60 * Screen.height/640);
			
			CatalogueButtonRect = CalculateRectOverflow (CatalogueButtonRect, rOffset);
			ToolTipButtonRect = CalculateRectOverflow (ToolTipButtonRect, rOffset);
			ScalingButtonRect = CalculateRectOverflow (ScalingButtonRect, rOffset);
			SaveButtonRect = CalculateRectOverflow (SaveButtonRect, rOffset);
		}else {
			
			descicionRect = new Rect(Screen.width/2 - 255/2 * Screen.height/768, 320 * Screen.height/768, 255 * Screen.height/768, 85 * Screen.height/768);
			keepButtonRect = new Rect(descicionRect.x, 410 * Screen.height/768, 60 * Screen.height/768, 30 * Screen.height/768);
			takeNewPictureButtonRect = new Rect(descicionRect.x + descicionRect.width - 180 * Screen.height/768, 410 * Screen.height/768, 180 * Screen.height/768, 30 * Screen.height/768);
		}
		
		descicionRect = CalculateRectOverflow (descicionRect, rOffset);
		
		// Each rect is adjusted by the overflow of the style it is drawn with: StandartButton for
		// the prompt box and StandartButtonCentered for the two small boxes.
		rOffset = gSkin.GetStyle("StandartButtonCentered").overflow;
	
		keepButtonRect = CalculateRectOverflow (keepButtonRect, rOffset);
		takeNewPictureButtonRect = CalculateRectOverflow (takeNewPictureButtonRect, rOffset);
	}
	
	void Update () {
		if (Input.GetMouseButtonUp(0) && !takeNewPictureButtonRect.Contains(new Vector2(Input.mousePosition.x, Screen.height - Input.mousePosition.y))) {
			// Any mouse or touch release but one on the take-new-picture button ends the keep-photo
			// prompt for the rest of this page's life, so a tap anywhere else counts as Yes.
			deciceImageKeep = true;
		}
	}
	
	void OnGUI () {
		
		GUI.skin = gSkin;
		GUI.depth = gDepth;
	
		DrawStandartPage ();
		
		if (!DeviceProperties.isTablet) {
			// GUI.Button is evaluated before the GuiActive test, so the buttons still draw and
			// take clicks but act only while the page is active; opening the catalogue makes the
			// page inactive.
			if (GUI.Button(CatalogueButtonRect, new GUIContent(LanguageManager.GetString("addProduct"), productIcon), "StandartButton") && GuiActive) {
				guiHandler.NewPage(GUIPageToOpen.VisualizeNavigation);
				GuiActive = false;
			}
			
			if (GUIToolTip.highlightBool) {
				if (GUI.Button(ToolTipButtonRect, new GUIContent(LanguageManager.GetString("hideTooltip"), toolTipIcon), "StandartButton") && GuiActive) {
					GUIToolTip.DragInputHandler.SendMessage("ResettHighlight");
				}
			}else {
				if (GUI.Button(ToolTipButtonRect, new GUIContent(LanguageManager.GetString("showTooltip"), toolTipIcon), "StandartButton") && GuiActive) {
					Transform targetTransform = GUIToolTip.lastActiveObject;
					
					// Falls back to the first object found with the furniture tag when there is no
					// last object or the last one is the scale object; with no such object nothing
					// is highlighted.
					if (targetTransform == null || targetTransform == ScaleObject.transform) {
						GameObject lastObject = GameObject.FindGameObjectWithTag(ObjectDraggerInfo.furnitureTag);
						targetTransform = (lastObject != null) ? lastObject.transform : null;
					}
					
					if (targetTransform != null) {
						GUIToolTip.DragInputHandler.SendMessage("SetHighlightTarget" , targetTransform );
					}
				}
			}
			
			if (scalingOn) {
				if (GUI.Button(ScalingButtonRect, new GUIContent(LanguageManager.GetString("hideScale"), scalingIcon), "StandartButton") && GuiActive) {
					scalingOn = false;
					ScaleObject.SetActiveRecursively(false);
					inputManager.scaleDesicion = false;
				}
			}else {
				if (GUI.Button(ScalingButtonRect, new GUIContent(LanguageManager.GetString("showScale"), scalingIcon), "StandartButton") && GuiActive) {
					scalingOn = true;
					ScaleObject.SetActiveRecursively(true);
					inputManager.scaleDesicion = true;
				}
			}
			
			if (GUI.Button(SaveButtonRect, new GUIContent(LanguageManager.GetString("saveImage"), saveIcon), "StandartButton") && GuiActive) {
				Debug.Log ("HitTheButton");
				
				SaveManager.SaveScene ();
			}
		}

		
		// This prompt is outside the phone-only block, so tablets show it too.
		if (SaveManager.isNewPicture && !deciceImageKeep) {
			GUI.Box(descicionRect, new GUIContent(LanguageManager.GetString("keepPhoto"), cameraIcon), "StandartButton");
			
			// Yes is a plain box with no click handling; the release check in Update closes the
			// prompt. Leaving the take-new-picture rect out of that check keeps this button drawn
			// long enough to fire.
			GUI.Box(keepButtonRect, LanguageManager.GetString("Yes"), "StandartButtonCentered");
			
			if (GUI.Button(takeNewPictureButtonRect, LanguageManager.GetString("takeNewPicture"), "StandartButtonCentered")) {
				guiHandler.NewPage(GUIPageToOpen.CameraScene);
			}
		}
		
		
	}
	
	private void SetIgnoreRects () {
		// The keys button0 to button3 name the four bottom buttons in order; on tablets SetRects
		// never assigns these rects, so they keep the default Rect.
		inputManager.SetIgnoreRect ("button0" , CatalogueButtonRect);
		inputManager.SetIgnoreRect ("button1" , ToolTipButtonRect);
		inputManager.SetIgnoreRect ("button2" , ScalingButtonRect);
		inputManager.SetIgnoreRect ("button3" , SaveButtonRect);
	}
	
}
