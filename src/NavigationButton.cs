/*
 * Holds one list button: its content, press state, and the rects for the button and its header
 * that the list sets each frame. FireClickedEvent raises a static event shared by all buttons,
 * passing the button itself.
 */
using UnityEngine;

public class NavigationButton 
{
    public bool buttonActive;
    public ButtonState buttonState;

    public INavigationPoint content;

    private Rect _buttonRect;
    public Rect buttonRect
    {
        get
        {
            return _buttonRect;
        }
        set
        {
            _buttonRect = value;
        }
    }

    public bool headerPositioned;
    private Rect _headerRect;
    public Rect headerRect
    {
        get
        {
            return _headerRect;
        }
        set
        {
            // The check reads the rect being replaced, so headerPositioned turns true only on a
            // set that follows one with positive y; once true it stays true.
            if (_headerRect.y>0)
            {
                headerPositioned=true;
            }
            _headerRect = value;
        }
    }

    public delegate void ButtonClickedEventHandler(NavigationButton sendingObject);
    public static event ButtonClickedEventHandler OnButtonClicked;

    public NavigationButton(INavigationPoint navPoint)
    {
        buttonActive = false;
        buttonState = ButtonState.Inactive;
        buttonRect = new Rect(0, 0, 0, 0);

        content = navPoint;
    }

    public void FireClickedEvent()
    {
        // Without subscribers a click does nothing.
        if (OnButtonClicked != null)
            OnButtonClicked(this);
    }
}
