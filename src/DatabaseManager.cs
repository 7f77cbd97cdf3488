using UnityEngine;
using System.Data.SQLite;

/// <summary>
/// Static access to the content database (the file CopyDefaultContent copies) and the
/// save database (saveData/Save.db). Both accessors are created on first use, after the copy.
/// </summary>
public static class DatabaseManager {
	
	private static ProductNavigationShopAcess _productNavigationShopAcess = null;
	private static LoadAndSaveAcess _loadAndSaveAcessObject = null;
	
	//GUI_Handler the error page was opened on; null while no error page is pending
	private static GUI_Handler errorPageHandler = null;
	
	private static ProductNavigationShopAcess productNavigationShopAcess {
		get {
			if(_productNavigationShopAcess == null)
				_productNavigationShopAcess = new ProductNavigationShopAcess(FileManager.documentPath + "VizmyroomLocal.db");
			
			return _productNavigationShopAcess;
		}
	}
	
	public static LoadAndSaveAcess loadAndSaveAcessObject {
		get {
			if(_loadAndSaveAcessObject == null)
				_loadAndSaveAcessObject = new LoadAndSaveAcess(FileManager.savePath + "Save.db");
			
			return _loadAndSaveAcessObject;
		}
	}
	
	/// <summary>
	/// Language key of the navigation readers. English has its own folder headers; every language
	/// but French, Italian and English gets the German texts, like the content objects and NewsLoader.
	/// </summary>
	private static string language {
		get {
			switch(LanguageManager.usedLanguage) {
			case SystemLanguage.French:
				return "fr";
			case SystemLanguage.Italian:
				return "it";
			case SystemLanguage.English:
				return "en";
			default:
				return "de";
			}
		}
	}
	
	#region Webupdate
	
	public static void ClearProductTable() {
		productNavigationShopAcess.ClearProductTable();
	}
	
	public static void ClearNavigationTable() {
		productNavigationShopAcess.ClearNavigationTable();
	}
	
	public static void ClearNavigationLinkTable() {
		productNavigationShopAcess.ClearNavigationLinkTable();
	}
	
	public static void ClearDesignerTable() {
		productNavigationShopAcess.ClearDesignerTable();
	}
	
	public static void ClearShopsTable() {
		productNavigationShopAcess.ClearShopsTable();
	}
	
	public static void SaveProducts(ProductObject[] products) {
		productNavigationShopAcess.SaveProductInformation(products);
	}
	
	public static void SaveNavigationMenu(NavigationMenuObject[] navigationMenus) {
		productNavigationShopAcess.SaveNavigationInformation(navigationMenus);
	}
	
	public static void SaveNavigationLink(NavigationLinkObject[] navigationLinks) {
		productNavigationShopAcess.SaveNavigationLinking(navigationLinks);
	}
	
	public static void SaveDesigners(DesignerObject[] designers) {
		productNavigationShopAcess.SaveDesignerInformation(designers);
	}
	
	public static void SaveShops(ShopObject[] shops) {
		productNavigationShopAcess.SaveShopInformation(shops);
	}
	
	#endregion
	
	#region Content
	
	public static ProductObject GetProductInformation(int internId) {
		return productNavigationShopAcess.ReadProductInformation(internId);
	}
	
	public static DesignerObject GetDesignerInformation(int designerId) {
		return productNavigationShopAcess.ReadDesignerInformation(designerId);
	}
	
	public static ShopObject GetShopInformation(int shopId) {
		return productNavigationShopAcess.ReadShopInformation(shopId);
	}
	
	public static ShopObject[] GetShopLocations() {
		return productNavigationShopAcess.ReadShopLocations();
	}
	
	#endregion
	
	#region Navigation
	
	// The top levels are chosen by the backend's menu_item values.
	public static NavigationPoint[] GetProductTopLevelNavigation() {
		return LoadThumbnails(productNavigationShopAcess.ReadTopNavigationPoints(language, "Catalogue"));
	}
	
	public static NavigationPoint[] GetInspirationTopLevelNavigation() {
		return LoadThumbnails(productNavigationShopAcess.ReadTopNavigationPoints(language, "Inspiration"));
	}
	
	public static NavigationPoint[] GetShopTopLevelNavigation() {
		return LoadThumbnails(productNavigationShopAcess.ReadTopNavigationPoints(language, "Shops"));
	}
	
	public static NavigationPoint[] GetVisualizeTopLevelNavigation() {
		return LoadThumbnails(productNavigationShopAcess.ReadTopNavigationPoints(language, "Catalogue"));
	}
	
	public static NavigationPoint[] GetNavigationUnderParent(int navigationId) {
		return LoadThumbnails(productNavigationShopAcess.ReadObjectsUnderParent(language, navigationId));
	}
	
	public static NavigationPoint[] GetNavigationUnderParentWith3dModell(int navigationId) {
		return LoadThumbnails(productNavigationShopAcess.ReadObjectsUnderParentWith3dModell(language, navigationId));
	}
	
	//every point handed out starts loading its thumbnail
	private static NavigationPoint[] LoadThumbnails(NavigationPoint[] navigationPoints) {
		for(int i = 0; i < navigationPoints.Length; i++) {
			navigationPoints[i].LoadImage();
		}
		
		return navigationPoints;
	}
	
	#endregion
	
	/// <summary>
	/// Opens the DatabaseError page, which restarts the app. The caller closes the connection after
	/// this, so it must not throw. Repeated calls during one failure open the page only once.
	/// </summary>
	public static void DataBaseFatalError(SQLiteConnection con) {
		Debug.LogWarning("Database fatal error");
		
		// The page's restart destroys the GUI_Handler it was opened on, which then compares equal to
		// null, so a failure after the restart opens the page again.
		if(errorPageHandler != null)
			return;
		
		errorPageHandler = Object.FindObjectOfType(typeof(GUI_Handler)) as GUI_Handler;
		
		if(errorPageHandler != null)
			errorPageHandler.NewPage(GUIPageToOpen.DatabaseError);
	}
}
