/// <summary>
/// Link from a navigation folder to a product, designer or shop.
/// </summary>
public class NavigationLinkObject  {
	public int AutoincrementID;
	/// <summary>
	/// -1 means no folder is assigned.
	/// </summary>
	public int navigation_ID = -1;
	
	public int folderOrder;
	
	public int intern_ID; //the ID of the product to open
	public int designer_ID; //the ID of the designer to open
	public int shop_ID;	//the ID of the shop to open
	
	
}
