using UnityEngine;

public static class ActiveObjects
{
	/// <summary>
	/// Id of the selected product; the tooltip's info button sets it before opening the info page.
	/// </summary>
	public static int product;//updated by the GUIProductScript which is created after the maincam
	public static int designer;//updated by the GUIGarbage
	public static int shop;//not yet implemented
	public static int scene;//updated by the contentmanager after the LoadDesigner (only needed for a visualize)
	public static string loading;//used to communicate betwenn loader/website/logo szene
	/// <summary>
	/// Sets the ids to 0; loading is left unchanged.
	/// </summary>
	public static void Resett()
	{
		product=0;
		designer=0;
		shop=0;
		scene=0;
	}
}

/// <summary>
/// Pairs a page id with its object and the GUIPage component read once at construction.
/// </summary>
public class PageInstance
{
	private GUIPageToOpen _pageId;
	public GUIPageToOpen pageId 
	{
		get {return _pageId;}
	}
	
	private GameObject _pageObject;
	public GameObject pageObject
	{
		get {return _pageObject;}
	}
	
	private GUIPage _pageScript;
	public GUIPage pageScript
	{
		get 
		{
			// Only warns; a null is still returned to the caller.
			if(_pageScript==null)
			{
				Debug.LogWarning("Little Kittens are gona die right now, Y U NO Script PageInstance?");
			}
			return _pageScript;
		}
	}
	
	public PageInstance(GUIPageToOpen getPageId ,GameObject getPageObject)
	{
		_pageId=getPageId;
		_pageObject=getPageObject;
		_pageScript=getPageObject.GetComponent<GUIPage>();
	}
}
