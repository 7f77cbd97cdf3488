/*
 * Shows the photo album browser as a stack of scrolling button lists. The newest list is at index
 * 0 at level 1, and older lists are pushed to deeper, smaller levels. Start builds the first list
 * from the album navigation and subscribes to the static list and button events. Tapping an album
 * pushes a new list, tapping a dimmed list slides the stack back, and lists animated to level 0
 * are removed through RemoveList. Thumbnails load in a coroutine into the same array handed to
 * each list.
 */
using System;
using System.Collections;
using UnityEngine;

public class GUIAlbumSelection : GUIPage 
{
	private Rect deleteButtonRect;
	private Rect takePictureRect;
	private Rect downloadsceneRect;

	public Texture2D trashIcon;
	public Texture2D cameraIcon;
	public Texture2D downloadIcon;

    public Texture2D transparentWhite;

	/// <summary>
	/// Index 0 is the newest, frontmost list.
	/// </summary>
	private System.Collections.Generic.List<AlbumEyeScopeList> eyeScopeListen = new System.Collections.Generic.List<AlbumEyeScopeList>();

    #region unity functions

    private void Start()
	{
        SetUpPage(true);

        if (!DeviceProperties.isTablet)
        {
            SetupPageHandlerButtons(true, true, true);
        }
        else
        {
            SetupPageHandlerButtons(false, false, true);
        }

        CalculateRects();

		SaveScenePoint[] albumList = SaveManager.GetAlbumNavigation();

        StartCoroutine(LoadSceneImages(albumList));

		eyeScopeListen.Add(new AlbumEyeScopeList(albumList, CreateListPostions()));
		// The first list starts directly at the interactive level with no animation.
		eyeScopeListen[0].SetToLevel(1);

        NavigationButton.OnButtonClicked += NavigationButtonClicked;
        AlbumEyeScopeList.OnReactivateList += ListLevelDown;
        AlbumEyeScopeList.OnListDelete += RemoveList;
        
    }

    /// <summary>
    /// With two or more lists, sends the second back to level 1 and the newest to level 0, which
    /// deletes it when its animation ends; lists at index 2 and beyond keep their levels.
    /// </summary>
    public override void ResetPage()
    {
        if (eyeScopeListen.Count > 1)
        {
            eyeScopeListen[1].AnimatedLevelChange(1);
            eyeScopeListen[0].AnimatedLevelChange(0);
        }
    }

	private void OnDestroy()
	{
		for(int i = eyeScopeListen.Count - 1; i > -1; i--)
		{
			eyeScopeListen[i].Destroy();
		}

        // The events are static, so without unsubscribing they would keep calling this page after
        // it is destroyed.
        UnregisterListeners();
	}

    protected override void UnregisterListeners()
    {
        NavigationButton.OnButtonClicked -= NavigationButtonClicked;
        AlbumEyeScopeList.OnReactivateList -= ListLevelDown;
        AlbumEyeScopeList.OnListDelete -= RemoveList;
    }

	private void Update()
	{
		if(!GuiActive)
			return;

		AndroidBack();

		// Going from the end down means a removal at the current index does not shift the entries
		// still to be visited.
		for(int i = eyeScopeListen.Count - 1; i > -1; i--)
		{
			eyeScopeListen[i].doUpdate();
		}
	}

	private void OnGUI()
	{
		GUI.skin = gSkin;
		GUI.depth = gDepth;

        GUI.DrawTexture(PageRect, BackgroundColor);
		GUI.BeginGroup(PageRect);

		if(DeviceProperties.hasCamera)
		{
			if(GUI.Button(takePictureRect, new GUIContent(LanguageManager.GetString("takeNewPicture"), cameraIcon), "StandartButton")) 
			{
				if(GuiActive)
					guiHandler.NewPage(GUIPageToOpen.CameraScene);
			}
		}

		// Index 0 is drawn last, so the newest list appears on top.
		for(int i = eyeScopeListen.Count - 1; i > -1; i--)
		{
			eyeScopeListen[i].doGUI();
		}

        DrawStandartPage();

		GUI.EndGroup();
	}
    #endregion

    #region help functions

    /// <summary>
    /// Returns three levels indexed by level number. Mobile sizes use a unit of (H - 95H/640 - 10 *
    /// border) / 7 in integer arithmetic: at H = 640 the border is 10 and the unit is 445 / 7 = 63,
    /// giving level 1 a height of 252 at y 346, level 2 a height of 126 at y 188, and level 0 a
    /// height of 504 at y 640, the bottom edge of the screen.
    /// </summary>
    private ListPosition[] CreateListPostions()
    {
        ListPosition[] buttonList = new ListPosition[3];

        int buttonBoarder;

        //Set ListPosition for Tablet
        if(DeviceProperties.isTablet)
        {
            // Tablet values are scaled from a 768-pixel-high reference screen; at that height
            // level 0 sits at y 728 with height 438, and each level's border is 30.
            buttonBoarder = 10 * Screen.height / 768;

            buttonList[0] = new ListPosition(0, 728 * Screen.height / 768, 438 * Screen.height / 768, 3 * buttonBoarder);
            buttonList[1] = new ListPosition(1, 425 * Screen.height / 768, 264 * Screen.height / 768, 3 * buttonBoarder);
            buttonList[2] = new ListPosition(2, 217 * Screen.height / 768, 176 * Screen.height / 768, 3 * buttonBoarder);

            return buttonList;
        }

        //Set ListPosition for Mobile
        buttonBoarder = Screen.height / 64;

        buttonList[0] = new ListPosition(0, Screen.height - (((Screen.height - (95 * Screen.height / 640)) - 10 * buttonBoarder) / 7) * 0, 
                                            ((Screen.height - (95 * Screen.height / 640)) - 10 * buttonBoarder) / 7 * 8, 
                                            3 * buttonBoarder);
        
        buttonList[1] = new ListPosition(1, 346 * Screen.height / 640, 
                                            ((Screen.height - (95 * Screen.height / 640)) - 10 * buttonBoarder) / 7 * 4, 
                                            3 * buttonBoarder);
        
        buttonList[2] = new ListPosition(2, 188 * Screen.height / 640, 
                                            ((Screen.height - (95 * Screen.height / 640)) - 10 * buttonBoarder) / 7 * 2, 
                                            3 * buttonBoarder);

        return buttonList;
    }

    /// <summary>
    /// Buttons are laid out right to left from the right edge, each sized to its localized label
    /// plus padding, and all are then shrunk by the StandartButton overflow.
    /// </summary>
    private void CalculateRects()
    {
        if(DeviceProperties.isTablet)
        {
            int buttonBoarder = 20 * Screen.height / 768;

            float buttonOrigin = Screen.width - buttonBoarder;
            float buttonWith = 0;

            if(DeviceProperties.hasCamera)
            {
                buttonWith = gSkin.GetStyle("StandartButtonOneline").CalcSize(new GUIContent(LanguageManager.GetString("takeNewPicture"))).x 
                                    + 32 * Screen.height / 768;

                takePictureRect = new Rect(buttonOrigin - buttonWith, buttonBoarder, buttonWith, 32 * Screen.height / 768);

                // The next button's right edge sits half a border left of the camera button; the
                // border is an int, so the half is rounded down.
                buttonOrigin = takePictureRect.x - buttonBoarder / 2;
            }

            buttonWith = gSkin.GetStyle("StandartButtonOneline").CalcSize(new GUIContent(LanguageManager.GetString("downloadImage"))).x 
                                    + 32 * Screen.height / 768;
            
            downloadsceneRect = new Rect(buttonOrigin - buttonWith, buttonBoarder, buttonWith, 32 * Screen.height / 768);
            
            buttonWith = gSkin.GetStyle("StandartButtonOneline").CalcSize(new GUIContent(LanguageManager.GetString("deleteAlbum"))).x 
                                    + 32 * Screen.height / 768;
            
            deleteButtonRect = new Rect(buttonOrigin - buttonWith, buttonBoarder, buttonWith, 32 * Screen.height / 768);

            
        }
        else
        {
            int buttonBoarder = 10 * Screen.height / 640;

            float buttonOrigin = Screen.width - buttonBoarder;
            float buttonWith = 0;


            buttonWith = gSkin.GetStyle("StandartButtonOneline").CalcSize(new GUIContent(LanguageManager.GetString("takeNewPicture"))).x 
                + 60 * Screen.height / 640;
            
            takePictureRect = new Rect(buttonOrigin - buttonWith, buttonBoarder, buttonWith, 60 * Screen.height / 640);
            
            buttonOrigin = takePictureRect.x - buttonBoarder / 2;

            // On phones the delete button has a fixed width of 255/640 of the screen height.
            deleteButtonRect = new Rect(buttonOrigin - 255 * Screen.height / 640, Screen.height / 64, 255 * Screen.height / 640, 60 * Screen.height / 640);
        }

        RectOffset Overflow = gSkin.GetStyle("StandartButton").overflow;
        deleteButtonRect = CalculateRectOverflow(deleteButtonRect, Overflow);
        downloadsceneRect = CalculateRectOverflow(downloadsceneRect, Overflow);
        takePictureRect = CalculateRectOverflow(takePictureRect, Overflow);
    }
    #endregion

    #region event handler

    private void NavigationButtonClicked(NavigationButton clickedButton)
	{
		switch(clickedButton.content.linkedObject)
		{
			case LinkedObj.Album:
				SaveScenePoint[] newList = SaveManager.GetScenesInAlbum(clickedButton.content.idToOpen);
                StartCoroutine(LoadSceneImages(newList));

				// Inserting at 0 and then giving each list level index + 1 puts the new list at
				// level 1 and pushes every other list back by one; a list pushed past the last
				// level logs an error and stays where it is.
				eyeScopeListen.Insert(0, new AlbumEyeScopeList(newList, CreateListPostions()));

				for(int i = eyeScopeListen.Count - 1; i > -1; i--)
				{
					eyeScopeListen[i].AnimatedLevelChange(i + 1);
				}
				break;
            
            case LinkedObj.FavoritesAlbum:
                SaveScenePoint[] list = SaveManager.GetScenesInFavoritesAlbum();

                StartCoroutine(LoadSceneImages(list));

                eyeScopeListen.Insert(0, new AlbumEyeScopeList(list, CreateListPostions()));

                for (int i = eyeScopeListen.Count - 1; i > -1; i--)
                {
                    eyeScopeListen[i].AnimatedLevelChange(i + 1);
                }

                break;

			// Opening a scene records its id globally before switching page, so the next page can
			// read it.
			case LinkedObj.Scene:
				ActiveObjects.scene = clickedButton.content.idToOpen;

                //Go to SceneInfo
				guiHandler.NewPage(GUIPageToOpen.SceneInfo);
				break;	
		}
	}

	/// <summary>
	/// Each list gets level index - fromlevel + 2. Example: with three lists and a tap on the one
	/// at level 2, index 0 goes to level 0 and is deleted, index 1 becomes level 1, and index 2
	/// becomes level 2.
	/// </summary>
	private void ListLevelDown(int fromlevel)
	{
        print("Fromlevel: " + fromlevel);
        for(int i = eyeScopeListen.Count - 1; i > -1; i--)
		{
			eyeScopeListen[i].AnimatedLevelChange(i - fromlevel + 2);
		}
	}

	private void RemoveList(AlbumEyeScopeList ListToHandle)
	{
		for(int i = eyeScopeListen.Count - 1; i > -1; i--)
		{
			if(eyeScopeListen[i] == ListToHandle)
			{
				eyeScopeListen[i].Destroy();

				eyeScopeListen.RemoveAt(i);
			}
		}

        GC.Collect();
	}

    #endregion

    #region Coroutine

    /// <summary>
    /// Loads one thumbnail at a time, waiting for each request to finish before starting the next.
    /// </summary>
    private IEnumerator LoadSceneImages(SaveScenePoint[] sceneInformationObj)
    {
        for (int j = 0; j < sceneInformationObj.Length; j++)
        {
            WWW imageWWW = new WWW(("file://" + FileManager.savePath + sceneInformationObj[j].AlbumId + "/Scene" + sceneInformationObj[j].SceneId + "/ThumbImage.jpg"));

            yield return imageWWW;

            // A failed load is logged and leaves that entry's image unchanged.
            if (imageWWW.error != null)
            {
                Debug.Log("ErrorLoading: " + imageWWW.url);
            }
            else
            {
                sceneInformationObj[j]._img = imageWWW.texture;
            }
        }
    }

    #endregion
}
