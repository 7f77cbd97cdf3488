/*
 * Runs a horizontally scrolling strip of image buttons drawn with Unity's immediate-mode GUI,
 * whose size and height on screen come from a chosen entry of a ListPosition array (a "level").
 * Each frame doUpdate lays the buttons out from actualPostion, reads the first touch, and hands it
 * to ActiveUpdate or DeactivatedUpdate. It then applies spring-back and drag inertia and advances
 * any level animation begun by AnimatedLevelChange. doGUI draws with the rects that doUpdate
 * computed, so doUpdate must run first. The two static events are shared by every instance: a tap
 * on a dimmed strip raises OnReactivateList, and finishing an animation to level 0 raises
 * OnListDelete.
 */
using System;
using UnityEngine;
using JsonFx.Json;
using System.Linq;

public class EyeScopeList
{
	/// <summary>
	/// Current geometry of the strip; during a level animation it is replaced each frame by a blend
	/// between two levels.
	/// </summary>
	public ListPosition actualPostion;

	/// <summary>
	/// Indexed by level. Entry 1's Height is the reference unit for dragposition, so the array
	/// needs at least two entries.
	/// </summary>
	private ListPosition[] listPositions;

	private Rect sliderRect = new Rect(0, 0, 0, 0);

	/// <summary>
	/// Stored in level-1 units so that the scroll offset keeps its relative place when the height
	/// changes; scaledDragPosition is the same offset in current pixels.
	/// </summary>
	private float dragposition;
	private float scaledDragPosition;
	private float dragStart;

	/// <summary>
	/// preDragBool means a touch began on the strip. dragBool is set once that touch has moved more
	/// than 2 pixels, and it suppresses spring-back and inertia.
	/// </summary>
	private bool preDragBool, dragBool;

	private int dragStartframe;

	/// <summary>
	/// Pixels per frame, added to dragposition after release to give inertia.
	/// </summary>
	private float dragspeed;

	private float InputStartPos;

	public int buttonCounter;

	public NavigationButton[] navigationButtons;

	/// <summary>
	/// Set when a press began on the strip while it was dimmed, so that only a press and a release
	/// both on the strip count as a tap.
	/// </summary>
	private bool inActivInputDown;
	private bool listActive = true;
    
    #region events

    public delegate void DownwardsEventHandler(int fromlevel);
    public static event DownwardsEventHandler OnReactivateList;

    public delegate void EyeskopeListEventHandler(EyeScopeList ListToModifiey);
    public static event EyeskopeListEventHandler OnListDelete;

    #endregion
	/// <summary>
	/// Builds buttons with null content.
	/// </summary>
	public EyeScopeList(int getButtonCounter, ListPosition[] getListPositions)
	{
		buttonCounter = getButtonCounter;
		listPositions = getListPositions;
		// Starts at level 0 geometry until SetToLevel or AnimatedLevelChange moves it.
		actualPostion = listPositions[0];

		navigationButtons = new NavigationButton[getButtonCounter];

		for(int i = 0; i < getButtonCounter; i++)
		{
			navigationButtons[i] = new NavigationButton(null);
		}
	}

	/// <summary>
	/// One button per navigation point, in array order, which is also their left-to-right order.
	/// </summary>
	public EyeScopeList(INavigationPoint[] navPointArray, ListPosition[] getListPositions)
	{
		buttonCounter = navPointArray.Length;
		listPositions = getListPositions;
		actualPostion = listPositions[0];

		navigationButtons = new NavigationButton[buttonCounter];

		for(int i = 0; i < buttonCounter; i++)
		{
			navigationButtons[i] =  new NavigationButton(navPointArray[i]);   
		}
	}

    #region public functions

    /// <summary>
    /// guiIsActive gates only input handling; spring-back, inertia and level animation run either
    /// way.
    /// </summary>
    public void doUpdate(bool guiIsActive)
	{
		// Example: level-1 height 264, current height 176, dragposition -300 gives
		// scaledDragPosition -300 / 264 * 176 = -200.
		scaledDragPosition = dragposition / listPositions[1].Height * actualPostion.Height;
		float buttonPosition = scaledDragPosition + actualPostion.Boarder;

		for(int i = 0; i < buttonCounter; i++)
		{
			// A button without an image gets no new rect and takes no space in the row.
			if(navigationButtons[i].content.img != null)
			{
				// Width keeps the image aspect ratio: height 264 with a 400x300 image gives width
				// 264 * 400 / 300 = 352.
				navigationButtons[i].buttonRect = new Rect(buttonPosition, 
                                                            actualPostion.y, 
                                                            actualPostion.Height * navigationButtons[i].content.img.width / navigationButtons[i].content.img.height, 
                                                            actualPostion.Height);

				buttonPosition = buttonPosition + navigationButtons[i].buttonRect.width + actualPostion.Boarder;
			}
		}

		// The strip spans from the scroll offset to the end of the last button, trailing border
		// included; touch hit tests and the edge checks below use it.
		sliderRect = new Rect(scaledDragPosition, actualPostion.y, buttonPosition - scaledDragPosition, actualPostion.Height);

		// Update Inputs
		Vector2 InputPos;
		InputState inputState = InputState.None;

		// Only the first touch is read; with no touch the state stays None and the position is
		// zero.
		if(Input.touchCount > 0)
		{
			// Touch y counts up from the bottom of the screen and GUI rects count down from the
			// top, so y is flipped.
			InputPos = new Vector2(Input.GetTouch(0).position.x, Screen.height - Input.GetTouch(0).position.y);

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
			InputPos = Vector2.zero;
		}

		if(guiIsActive)
		{
			if(!listActive)
			{
				DeactivatedUpdate(inputState, InputPos);
			}
			else
			{
				ActiveUpdate(inputState, InputPos);
			}
		}

		// Handle OutzoneDrag
		if(!dragBool)
		{
			// When released, a strip that starts right of the left edge or is narrower than the
			// screen eases back to offset 0, covering 7% of the distance each frame (100 becomes
			// 93), and any inertia is cancelled.
			if(sliderRect.x > 0 || sliderRect.width < Screen.width)
			{
				dragposition = Mathf.Lerp(dragposition, 0, 0.07f);
				dragspeed = 0;
				scaledDragPosition = dragposition / listPositions[1].Height * actualPostion.Height;
			}
		}

		if(!dragBool)
		{
			// A strip wider than the screen whose right end has moved left of the screen edge
			// eases toward the offset that lines its right end up with that edge.
			if(sliderRect.x  + sliderRect.width < Screen.width && sliderRect.width > Screen.width)	
			{
				dragposition = Mathf.Lerp(dragposition, Screen.width - sliderRect.width + 1, 0.07f);
				dragspeed = 0;
				scaledDragPosition = dragposition / listPositions[1].Height * actualPostion.Height;
			}
		}

		if(!dragBool)
		{
			// Inertia: the speed is divided by 1.2 each frame (10, 8.33, 6.94, ...) and stops
			// being applied once it is below 0.1.
			if(Mathf.Abs(dragspeed) >= 0.1f)
			{
				dragposition = dragposition + dragspeed;
				
				dragspeed = dragspeed / 1.2f;
				scaledDragPosition = dragposition / listPositions[1].Height * actualPostion.Height;
			}
		}

		// Animate level change
		if(isListlevelAnimated)
		{
			// The counter grows by twice the frame time, so a level change takes about half a
			// second.
			if(animationcounter < 1)
			{
				actualPostion = ListPosition.Lerp(startPosition, listPositions[toLevel], animationcounter);
				animationcounter = animationcounter + Time.deltaTime * 2;
			}
			else
			{
				actualPostion = listPositions[toLevel];
				isListlevelAnimated = false;

				// Only level 1 accepts drags and button presses; every other level is dimmed and
				// reacts only to a tap.
				if(actualPostion.listLevel == 1)
				{
					listActive = true;
				}
				else
				{
					listActive = false;
				}

				// Reaching level 0 tells listeners to remove this list.
				if(toLevel == 0 && OnListDelete != null)
					OnListDelete(this);
			}
		}
	}

	/// <summary>
	/// Handles input while dimmed. A press and a release both inside the strip raise
	/// OnReactivateList with the current level.
	/// </summary>
	public void DeactivatedUpdate(InputState inputState, Vector2 InputPos)
	{
		switch(inputState)
		{
			case InputState.Began:
				if(sliderRect.Contains(InputPos))
				{
					inActivInputDown = true;
				}
				break;

			case InputState.Active:
				break;

			case InputState.Ended:
				if(inActivInputDown && sliderRect.Contains(InputPos))
				{
					// The scroll offset is set from the release x before the level change is
					// requested.
					dragposition = -InputPos.x;

                    if (OnReactivateList != null)
                        OnReactivateList(actualPostion.listLevel);
				}
				// Any release ends the press, on the strip or off it.
				inActivInputDown = false;
				break;
			
			case InputState.None:
				break;
		}
	}

	/// <summary>
	/// Handles input for the interactive list: it tells taps from drags and updates each button's
	/// state.
	/// </summary>
	public void ActiveUpdate(InputState inputState, Vector2 InputPos)
	{
		switch(inputState)
		{
			// A press on the strip records the drag origin, and any button under the finger is
			// marked pressed and armed for a click.
			case InputState.Began:
				if(sliderRect.Contains(InputPos))
				{
					preDragBool = true;
					dragStart = dragposition;
					dragStartframe = Time.frameCount;

					InputStartPos = InputPos.x;
				}

                for (int i = 0; i < buttonCounter; i++)
                {
                    if (navigationButtons[i].buttonRect.Contains(InputPos))
                    {
                        navigationButtons[i].buttonState = ButtonState.Pressed;
                        navigationButtons[i].buttonActive = true;
                    }
                }

				break;

			case InputState.Active:
				// Moving more than 2 pixels turns the press into a drag and disarms every button,
				// so a drag never ends in a click.
				if(preDragBool && Mathf.Abs(InputPos.x - InputStartPos) > 2)
				{
					dragBool = true;

					for(int i = 0; i < buttonCounter; i++)
					{
						navigationButtons[i].buttonState = ButtonState.Inactive;
						navigationButtons[i].buttonActive = false;
					}
				}

				if(dragBool)
				{
					dragposition = dragStart + InputPos.x - InputStartPos;
					// The speed is the average movement per frame since the press, capped at 100
					// in the positive direction only; 60 pixels over 3 frames gives 20.
					dragspeed = Mathf.Min((dragposition - dragStart) / (Time.frameCount - dragStartframe), 100);
				}
				break;

			// Buttons are checked in order. An armed button under the release point is clicked and
			// set Active, and the loop stops. Otherwise the first button under the point becomes
			// Hoover and the loop stops. Buttons passed over become Inactive, and buttons after
			// the stop keep their state.
			case InputState.Ended:
				dragBool = false;
				preDragBool = false;

                for (int i = 0; i < buttonCounter; i++)
                {
                    if (navigationButtons[i].buttonActive)
                    {
                        if (navigationButtons[i].buttonRect.Contains(InputPos))
                        {
                            ButtonClicked(i);

                            navigationButtons[i].buttonState = ButtonState.Active;
                            navigationButtons[i].buttonActive = false;
                            break;
                        }
                    }

                    navigationButtons[i].buttonActive = false;

                    if (navigationButtons[i].buttonRect.Contains(InputPos))
                    {
                        navigationButtons[i].buttonState = ButtonState.Hoover;
                        break;
                    }

                    navigationButtons[i].buttonState = ButtonState.Inactive;
                }

				break;	
			
			// Every frame without a touch resets all buttons to Inactive, so Active and Hoover
			// last only until the next such frame.
			case InputState.None:
                for (int i = 0; i < buttonCounter; i++)
                {
                    navigationButtons[i].buttonState = ButtonState.Inactive;
                }
				break;
		}

	}

	/// <summary>
	/// A button linked to a scene dims the list before the click event is raised, so handlers
	/// already see it inactive.
	/// </summary>
	private void ButtonClicked(int id)
	{
		if(navigationButtons[id].content.linkedObject == LinkedObj.Scene)
		{
			listActive = false;
		}

		navigationButtons[id].FireClickedEvent();
	}


	/// <summary>
	/// The tint comes from the button state: light grey for Pressed and Active in an active list. A
	/// dimmed list draws at 30% alpha except Active buttons.
	/// </summary>
	public void doGUI()
	{
		for(int i = 0; i < buttonCounter; i++)
		{
			if(listActive)
			{
				switch(navigationButtons[i].buttonState)
				{
					case ButtonState.Inactive:
						GUI.color = Color.white;
						break;

					case ButtonState.Pressed:
						GUI.color = new Color(0.8f, 0.8f, 0.8f, 1f);
						break;

					case ButtonState.Active:
						GUI.color = new Color(0.8f, 0.8f, 0.8f, 1);
						break;

					case ButtonState.Hoover:
						GUI.color = Color.white;
						break;

					default:
						GUI.color = Color.white;
						break;
				}
			}
			else
			{
				switch(navigationButtons[i].buttonState)
				{
					case ButtonState.Inactive:
						GUI.color = new Color(1, 1, 1, 0.3f);
						break;

					case ButtonState.Pressed:
						GUI.color = new Color(1, 1, 1, 0.3f);
						break;

					case ButtonState.Active:
						GUI.color = Color.white;
						break;

					case ButtonState.Hoover:
						GUI.color = new Color(1, 1, 1, 0.3f);
						break;

					default:
						GUI.color = Color.white;
						break;
				}
			}
			
			// A button with zero height has not been laid out yet; it is skipped and the later
			// buttons are still drawn.
			if(navigationButtons[i].buttonRect.height == 0)
				continue;

			GUI.Box(navigationButtons[i].buttonRect, string.Empty, "NavigationButton");

			if(navigationButtons[i].content.img != null)
			{
				GUI.DrawTexture(navigationButtons[i].buttonRect, navigationButtons[i].content.img);
			}

			if(listActive)
			{
				// Each branch centres the header under the button's horizontal middle at 24/30 or
				// 23/30 of its height. Example: a button at y 425 with height 264 puts the header
				// at 425 + 24 * 264 / 30 = 636.2.
				switch(DeviceProperties.deviceResolution)
				{
					case DeviceResolition.TabletLow:
						GUIStyle adjustStyle = GUI.skin.GetStyle("StandartButtonCentered");
						Vector2 adjustSize = adjustStyle.CalcSize(new GUIContent(navigationButtons[i].content.header));
					
						navigationButtons[i].headerRect = new Rect(	
							                                         navigationButtons[i].buttonRect.x + ((navigationButtons[i].buttonRect.width / 2f) - (adjustSize.x / 2f)), 
					                                                 navigationButtons[i].buttonRect.y + 24 * navigationButtons[i].buttonRect.height / 30, 
					                                                 adjustSize.x, 
					                                                 32 * Screen.height / 768);

						navigationButtons[i].headerRect = CalculateRectOverflow(navigationButtons[i].headerRect, adjustStyle.overflow);

						break;

					case DeviceResolition.TabletHigh:
						GUIStyle adjustStyle2 = GUI.skin.GetStyle("StandartButtonCentered");
						Vector2 adjustSize2 = adjustStyle2.CalcSize(new GUIContent(navigationButtons[i].content.header));
					
						navigationButtons[i].headerRect = new Rect(	
						                                         navigationButtons[i].buttonRect.x + ((navigationButtons[i].buttonRect.width / 2f) - (adjustSize2.x / 2f)), 
						                                         navigationButtons[i].buttonRect.y + 24 * navigationButtons[i].buttonRect.height / 30, 
						                                         adjustSize2.x, 
						                                         32 * Screen.height / 768);

						navigationButtons[i].headerRect = CalculateRectOverflow(navigationButtons[i].headerRect, adjustStyle2.overflow);

						break;

					case DeviceResolition.Low:
						GUIStyle adjustStyle3 = GUI.skin.GetStyle("StandartButtonCentered");
						Vector2 adjustSize3 = adjustStyle3.CalcSize(new GUIContent(navigationButtons[i].content.header));
					
						navigationButtons[i].headerRect = new Rect(	
						                                         navigationButtons[i].buttonRect.x + ((navigationButtons[i].buttonRect.width / 2f) - (adjustSize3.x / 2f)), 
						                                         navigationButtons[i].buttonRect.y + 23 * navigationButtons[i].buttonRect.height / 30, 
						                                         adjustSize3.x, 
						                                         Screen.height / 16);

						navigationButtons[i].headerRect = CalculateRectOverflow(navigationButtons[i].headerRect, adjustStyle3.overflow);

						break;

					default:
						GUIStyle adjustStyle4 = GUI.skin.GetStyle("StandartButtonCentered");
						Vector2 adjustSize4 = adjustStyle4.CalcSize(new GUIContent(navigationButtons[i].content.header));
					
						navigationButtons[i].headerRect = new Rect(	
						                                         navigationButtons[i].buttonRect.x + ((navigationButtons[i].buttonRect.width / 2f) - (adjustSize4.x / 2f)), 
						                                         navigationButtons[i].buttonRect.y + 23 * navigationButtons[i].buttonRect.height / 30, 
						                                         adjustSize4.x, 
						                                         Screen.height / 16);	

						navigationButtons[i].headerRect = CalculateRectOverflow(navigationButtons[i].headerRect, adjustStyle4.overflow);

						break;
				}
			}

			// The header is drawn only on an active list, only for non-empty text, and only once
			// the button reports its header as positioned.
			if(listActive && navigationButtons[i].content.header != string.Empty && navigationButtons[i].headerPositioned)
			{
				GUI.Box(navigationButtons[i].headerRect, navigationButtons[i].content.header, "StandartButtonCentered");
			}
		}
	}

	/// <summary>
	/// Shrinks a rect by the style's overflow on every side: a rect 100 wide with left and right
	/// overflow of 5 moves right by 5 and becomes 90 wide.
	/// </summary>
	private Rect CalculateRectOverflow(Rect rectToEdit, RectOffset Overflow)
	{
		rectToEdit = new Rect(rectToEdit.x + Overflow.left, 
						      rectToEdit.y + Overflow.top, 
					          rectToEdit.width - Overflow.left - Overflow.right, 
					          rectToEdit.height - Overflow.top - Overflow.bottom);

		return rectToEdit;
	}

	private bool isListlevelAnimated;
	private ListPosition startPosition;
	private int toLevel;

	/// <summary>
	/// A negative target is clamped to 0, so the list animates out and is deleted at the end. A
	/// target past the last level logs an error and leaves any running animation untouched.
	/// </summary>
	public void AnimatedLevelChange(int targetLevel)
	{
		float animationSpeed = 0.05f;

		if(targetLevel < 0)
		{
			animationSpeed = animationSpeed * Mathf.Abs(targetLevel);
			targetLevel = 0;
		}

		if(targetLevel >= listPositions.Length)
		{
			Debug.LogError("Try not to Call a EyescopeList Position that Does not Exist: " + targetLevel);
			return;
		}

		isListlevelAnimated = true;

		// ListPosition is a struct, so the start geometry is a snapshot that later changes to
		// actualPostion do not affect.
		startPosition = new ListPosition(actualPostion);

		toLevel = targetLevel;
		animationcounter = 0; 
	}

	private float animationcounter;

	/// <summary>
	/// Jumps straight to a level without animation and without changing whether the list is active.
	/// </summary>
	public void SetToLevel(int targetLevel)
	{
		actualPostion = listPositions[targetLevel];
	}

	/// <summary>
	/// Destroys each button's content and drops the array, so the list must not be updated or drawn
	/// afterwards.
	/// </summary>
	public void Destroy()
	{
		for(int i = navigationButtons.Length - 1; i > -1; i--)
		{
			navigationButtons[i].content.Destroy();
		}

		navigationButtons = null;
	}
    #endregion
}
