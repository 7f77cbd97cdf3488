/*
 * Declares shared types: a navigation point interface, enums for button, input, movement, GUI
 * movement, device and page states, and a struct holding snap data.
 */
using UnityEngine;

public interface INavigationPoint{
    int idToOpen{get;set;}      // Used by GUI-Handler for init
    Texture2D img{get;}         // Picture for rendering Button
    string header{get;set;}     // Header of Page
    LinkedObj linkedObject{get;set;}        //Decide which Script to load 
    void Destroy();
}

/// <summary>
/// The numbers are set explicitly, so casts between this enum and int give exactly these values.
/// </summary>
public enum ButtonState{
	Inactive = 0,
	Hoover = 1,
	Pressed = 2,
	Active = 3
}

public enum InputState{
	None, Began, Active, Ended
}

public enum MoveBehaviour{
    drag, rotate, slide, finished, scale
}

public enum GUIMovementStyle{
	Undeclared = 0,
	Fix = 1,
	Vertical = 2,
	Horizontal = 3,
	Free = 4
}

public enum DevicePerformance{
    Low, Mid, High
}
/// <summary>
/// Members are in the order Low, High, Mid, so their underlying values are 0, 1 and 2, and Mid
/// compares greater than High.
/// </summary>
public enum DeviceResolition{
    Low, High, Mid, TabletLow, TabletHigh
}
public enum LinkedObj{
	Navigation = 0,
	Product = 1,
    Designer = 2,
    Shop = 3,
    Album = 4,
    Scene = 5,
	FavoritesAlbum = 6
}
/// <summary>
/// Each page has an explicit number from 0 to 21, with no gaps.
/// </summary>
public enum GUIPageToOpen{
	Home = 0,					
	CameraScene = 1,			
	FurnitureScene = 2,		
	Credits = 3,				
	ProductNavigation = 4,	
	VisualizeNavigation = 5,	
	InspirationNavigation = 6,
	ShopNavigation = 7,		 
	ShopInfo = 8,				
	NextShop = 9,						
	ProductInfo = 10,			
	MinimalProductInfo = 11,	
	DesignerInfo = 12,			
	VisualizeProduct = 13,	
	SceneNavigation = 14,
	SceneInfo = 15,				
	SaveInfo = 16,				
	HelpPage = 17,
	LocationSearch = 18,
	AndroidQuit = 19,
	DatabaseError = 20,
    loadingContent = 21
}

/// <summary>
/// A value type, so each copy carries its own forces and targets, while the two Transform fields
/// still refer to the same objects.
/// </summary>
public struct SnapObject{
    public float snapForce;
    public float dragForce;
    public Vector3 targetPoint;
    public Quaternion targetRotation;
    public Transform externSnapPoint;
    public Transform internSnapPoint;
}
