using UnityEngine;
using System.Collections;

/// <summary>
/// Base gui class.
/// contains basic variables for GUI Management and components which are needed in all view classes.
/// 
/// default pages variables are GuiActive , showhelp , androidkeyblocker and some standard values like skin etc. 
/// </summary>
public class GUIPage : MonoBehaviour
{

	public Texture2D BackgroundColor;
	public Texture2D HomeIcon;
	public Texture2D HelpIcon;
	
	
	//all Page need this variables
	protected GUISkin gSkin;
	protected bool GuiActive;
	protected int gDepth;
	protected GUI_Handler guiHandler;
	
	private bool pageFading;
	private float fadeSpeed = 0.05f;
	
	private float fadePosition;
	
	protected Rect BackwardsRect = new Rect(0,0,0,0), HomeRect= new Rect(0,0,0,0), HelpRect = new Rect(0,0,0,0), PageRect;
	
	protected bool androidKeyLock, showHelp;
	protected bool _isPopup;
	
    public delegate void PageFadingEventHandler(bool pageActive, GameObject sender);

    public static event PageFadingEventHandler OnPageFadingEnded;

	public bool isPopup
	{
		get {return _isPopup;}
	}
	
	
	/// <summary>
	/// Sets up the page.
	/// </summary>
	/// <param name='fading'>
	/// should be true if we always open and close page with fade in (start/destroy scenario) 
	/// </param>
	protected void SetUpPage(bool fading)
	{
		pageFading = fading;
		
		gDepth = 0;
		
		// Tablets reserve a 45-pixel bar (scaled to a 768-pixel-high screen) at the bottom; the
		// page starts one screen height above the view so the fade can slide it down.
		if (DeviceProperties.isTablet)
			PageRect = new Rect(0,-Screen.height,Screen.width,Screen.height-45*Screen.height/768);
		else
			PageRect = new Rect(0,-Screen.height,Screen.width,Screen.height);
		
		// Without fading the page is placed on screen and enabled at once; with fading, input
		// stays disabled until the fade coroutine ends.
		if (fading)
			FadeIn();
		else
		{
			GuiActive = true;
			PageRect = new Rect(0,0,Screen.width,Screen.height-45*Screen.height/768);
		}
		
		// The handler and skin must be fetched before the button setup below, which reads styles
		// from gSkin.
		guiHandler = FindObjectOfType(typeof(GUI_Handler)) as GUI_Handler;
		gSkin = GUI_Handler.usedGUISkin;
		
		this.SetupPageHandlerButtons(true, false, false);
	}
	
	
	/// <summary>
	/// positions the standart back / home / help buttons at render time and calc their clickable areas
	/// </summary>
	/// <param name='hasBackButton'>
	/// adds a backbutton to the page, default is true
	/// </param>
	/// <param name='hasHomeButton'>
	/// adds a home button to the page, default is false
	/// </param>
	/// <param name='hasHelpButton'>
	/// adds a help button to the page, default is false
	/// </param>
	protected void SetupPageHandlerButtons(bool hasBackButton, bool hasHomeButton, bool hasHelpButton)
	{
		float standardOffset = 0;
		
		if (DeviceProperties.isTablet)
		{
			HomeRect.width = 0;
			
			// Tablet sizes are authored for a 768-pixel-high screen; at a height of 1536 the
			// offset becomes 40.
			float offset = 20*Screen.height/768;
			if (hasBackButton)
			{
				BackwardsRect = new Rect(offset,offset,68*Screen.height/768, 32*Screen.height/768);
				// Each rect is shrunk by the style's overflow so that drawing with that overflow
				// fills the intended area.
				BackwardsRect = CalculateRectOverflow(BackwardsRect, gSkin.GetStyle("Backwards").overflow);
			}
			else
				BackwardsRect.width = 0;
			
			if (hasHelpButton)
			{
				
				float helpPos = offset;
				// The help button follows the back button with half an offset of gap; on tablets
				// there is never a home button.
				if (hasBackButton)
					helpPos = BackwardsRect.x + BackwardsRect.width + offset/2;
				
				HelpRect = new Rect(helpPos, offset,64*Screen.height/768,32*Screen.height/768);
				HelpRect = CalculateRectOverflow(HelpRect, gSkin.GetStyle("StandartButtonCentered").overflow);
			}
			else
				HelpRect.width = 0;
		}
		else
		{
			standardOffset = Screen.height/64;
			if (hasBackButton)
			{
				BackwardsRect = new Rect(standardOffset,standardOffset,Screen.height/5.5f, 60*Screen.height/640);
				BackwardsRect = CalculateRectOverflow(BackwardsRect, gSkin.GetStyle("Backwards").overflow);
			}
			else
				BackwardsRect.width = 0;
			
			if (hasHomeButton)
			{
				HomeRect = new Rect(BackwardsRect.x + BackwardsRect.width +  standardOffset,standardOffset,Screen.height/10, 60*Screen.height/640);
				HomeRect = CalculateRectOverflow(HomeRect, gSkin.GetStyle("StandartButton").overflow);
			}
			else
				HomeRect.width = 0;
			
			if (hasHelpButton)
			{
				
				float helpPos = standardOffset;
				if (hasBackButton)
					helpPos = BackwardsRect.x + BackwardsRect.width + standardOffset;
				
				if (hasHomeButton)
					helpPos = HomeRect.x + HomeRect.width +  standardOffset;
				
				HelpRect = new Rect(helpPos, standardOffset,Screen.height/10,60*Screen.height/640);
				HelpRect = CalculateRectOverflow(HelpRect, gSkin.GetStyle("StandartButtonCentered").overflow);
			}
			else
				HelpRect.width = 0;
		}
	}
	
	/// <summary>
	/// renders back/ home/ help buttons and handles buttonpress
	/// </summary>
	protected void DrawStandartPage()
	{
		// A width of zero means "no button", so disabled buttons are neither drawn nor clickable.
		if ( BackwardsRect.width != 0 && GUI.Button(BackwardsRect, LanguageManager.GetString("back"), "Backwards" ))
		{
			if (GuiActive)
				Backwards();
		}
			
		
		if (HomeRect.width != 0 && GUI.Button(HomeRect, HomeIcon, "StandartButtonCentered"))
		{
			if (GuiActive)
				Home();
		}
		
		if (DeviceProperties.isTablet)
		{
			if (HelpRect.width != 0 && GUI.Button(HelpRect, new GUIContent(LanguageManager.GetString("help"),HelpIcon), "StandartButtonCentered"))
			{
				if (GuiActive)
				{
					guiHandler.NewPage(GUIPageToOpen.HelpPage);
					showHelp = !showHelp;
				}
			}
		}
		else
		{
			if (HelpRect.width != 0 && GUI.Button(HelpRect, HelpIcon, "StandartButtonCentered"))
			{
				if (GuiActive)
				{
					guiHandler.NewPage(GUIPageToOpen.HelpPage);
					showHelp = !showHelp;
				}
			}
		}
	}
	
	public virtual void ResetPage()
	{
	
	}

	/// <summary>
	/// /handles backbutton , home button, help button  event responses
	/// </summary>
	protected void Backwards()
	{
		// Locks the device back key so a second press cannot trigger another Backwards while this
		// page closes.
		androidKeyLock = true;
		
		guiHandler.Backwards();
		GuiActive = false;
	}
	
	protected void Home()
	{
		guiHandler.HomeWithSaveCheck();
		GuiActive = false;
	}
	
	protected virtual void OnPageClose()
	{
		
	}
	
	protected Rect CalculateRectOverflow(Rect rectToEdit, RectOffset Overflow)
	{
		// Example: a rect of (10,10,100,40) with overflow left 2, right 3, top 1, bottom 1 becomes
		// (12,11,95,38).
		rectToEdit = new Rect(rectToEdit.x + Overflow.left, rectToEdit.y + Overflow.top, rectToEdit.width - Overflow.left - Overflow.right, rectToEdit.height - Overflow.top - Overflow.bottom);
		return rectToEdit;
	}
	
	
	
	/// <summary>
	/// /handles back and menu key on device
	/// </summary>
	protected void AndroidBack()
	{
		// Escape is the device back key and Menu goes home; both are ignored once androidKeyLock
		// is set.
		if (Input.GetKeyUp(KeyCode.Escape) && !androidKeyLock)
		{
			androidKeyLock = true;
			guiHandler.Backwards();
		}
		else if (Input.GetKeyUp(KeyCode.Menu) && !androidKeyLock)
		{
			androidKeyLock = true;
			guiHandler.HomeWithSaveCheck();
		}
	}
	
	public virtual void GUIActivate(int level)
	{
		gDepth = level;
		GuiActive = true;
	}
	
	public virtual void GUIDeaktivate(int level)
	{
		gDepth = level;
		GuiActive = false;
	}
	
	public void FadeIn()
	{
		// The fade starts two screen heights away, so the first frames happen off screen.
		fadePosition = 2*Screen.height;
		
		StopCoroutine("FadePageRect");
		StartCoroutine("FadePageRect",0);
	}
	
	public void FadeOut()
	{
		// Listeners are dropped before the fade-out so the closing page no longer reacts to
		// events.
		OnPageClose();
		
		UnregisterListeners();
		
		if (pageFading)
		{
			StopCoroutine("FadePageRect");
			StartCoroutine("FadePageRect",2*Screen.height);
		}
		else if (OnPageFadingEnded != null)
			OnPageFadingEnded(false, gameObject);
	}
	
	void OnDestroy()
	{
		StopCoroutine("FadePageRect");
		UnregisterListeners();
	}
	
	IEnumerator FadePageRect(float toPosition)
	{
		
		// With a step of 0.05 every 0.033 s the slide takes about 20 steps, roughly 0.66 s after
		// the 0.2 s delay.
		yield return new WaitForSeconds(0.2f);
		float counter = 0;
		
		while (counter < 1)
		{
			PageRect = new Rect(0, Mathf.Lerp(fadePosition, toPosition, counter),PageRect.width,PageRect.height);
			counter += fadeSpeed;
			yield return new WaitForSeconds(0.033f);
		}
		
		// The final position is set exactly because counter stops short of 1 and Lerp never
		// reaches the target.
		fadePosition = toPosition;
		PageRect = new Rect(0, fadePosition,PageRect.width,PageRect.height);
		
		GuiActive = true;
		
		// A final offset of at least one screen height counts as off screen, so false is reported;
		// otherwise true.
		bool pageActive = fadePosition >= Screen.height ? false : true;
		
		if (OnPageFadingEnded != null)
			 OnPageFadingEnded(pageActive, gameObject);
	}

	/// <summary>
	/// Override this method to automatically unregister all listeners from events.
	/// </summary>
	protected virtual void UnregisterListeners()
	{
	}
}
