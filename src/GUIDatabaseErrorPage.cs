/*
 * Shows a modal database-error notice, then removes every other GameObject and reloads the first
 * scene once 3 seconds have passed. Start records the time and Update compares against it each
 * frame. OnGUI draws a full-page click catcher, a translucent white veil and the message box.
 */
using UnityEngine;

public class GUIDatabaseErrorPage : GUIPage {
	
	public Texture2D transparentWhite;
	
	private Rect helpBoxRect;
	private Rect helpTitleRect;
	private Rect helpTextRect;
	private string helpString;
	
	private float resettTime;
	
	void Start () {    
		SetUpPage(false);
		_isPopup = true;
		
		CalculateRects ();
		SetupPageHandlerButtons (false, false, false);
		
		resettTime = Time.time;
	}
	
	void Update () {
		if (Time.time - 3 > resettTime) {
			Restart ();
		}
	}
	
	private void Restart () {
		//Destroy all DontDestroyOnLoad elements
		GameObject[] gos = FindObjectsOfType(typeof(GameObject)) as GameObject[];
    	// Everything except this page's own object is destroyed, including objects kept across
    	// scene loads, before scene index 0 is loaded.
    	for (var i = 0; i < gos.Length; i++) {
       	    if (gos[i] != gameObject) {
    	        DestroyImmediate (gos[i], true);
	        }
    	}
			
		//Load Menu Level
		Application.LoadLevel (0);			
	}
	
	private void CalculateRects () {
		float border;
		
		if (DeviceProperties.isTablet) {
			border = 10 * Screen.height / 768;
			
			helpBoxRect = new Rect(Screen.width/2 - (270 * Screen.height/768), 200 * Screen.height/768, 540 * Screen.height/768, 250 * Screen.height/768);
			helpTitleRect = new Rect(helpBoxRect.x + 2*border, helpBoxRect.y + 2*border, helpBoxRect.width - 4*border, border);
			helpTextRect = new Rect(helpBoxRect.x + 2*border, helpTitleRect.y + helpTitleRect.height + 2*border, helpBoxRect.width - 4*border, 165*Screen.height/768);
		}else {
			border = 20 * Screen.height / 640;
			
			// The phone box is 800/640 of the screen height wide and starts 400/640 left of the
			// centre, so on a 1136x640 screen it spans x 168 to 968.
			helpBoxRect = new Rect(Screen.width/2 - (400 * Screen.height/640), 120 * Screen.height/640, 800 * Screen.height/640, 400 * Screen.height/640);
			helpTitleRect = new Rect(helpBoxRect.x + border, helpBoxRect.y + border, helpBoxRect.width - 2*border, border);
			helpTextRect = new Rect(helpBoxRect.x + border, helpBoxRect.y + 3*border, helpBoxRect.width - 2*border, 165*Screen.height/768);
		}
		
		RectOffset rOffset = gSkin.GetStyle("StandartButton").overflow;
		
		helpBoxRect = CalculateRectOverflow (helpBoxRect, rOffset);
	}
	
	void OnGUI() {
		
		GUI.skin = gSkin;
		// A depth of -5 draws this popup above GUI that uses higher depth values.
		GUI.depth = -5;
	
		DrawStandartPage ();
		
		// An empty full-page button catches taps behind the popup and sends them to Backwards.
		if (GUI.Button(PageRect , string.Empty)) {
			Backwards();
		}
		
		GUI.DrawTexture(new Rect(0,0,Screen.width, Screen.height), transparentWhite);
		
		GUI.Box(helpBoxRect, string.Empty , "StandartButton");
		
		GUI.Label(helpTitleRect,"Database Error", "FontBoldWhite36");
		
		GUI.Label(helpTextRect,"This Application encountered a Problem, and will restart in a few seconds.\nApologies from the Developer", "FontRegularWhite28");
	}
}
