/*
 * Lays out a horizontal strip of image buttons, scrolls it with touch drags and inertia, and
 * animates it between layout levels taken from a position array. An owner calls doUpdate each
 * frame to place the buttons, read the first touch and route it to ActiveUpdate or
 * DeactivatedUpdate, then apply spring-back, momentum and level animation; doGUI then draws the
 * buttons with the rects doUpdate last computed. The drag offset is kept in units of the level 1
 * height and rescaled to the current height, so scrolling stays proportional while the strip grows
 * or shrinks. Static events tell listeners when an inactive strip is tapped and when a strip has
 * animated down to level 0.
 */
using System;
using UnityEngine;

public class AlbumEyeScopeList {

	//current position of the list in relation to its layout
	public ListPosition actualPostion;

	//Delegate for event defintions
	public delegate void DownwardsEventHandler(int fromlevel);
	public delegate void EyeskopeListEventHandler(AlbumEyeScopeList ListToModifiey);
	
	/// <summary>
	/// Static, so one subscription hears every list; raised with the list's current level when an
	/// inactive strip is tapped.
	/// </summary>
	public static event DownwardsEventHandler OnReactivateList;
	/// <summary>
	/// Raised with the list itself once a level animation ends at level 0.
	/// </summary>
	public static event EyeskopeListEventHandler OnListDelete;

	//to avoid magic numbers, the global layout options
	private ListPosition[] listPositions;

	//describes the rect for mouseovers etc
	private Rect sliderRect = new Rect(0,0,0,0);

	//for swipe and hold reactions
	private float dragposition;
	/// <summary>
	/// Drag offset rescaled from the level 1 height to the current height; dragposition 100 with
	/// heights 200 and 100 gives 50.
	/// </summary>
	private float scaledDragPosition;
	private float dragStart;
	/// <summary>
	/// preDragBool means a press began on the strip; dragBool is set only once that press has moved
	/// more than 2 px.
	/// </summary>
	private bool preDragBool;
	private bool dragBool;
	private int dragStartframe;
	/// <summary>
	/// Pixels per frame carried on after release; it is divided by 1.2 each frame while no drag is
	/// active.
	/// </summary>
	private float dragspeed;
	private float InputStartPos;

	//list of all buttons in the list
	public int buttonCounter;
	public NavigationButton[] navigationButtons;

	/// <summary>
	/// Set when a press starts on the strip while the list is inactive, so a release only counts as
	/// a tap if the press also began there.
	/// </summary>
	private bool inActivInputDown;

	/// <summary>
	/// Creates placeholder buttons with no content and starts at listPositions[0]; listPositions
	/// needs at least two entries because doUpdate scales by entry 1.
	/// </summary>
	public AlbumEyeScopeList( int getButtonCounter, ListPosition[] getListPositions) {
		buttonCounter = getButtonCounter;
		listPositions = getListPositions;
		actualPostion = listPositions[0];

		navigationButtons = new NavigationButton[getButtonCounter];

		for(int i = 0; i < getButtonCounter; i++) {
			navigationButtons[i] = new NavigationButton(null);
		}
	}

	/// <summary>
	/// One button per saved point, in array order.
	/// </summary>
	public AlbumEyeScopeList(SaveScenePoint[] navPointArray, ListPosition[] getListPositions) {
		buttonCounter = navPointArray.Length;
		listPositions = getListPositions;
		actualPostion = listPositions[0];
		
		navigationButtons = new NavigationButton[buttonCounter];
		
		for(int i = 0; i < buttonCounter; i++) {
			navigationButtons[i] = new NavigationButton(navPointArray[i]);
		}
	}

	public void doUpdate() {

		//calulate the scaled drag position
		scaledDragPosition = dragposition / listPositions[1].Height * actualPostion.Height;

		// Buttons are placed left to right starting one border in from the offset; only buttons
		// with an image get a rect and advance the cursor. Width keeps the image aspect ratio:
		// height 100 and a 400x300 image give 133.33.
		float XPosCounter = scaledDragPosition + actualPostion.Boarder;

			for (int i = 0; i < buttonCounter; i++) {
				
				if(navigationButtons[i].content.img != null) {
					navigationButtons[i].buttonRect = new Rect(
						XPosCounter,
						actualPostion.y, 
						(actualPostion.Height * navigationButtons[i].content.img.width / navigationButtons[i].content.img.height),
						actualPostion.Height);

					XPosCounter += navigationButtons[i].buttonRect.width + actualPostion.Boarder;
				}
			}
		
		// The strip spans from the offset to the cursor, so its width includes the trailing
		// border; it is the hit area for drags and taps.
		sliderRect = new Rect((scaledDragPosition),
		                        actualPostion.y,
		                        XPosCounter -  scaledDragPosition,
		                        actualPostion.Height);

		InputState toDoInputState = InputState.None;
		Vector2 InputPos = new Vector2();

		//only if the Enhanced Touch is present
		if (Input.touchCount > 0) {

			// Unity touch y grows upward and GUI y grows downward, so y is flipped before testing
			// the point against GUI rects.
			InputPos = new Vector2(Input.GetTouch(0).position.x, Screen.height - Input.GetTouch(0).position.y);

			switch (Input.GetTouch(0).phase) {

			case TouchPhase.Began:
				toDoInputState = InputState.Began;
				break;
	
			case TouchPhase.Moved:
				toDoInputState = InputState.Active;
				break;

			case TouchPhase.Stationary:
				toDoInputState = InputState.Active;
				break;

			case TouchPhase.Ended:
				toDoInputState = InputState.Ended;
				break;

			case TouchPhase.Canceled:
				toDoInputState = InputState.Ended;
				break;
		}
	}

	else {
		// With no touch the state stays None, which ActiveUpdate uses to clear button states.
		InputPos = Vector2.zero;
	}

		if (!listActive) {
			DeactivatedUpdate(toDoInputState, InputPos);
		}
		else {
			ActiveUpdate(toDoInputState, InputPos);
		}

		// Spring-back: if the left edge sits right of the screen edge or the strip is narrower
		// than the screen, the offset eases 7% of the way toward 0 each frame and momentum is
		// dropped.
		if (!dragBool) {
			if (sliderRect.x > 0 || sliderRect.width < Screen.width) {
				
				//move until stable position is reached
				dragposition = Mathf.Lerp(dragposition, 0, 0.07f);
				dragspeed = 0;
				
				//calculate the scaled drag position
				scaledDragPosition = dragposition / listPositions[1].Height * actualPostion.Height;
			}
		}

		// A strip wider than the screen whose right edge has come inside it is eased until its
		// right edge meets the screen edge.
		if (!dragBool)
			if (sliderRect.x + sliderRect.width < Screen.width && sliderRect.width > Screen.width) {
				
				//move until stable position is reached
				//+1 is for due to half Pixel asymetrie that sometimes occurs
				dragposition = Mathf.Lerp(dragposition, Screen.width - sliderRect.width +1, 0.07f);
				dragspeed = 0;
				
				//calculate the scaled drag position
				scaledDragPosition = dragposition / listPositions[1].Height * actualPostion.Height;
			}
		
		
		if (!dragBool) {
			// Momentum runs only while no finger drags: speed 20 becomes 16.67, then 13.89, and
			// stops once it falls under 0.1.
			if (Mathf.Abs(dragspeed) >= 0.1f) {
				dragposition = dragposition + dragspeed;
				dragspeed = dragspeed / 1.2f;
				
				//calculate the scaled drag position
				scaledDragPosition = dragposition / listPositions[1].Height * actualPostion.Height;
			}
		}
	

		if (isListlevelAnimated) {
			
			// animationcounter rises by 2 per second, so a level change takes about half a second.
			if (animationcounter < 1) {
				
				actualPostion = ListPosition.Lerp(startPosition, listPositions[toLevel], animationcounter);
				animationcounter += Time.deltaTime * 2f;
			}
			else {
				// Snaps to the exact target once the counter passes 1; only a target whose
				// listLevel is 1 leaves the list interactive.
				actualPostion = listPositions[toLevel];
				isListlevelAnimated = false;

				//set to default state
				if (actualPostion.listLevel == 1) {
					listActive = true;
				}
				
				else {
					listActive = false;
				}
				
				if (toLevel == 0 && OnListDelete != null) {
					OnListDelete(this);
				}
			}
		}
	}

	/// <summary>
	/// Handles touches while the list is inactive: a press and release both inside the strip count
	/// as a tap, and button states are left alone.
	/// </summary>
	public void DeactivatedUpdate(InputState inputState, Vector2 InputPos) {
		switch (inputState) {
			case InputState.Began:
			
				//starts the State chanes for the different buttons
				if (sliderRect.Contains(InputPos)) {
					inActivInputDown = true;
				}		
				break;
			
			case InputState.Active:
				break;
	
			case InputState.Ended:
				if (inActivInputDown && sliderRect.Contains(InputPos)) {
					//set it to slidin, ready to be reactivated
					dragposition = -InputPos.x;

					if (OnReactivateList != null) {
						OnReactivateList(actualPostion.listLevel);
					}
				}
				// Any release ends the press, on the strip or off it.
				inActivInputDown = false;
				break;

			case InputState.None:
				break;
		}
	}

	/// <summary>
	/// Handles touches while the list is active: a press on the strip arms a possible drag, and a
	/// press on a button marks it pressed until the release decides whether it clicks.
	/// </summary>
	public void ActiveUpdate(InputState inputState, Vector2  InputPos) {
		switch (inputState) {
			case InputState.Began:
			
			//starts the State chanes for the different buttons
			if (sliderRect.Contains(InputPos)) {
					// Records where and in which frame the press started, as the base for drag
					// offset and speed.
					preDragBool = true;
					dragStart = dragposition;
					dragStartframe = Time.frameCount;
					InputStartPos = InputPos.x;
				}		
			
				for (int i = 0; i < buttonCounter; i++) {
					if (navigationButtons[i].buttonRect.Contains(InputPos)) {
						navigationButtons[i].buttonState = ButtonState.Pressed;
						navigationButtons[i].buttonActive = true;
					}
				}
				break;
			
			case InputState.Active:
				// Movement of more than 2 px from the press turns it into a drag and cancels every
				// pressed button, so lifting the finger cannot click.
				if (preDragBool && Mathf.Abs(InputPos.x - InputStartPos) > 2f) {
					dragBool = true;
					for (int i = 0; i < buttonCounter; i++) {	
						navigationButtons[i].buttonState = ButtonState.Inactive;
						navigationButtons[i].buttonActive = false;
					}
				}

				if (dragBool) {
					dragposition = dragStart + InputPos.x - InputStartPos;
					// Average speed since the press in pixels per frame, capped at 100: moving 60
					// px over 3 frames gives 20.
					dragspeed = Mathf.Min((dragposition - dragStart) / (Time.frameCount - dragStartframe),100);
				}
				break;
	
			case InputState.Ended:
			// Release ends any drag. The loop below stops at the first button that is clicked or
			// hovered, so buttons after it keep their state.
			dragBool = false;
			preDragBool = false;

				
				//Loop through all buttons, find if a button was pressed
				for (int i = 0; i < buttonCounter; i++) {
					
					// A press only clicks if it also ends inside the same button.
					if (navigationButtons[i].buttonActive) {
						
						//if the mouse is still on the button, that the interaction begann with
						if (navigationButtons[i].buttonRect.Contains(InputPos)) {
							
							//Fire the Click event
							ButtonClicked(i);
	
							//set end State
							navigationButtons[i].buttonState = ButtonState.Active;
							navigationButtons[i].buttonActive = false;

							
							break;
						}
						//if no matching Button was Found
						else {
							navigationButtons[i].buttonActive = false;
							
							//wehn nothing found, setback
							navigationButtons[i].buttonState = ButtonState.Inactive;
							continue;
						}
					}
					//if no matching button is found, set all to inactive
					else if (navigationButtons[i].buttonRect.Contains(InputPos)) {
						// A release over a button that was not pressed, such as after a drag, only
						// marks it as hovered.
						navigationButtons[i].buttonState = ButtonState.Hoover;
						break;
					}
					//wehn nothing found, setback
					else {
						navigationButtons[i].buttonState = ButtonState.Inactive;
						continue;
					}
				}
				break;

			case InputState.None:
				// Frames without a touch clear every button; this runs only while the list is
				// active, so once an album click deactivates the list the clicked button stays
				// Active.
				for (int i = 0; i < buttonCounter; i++) {
					navigationButtons[i].buttonState = ButtonState.Inactive;
				}
				break;
		}
	}

	/// <summary>
	/// Album links deactivate the list before the button's event fires, so from the next frame
	/// input goes to DeactivatedUpdate.
	/// </summary>
	void ButtonClicked(int id) {
		
		if (navigationButtons[id].content.linkedObject== LinkedObj.Album ||
		    navigationButtons[id].content.linkedObject == LinkedObj.FavoritesAlbum) {
			listActive = false;
		}

		navigationButtons[id].FireClickedEvent();
	}

	/// <summary>
	/// While active, Pressed, Active and Hoover buttons are shaded grey; while inactive, only the
	/// Active button is opaque and the rest are drawn at 30% alpha.
	/// </summary>
	public void doGUI() {
		for (int i = 0; i < buttonCounter; i++) {
			
			if(listActive) {
				switch (navigationButtons[i].buttonState) {
				case ButtonState.Inactive:
					GUI.color = new Color(1,1,1);
					break;
				case ButtonState.Pressed:
					GUI.color = new Color(0.8f,0.8f,0.8f);
					break;
				case ButtonState.Active:
					GUI.color = new Color(0.8f,0.8f,0.8f);
					break;
				case ButtonState.Hoover:
					GUI.color = new Color(0.8f,0.8f,0.8f);
					break;
				default:
					GUI.color = new Color(1,1,1);
					break;
				}
			}else {
				switch (navigationButtons[i].buttonState) {
				case ButtonState.Inactive:
					GUI.color = new Color(1f,1,1, 0.3f);
					break;
				case ButtonState.Pressed:
					GUI.color = new Color(1f,1,1, 0.3f);
					break;
				case ButtonState.Active:
					GUI.color = new Color(1,1,1);
					break;
				case ButtonState.Hoover:
					GUI.color = new Color(1f,1,1, 0.3f);
					break;
				default:
					GUI.color = new Color(1,1,1);
					break;
				}
			}
			
			// A button with zero height has no image and no place in the strip; it is skipped and
			// the later buttons are still drawn.
			if (navigationButtons[i].buttonRect.height == 0) {
				continue;
			}
			GUI.Box(navigationButtons[i].buttonRect, string.Empty, "NavigationButton");
			if (navigationButtons[i].content.img != null) {
				GUI.DrawTexture(navigationButtons[i].buttonRect, navigationButtons[i].content.img);
			}
				
			// Headers are centered on the button's middle and placed 24/30 of the button height
			// down on tablets, 23/30 otherwise. Heights use integer math: 32 * 800 / 768 gives 33,
			// and Screen.height / 16 at 480 gives 30.
			switch (DeviceProperties.deviceResolution) {
				case DeviceResolition.TabletLow:
					if (listActive) {
						GUIStyle standartButtonCentered = GUI.skin.GetStyle("StandartButtonCentered");
						Vector2 cSize = standartButtonCentered.CalcSize(new GUIContent(navigationButtons[i].content.header));
						
						navigationButtons[i].headerRect = new Rect(
							navigationButtons[i].buttonRect.x + navigationButtons[i].buttonRect.width / 2f - cSize.x / 2f,
							navigationButtons[i].buttonRect.y + 24f * navigationButtons[i].buttonRect.height / 30,
							cSize.x,
							32 * Screen.height / 768
						);
						navigationButtons[i].headerRect = CalculateRectOverflow(navigationButtons[i].headerRect, standartButtonCentered.overflow);
					}
					break;
				case DeviceResolition.TabletHigh:
					if (listActive) {
						GUIStyle standartButtonCentered = GUI.skin.GetStyle("StandartButtonCentered");
						Vector2 cSize = standartButtonCentered.CalcSize(new GUIContent(navigationButtons[i].content.header));
						
						navigationButtons[i].headerRect = new Rect(
							navigationButtons[i].buttonRect.x + navigationButtons[i].buttonRect.width / 2f - cSize.x / 2f,
							navigationButtons[i].buttonRect.y + 24f * navigationButtons[i].buttonRect.height / 30,
							cSize.x,
							32 * Screen.height / 768
						);
						navigationButtons[i].headerRect = CalculateRectOverflow(navigationButtons[i].headerRect, standartButtonCentered.overflow);
					}
					break;
				case DeviceResolition.Low:
					if (listActive) {
						GUIStyle standartButtonCentered = GUI.skin.GetStyle("StandartButtonCentered");
						Vector2 cSize = standartButtonCentered.CalcSize(new GUIContent(navigationButtons[i].content.header));
						
						navigationButtons[i].headerRect = new Rect(
							navigationButtons[i].buttonRect.x + navigationButtons[i].buttonRect.width / 2f - cSize.x / 2f,
							navigationButtons[i].buttonRect.y + 23f * navigationButtons[i].buttonRect.height / 30,
							cSize.x,
							Screen.height / 16
						);
						navigationButtons[i].headerRect = CalculateRectOverflow(navigationButtons[i].headerRect, standartButtonCentered.overflow);
					}
					break;
				default:
					if (listActive) {
						GUIStyle standartButtonCentered = GUI.skin.GetStyle("StandartButtonCentered");
						Vector2 cSize = standartButtonCentered.CalcSize(new GUIContent(navigationButtons[i].content.header));
						
						navigationButtons[i].headerRect = new Rect(
							navigationButtons[i].buttonRect.x + navigationButtons[i].buttonRect.width / 2f - cSize.x / 2f,
							navigationButtons[i].buttonRect.y + 23f * navigationButtons[i].buttonRect.height / 30,
							cSize.x,
							Screen.height / 16
						);
						navigationButtons[i].headerRect = CalculateRectOverflow(navigationButtons[i].headerRect, standartButtonCentered.overflow);
					}
					break;
			}

		// The header is drawn only while the list is active, its text is not empty and
		// headerPositioned is set.
		if (listActive && navigationButtons[i].content.header != string.Empty && navigationButtons[i].headerPositioned) {
				GUI.Box(
				navigationButtons[i].headerRect,
				navigationButtons[i].content.header,
				"StandartButtonCentered"
				);
			}
		}
	}

	/// <summary>
	/// Shrinks a rect by a style's overflow: overflow left 4 and right 6 moves x by 4 and narrows
	/// width by 10.
	/// </summary>
	Rect CalculateRectOverflow(Rect rectToEdit, RectOffset Overflow) {
		rectToEdit =  new Rect (
			rectToEdit.x + Overflow.left,
			rectToEdit.y + Overflow.top,
			rectToEdit.width - Overflow.left - Overflow.right,
			rectToEdit.height - Overflow.top - Overflow.bottom
			);
		return rectToEdit;
	}

	/// <summary>
	/// A negative target is clamped to level 0; a target past the array is logged and ignored,
	/// leaving any running animation untouched. Otherwise the start is a new ListPosition built
	/// from the current one, and the counter resets so doUpdate lerps from there.
	/// </summary>
	public void AnimatedLevelChange(int targetLevel) {
		
		float Speed = 0.05f;
		if (targetLevel < 0) {
			Speed *= Mathf.Abs(targetLevel);
			targetLevel = 0;
		}
		
		if (targetLevel >= listPositions.Length) {
			Debug.LogError("Try not to Call a EyescopeList Position that Does not Exist");
			return;
		}
		
		isListlevelAnimated = true;
		startPosition = new ListPosition(actualPostion);
		toLevel = targetLevel;
		animationcounter = 0;
	}

	/// <summary>
	/// Jumps without animation or events; only level 1 turns the list active, and other levels
	/// leave the flag as it was.
	/// </summary>
	public void SetToLevel(int targetLevel) {
		if (targetLevel == 1) {
			listActive = true;
		}
		actualPostion = listPositions[targetLevel];
	}

	/// <summary>
	/// Releases each button's content from last to first, then drops the array, so it must be the
	/// last call made on this list.
	/// </summary>
	public void Destroy() {
		for (int i = navigationButtons.Length - 1 ; i > -1 ; i--) {
			navigationButtons[i].content.Destroy();
		}
		navigationButtons = null;
	}

	/// <summary>
	/// Animation state shared by AnimatedLevelChange and doUpdate; listActive starts true, so a new
	/// list accepts drags and clicks.
	/// </summary>
	Boolean isListlevelAnimated;
	ListPosition startPosition;
	int toLevel;
	float animationcounter;
	Boolean listActive = true;
}
