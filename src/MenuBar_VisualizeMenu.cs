/*
 * Draws the visualize mode's bottom menu bar with immediate-mode GUI. Start sizes every rect from
 * the screen, scaled against a 768-pixel reference height, and subscribes to page-count changes.
 * It also registers the bar rect with the drag manager so touches there are ignored. OnGUI draws
 * five toggles. Home, catalogue and save act only when switched from off to on, then stay on until
 * the next page-count change clears or resets them, while the tooltip and scale toggles mirror
 * state kept elsewhere.
 */
using UnityEngine;

/// <summary>
/// MenuBar is placed at bottom of the Screen. It's job is to allow the user to navigate the software
/// </summary>
public class MenuBar_VisualizeMenu : GUIPage
{
    public Texture2D black;
    public Texture2D white;
    public Texture2D homeIcon;
    public Texture2D visualizeIcon;

    public Texture2D tooltipIcon;
    public Texture2D scaleIcon;

    public Texture2D saveIcon;

    private Rect barRect;

    private Rect homeButtonRect;
    private Rect catalogueButtonRect;

    private Rect tooltipButtonRect;
    private Rect showscaleButtonRect;

    private Rect saveButtonRect;

    private Rect androidBarRect;

    /// <summary>
    /// Kept in step with ScaleObject's active state and the drag manager's scaleDesicion; starts
    /// false with the object hidden.
    /// </summary>
    private bool scalingOn;

    public GameObject ScaleObject;

    /////////////////////   Toggles   ///////////////
    private bool[] buttonToggle = new bool[5];

    private ObjectDraggerManagerMobile inputManager;

    /// <summary>
    /// Create all Bounds that will be used to draw the GUI
    /// </summary>
    void Start() {
        SetUpPage(false);
        // Must run before SetIgnoreRect: Rect is a struct, so the manager receives a copy of
        // barRect as it is at that moment.
        CreateRects();

        GUI_Handler.OnPageCounterChanged += new GUI_Handler.PageCounterEventHandler(CheckForOpenPages);

        // guiHandler is dereferenced in CheckForOpenPages and OnGUI, so a scene without a GUI_Handler
        // fails at the first page change or the first draw.
        guiHandler = Object.FindObjectOfType(typeof(GUI_Handler)) as GUI_Handler;

        // GameObject.Find only returns active objects, so ScaleObject has to be active in the
        // scene before it is hidden here.
        ScaleObject = GameObject.Find("ScaleObject");
        ScaleObject.SetActiveRecursively(false);
        scalingOn = false;
        inputManager = FindObjectOfType(typeof(ObjectDraggerManagerMobile)) as ObjectDraggerManagerMobile;

        inputManager.SetIgnoreRect("barRect", barRect);
    }

    /// <summary>
    /// Create all the rects.
    /// </summary>
    void CreateRects() {
        // Integer arithmetic: at 1080 pixels high the bar is 45 * 1080 / 768 = 63 pixels tall, at
        // 768 exactly 45.
        barRect = new Rect(0, Screen.height - 45 * Screen.height / 768, Screen.width, 45 * Screen.height / 768);

        // Splits the width, minus a left margin of width/51, into five equal slots. Each button is
        // centred at margin + (k + 0.5) * slotWidth. At 1280 wide the margin is 25 and slotWidth is
        // 251.
        int slotWidth = (Screen.width - Screen.width / 51) / 5;
        GUIStyle menuButtonStyle = gSkin.GetStyle("MenuBarButton");

        // Each button is its label width plus 37 scaled pixels, 35 scaled pixels high, with its
        // top 4 scaled pixels below the bar's top.
        float buttonWidth = (menuButtonStyle.CalcSize(new GUIContent(LanguageManager.GetString("home"))).x + 37 * Screen.height / 768);
        homeButtonRect = new Rect((Screen.width / 51 + 0.5f * slotWidth - (buttonWidth / 2)), Screen.height - 41 * Screen.height / 768, buttonWidth, 35 * Screen.height / 768);
        homeButtonRect = CalculateRectOverflow(homeButtonRect, menuButtonStyle.overflow);

        buttonWidth = (menuButtonStyle.CalcSize(new GUIContent(LanguageManager.GetString("addProduct"))).x + 37 * Screen.height / 768);
        catalogueButtonRect = new Rect(Screen.width / 51 + 1.5f * slotWidth - buttonWidth / 2, Screen.height - 41 * Screen.height / 768, buttonWidth, 35 * Screen.height / 768);
        catalogueButtonRect = CalculateRectOverflow(catalogueButtonRect, menuButtonStyle.overflow);

        buttonWidth = (menuButtonStyle.CalcSize(new GUIContent(LanguageManager.GetString("hideTooltip"))).x + 37 * Screen.height / 768);
        tooltipButtonRect = new Rect(Screen.width / 51 + 2.5f * slotWidth - buttonWidth / 2, Screen.height - 41 * Screen.height / 768, buttonWidth, 35 * Screen.height / 768);
        tooltipButtonRect = CalculateRectOverflow(tooltipButtonRect, menuButtonStyle.overflow);

        buttonWidth = (menuButtonStyle.CalcSize(new GUIContent(LanguageManager.GetString("hideScale"))).x + 37 * Screen.height / 768);
        showscaleButtonRect = new Rect(Screen.width / 51 + 3.5f * slotWidth - buttonWidth / 2, Screen.height - 41 * Screen.height / 768, buttonWidth, 35 * Screen.height / 768);
        showscaleButtonRect = CalculateRectOverflow(showscaleButtonRect, menuButtonStyle.overflow);

        buttonWidth = (menuButtonStyle.CalcSize(new GUIContent(LanguageManager.GetString("saveImage"))).x + 37 * Screen.height / 768);
        // The save button is placed from the right edge instead: at 1280 wide its centre is 1280 -
        // 25 - 125.5 = 1129.5, not the fifth slot centre of 25 + 4.5 * 251 = 1154.5.
        saveButtonRect = new Rect(Screen.width - Screen.width / 51 - 0.5f * slotWidth - buttonWidth / 2, Screen.height - 41 * Screen.height / 768, buttonWidth, 35 * Screen.height / 768);
        saveButtonRect = CalculateRectOverflow(saveButtonRect, menuButtonStyle.overflow);
        /////////////////////   Invisible Stuff   //////////////////
        androidBarRect = new Rect(0, Screen.height - 2, Screen.width, 2);
    }

    /// <summary>
    /// Change the Appearance of the Buttons if necessary
    /// </summary>
    void CheckForOpenPages(int counter) {
        // Only the flags tied to pages are reset; no open page sets home back to true, so a
        // latched home button clears on the next change.
        buttonToggle[0] = false;
        buttonToggle[1] = false;
        buttonToggle[4] = false;

        // Durchlaufen aller Offenen Pages
        for (int i = (guiHandler.openPages.Count - 1); i > -1; i--) {
            switch (guiHandler.openPages[i].pageId) {
                case GUIPageToOpen.VisualizeNavigation:
                    buttonToggle[1] = true;
                    break;
                case GUIPageToOpen.SceneInfo:
                    buttonToggle[4] = true;
                    break;
            }
        }
    }

    void OnDestroy() {
        // Removing a new delegate works because delegates compare equal by target and method, so
        // this detaches the handler added in Start.
        GUI_Handler.OnPageCounterChanged -= new GUI_Handler.PageCounterEventHandler(CheckForOpenPages);
    }

    /// <summary>
    /// Draw the Gui
    /// </summary>
    void OnGUI() {
        GUI.skin = gSkin;
        // A lower depth draws over GUI with a higher depth, keeping the bar above other pages.
        GUI.depth = -5;

        GUI.DrawTexture(barRect, black);

        bool lastToggle = buttonToggle[0];
        // Toggle returns the clicked state; acting only on an off-to-on change means clicking a
        // button that is already on does nothing, and it stays on.
        if (GUI.Toggle(homeButtonRect, buttonToggle[0], new GUIContent(LanguageManager.GetString("home"), homeIcon), "MenuBarButton") != lastToggle) {
            if (!lastToggle) {
                buttonToggle[0] = true;
                guiHandler.HomeWithSaveCheck();
            }
        }

        lastToggle = buttonToggle[1];

        if (GUI.Toggle(catalogueButtonRect, buttonToggle[1], new GUIContent(LanguageManager.GetString("addProduct"), visualizeIcon), "MenuBarButton") != lastToggle) {
            if (!lastToggle) {
                buttonToggle[1] = true;
                guiHandler.NewPage(GUIPageToOpen.VisualizeNavigation);
            }
        }

        lastToggle = GUIToolTip.highlightBool;

        if (GUIToolTip.highlightBool) {
            // highlightBool is not written here; the button shows whatever value it holds after
            // the drag input handler receives the message.
            if (GUI.Toggle(tooltipButtonRect, GUIToolTip.highlightBool, new GUIContent(LanguageManager.GetString("hideTooltip"), tooltipIcon), "MenuBarButton") != lastToggle) {
                GUIToolTip.DragInputHandler.SendMessage("ResettHighlight");
            }
        } else {
            if (GUI.Toggle(tooltipButtonRect, GUIToolTip.highlightBool, new GUIContent(LanguageManager.GetString("showTooltip"), tooltipIcon), "MenuBarButton") != lastToggle) {
                Transform newHighlightTarget = GUIToolTip.lastActiveObject;

                // Without a last active object, or when it was the scale object, an object tagged
                // as furniture is highlighted instead; if there is none, no message goes out.
                if (newHighlightTarget == null || newHighlightTarget.gameObject.name == "ScaleObject") {
                    GameObject furniture = GameObject.FindGameObjectWithTag(ObjectDraggerInfo.furnitureTag);
                    newHighlightTarget = furniture != null ? furniture.transform : null;
                }

                if (newHighlightTarget != null)
                    GUIToolTip.DragInputHandler.SendMessage("SetHighlightTarget", newHighlightTarget);
            }
        }

        lastToggle = scalingOn;

        if (scalingOn) {
            // Each click flips scalingOn, the scale object's visibility and the drag manager's
            // scaleDesicion together.
            if (GUI.Toggle(showscaleButtonRect, scalingOn, new GUIContent(LanguageManager.GetString("hideScale"), scaleIcon), "MenuBarButton") != lastToggle) {
                inputManager.scaleDesicion = false;
                ScaleObject.SetActiveRecursively(false);
                scalingOn = false;
            }
        } else {
            if (GUI.Toggle(showscaleButtonRect, scalingOn, new GUIContent(LanguageManager.GetString("showScale"), scaleIcon), "MenuBarButton") != lastToggle) {
                inputManager.scaleDesicion = true;
                ScaleObject.SetActiveRecursively(true);
                scalingOn = true;
            }
        }

        lastToggle = buttonToggle[4];

        if (GUI.Toggle(saveButtonRect, buttonToggle[4], new GUIContent(LanguageManager.GetString("saveImage"), saveIcon), "MenuBarButton") != lastToggle) {
            if (!lastToggle) {
                buttonToggle[4] = true;
                // The save flag stays set after saving until a page-count change; an open
                // SceneInfo page also holds it on.
                SaveManager.SaveScene();
            }
        }
        //////////////////////  Invisible Stuff   /////////////
        GUI.DrawTexture(androidBarRect, white);
    }
}
