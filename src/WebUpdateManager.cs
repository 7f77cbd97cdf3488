/*
 * Downloads product data, then designers and shops, then navigation data, one request after
 * another. It checks each reply's signature and replaces the matching local database tables. A bar
 * and percentage text start at 20% and gain 20 points per finished request. The main menu loads
 * once all three requests are done, or once five seconds pass with no request finishing.
 * StartWebUpdate begins the chain and each request coroutine starts the next. Every request ends
 * in CheckForUpdateDone, which reads the shared completion flags and the timeout state.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using UnityEngine;
using JsonFx.Json;

public class WebUpdateManager : MonoBehaviour {
    /// <summary>
    /// Base addresses for API calls, images, asset bundles and scene saving; test mode replaces the
    /// image and asset ones.
    /// </summary>
    public static string updateAdress = "http://furnishing-backend.example/apibackend.php";
    public static string webImageAddress = "http://furnishing-backend.example/images/";
    public static string webAssetAddress = "http://furnishing-backend.example/AssetBundles/";
    public static string webSceneSaveAddress = "http://furnishing-backend.example/";
    /// <summary>
    /// Query suffix appended to every request.
    /// </summary>
    public static string clientVersion = "&clientversion=2.0";
    /// <summary>
    /// Query flag chosen by StartWebUpdate, true only when useInTestmode is set.
    /// </summary>
    private static string staging;
    /// <summary>
    /// Set by each request when it ends, successful or not; all three must be set for a normal
    /// finish.
    /// </summary>
    bool productsUpdated;
    bool navigationUpdated;
    bool designerUpdated;
    private UTF8Encoding utf8Encoder = new UTF8Encoding();
    public GameObject UpdateBarCube;
    public TextMesh ProzentText;
    /// <summary>
    /// Percentage shown in ProzentText, in steps of 20.
    /// </summary>
    public int updateProzent;
    public bool useInTestmode;
    /// <summary>
    /// Static copy of test mode for other code; StartWebUpdate sets it but never clears it.
    /// </summary>
    public static bool inTestMode;
    /// <summary>
    /// Set only by TimeOutCounter; once true, every later CheckForUpdateDone goes straight to
    /// loading the menu.
    /// </summary>
    private bool timeoutOrDone;
    /// <summary>
    /// Guards LoadLevel so the menu scene is requested only once.
    /// </summary>
    private bool levelLoading;

    /// <summary>
    /// Clears the three flags, picks the staging flag and addresses, and shows 20% with the bar at
    /// 0.2 width. It then starts the five-second timer and the product request.
    /// </summary>
    public void StartWebUpdate() {
        productsUpdated = false;
        navigationUpdated = false;
        designerUpdated = false;
        if(useInTestmode) {
            staging = "&superstaging=true";
            webImageAddress = "http://furnishing-backend.example/testimages/";
            webAssetAddress = "http://furnishing-backend.example/testAssetBundles/";
            inTestMode = true;
        } else {
            staging = "&superstaging=false";
        }
        UpdateBarCube.transform.localScale = new Vector3(0.2f, 1f, 1f);
        updateProzent = 20;
        ProzentText.text = updateProzent.ToString() + "%";
        TimePrints.PrintTime(this,"WebupdateManagerStart");
        StartTimeOutCounter();
        // Started by name, like the timer, so the chain's coroutines can be stopped by name.
        StartCoroutine("GetProductsJson");
    }

    private void StartTimeOutCounter() {
        // Stopping by name works because the timer is always started by name. Each restart
        // therefore cancels the pending timer and gives five fresh seconds.
        StopCoroutine("TimeOutCounter");
        StartCoroutine("TimeOutCounter");
    }

    /// <summary>
    /// Fires five seconds after the last restart, marks the timeout and forces the finish path.
    /// </summary>
    private IEnumerator TimeOutCounter() {
        yield return new WaitForSeconds(5f);
        timeoutOrDone = true;
        CheckForUpdateDone();
    }

    /// <summary>
    /// Called by the timer and after each request. After a timeout it sets 80% and loads the menu.
    /// Otherwise it restarts the timer, adds 20 points and 0.2 bar width, and loads the menu once
    /// all three flags are set. Example: 20% at start, 40% after products, 60% after designers, 80%
    /// after navigation, then load.
    /// </summary>
    private void CheckForUpdateDone() {
        // UpdateBarCube compares equal to null once destroyed, so calls arriving after that do
        // nothing.
        if(UpdateBarCube == null) {
            return;
        }
        if(timeoutOrDone) {
            updateProzent = 80;
            UpdateBarCube.transform.localScale = new Vector3(0.8f, 1f, 1f);
            ProzentText.text = updateProzent.ToString() + "%";
            StartCoroutine(LoadLevel());
            return;
        }else {
            StartTimeOutCounter();
            updateProzent += 20;
            UpdateBarCube.transform.localScale = new Vector3(UpdateBarCube.transform.localScale.x + 0.2f, 1f, 1f);
            ProzentText.text = updateProzent.ToString() + "%";
            if(productsUpdated && navigationUpdated && designerUpdated) {
                StartCoroutine(LoadLevel());
        }}
    }

    IEnumerator LoadLevel() {
        // Started by the timeout and by every request finishing after it, or by the last request and a
        // timeout firing while the menu loads: the menu is loaded once.
        if(levelLoading) yield break;
        levelLoading = true;
        AsyncOperation async = Application.LoadLevelAsync("MainMenu_Phone");
        yield return async;
        // Removing this component also stops any of its coroutines still running.
        Destroy(this);
    }

    /// <summary>
    /// Requests the product list. A transport error, an unparsable or unverified reply, or a failed
    /// build each report a database error, but the chain goes on: the flag is set, progress is
    /// checked and the designer request starts. The date is stored only on success.
    /// </summary>
    IEnumerator GetProductsJson() {
        bool success = false;
        // Empty, so it adds nothing to the query.
        string date = string.Empty;

        WWW wwwProductsJson = new WWW(updateAdress + "?action=products&prettyjson=0" + clientVersion + date + staging);
        yield return wwwProductsJson;
        if(wwwProductsJson.error == null) {
            Debug.Log(wwwProductsJson.text);
            string jsonString = utf8Encoder.GetString(utf8Encoder.GetBytes(wwwProductsJson.text));
            Hashtable table = ParseString(jsonString);

            if(table != null) {
                success = CreateProductObject(table);
                if(!success) {
                    ErrorHandler.reportDatabaseError(false);
                }
            }
            else
            {
                ErrorHandler.reportDatabaseError(false);
            }
}else
        {
            ErrorHandler.reportDatabaseError(false);
        }
        productsUpdated = true;
        CheckForUpdateDone();
        if(success) {
            // Stores the UTC time as yyyy/MM/dd HH:mm:ss, with the space written as %20, the
            // URL-encoded form of a space.
            DateTime timeNow = DateTime.UtcNow;
            string timeString = timeNow.ToString("yyyy/MM/dd HH:mm:ss");
            timeString = timeString.Replace(" ", "%20");
            PlayerPrefs.SetString("productDate", timeString);
        }
        StartCoroutine("GetDesignerJson");
    }
    /// <summary>
    /// Last request in the chain: it stores its date before setting its flag and checking progress,
    /// and starts no further request.
    /// </summary>
    IEnumerator GetNavigationJson() {
        bool success = false;
        string date = string.Empty;

        WWW wwwNavigationJson = new WWW(updateAdress + "?action=navigation&prettyjson=0&" + clientVersion + date + staging);
        yield return wwwNavigationJson;
        if(wwwNavigationJson.error == null) {
            string jsonString = utf8Encoder.GetString(utf8Encoder.GetBytes(wwwNavigationJson.text));
            Hashtable table = ParseString(jsonString);
            if(table != null) {
                success = CreateNavigationMenuObject(table);
                // The link builder runs before success is tested, so both builders run and both
                // must succeed for the date to be stored.
                if(CreateNavigationLinkObject(table) && success) {
                    success = true;
                }
                else {
                    ErrorHandler.reportDatabaseError(false);
                    success = false;
                }
        }}
        else
        {
            ErrorHandler.reportDatabaseError(false);
        }

        if(success) {
            DateTime timeNow = DateTime.UtcNow;
            string timeString = timeNow.ToString("yyyy/MM/dd HH:mm:ss");
            timeString = timeString.Replace(" ", "%20");
            PlayerPrefs.SetString("navigationDate", timeString);
        }
        navigationUpdated = true;
        CheckForUpdateDone();
    }

    /// <summary>
    /// Designers and shops come from one reply. Success needs both builders, and the shop builder
    /// runs even when designers failed. It ends by starting the navigation request.
    /// </summary>
    IEnumerator GetDesignerJson() {
        bool success = false;
        string date = string.Empty;

        WWW wwwDesignerandShopJson = new WWW(updateAdress + "?action=designersandshops&prettyjson=0&" + clientVersion + date + staging);
        yield return wwwDesignerandShopJson;
        if(wwwDesignerandShopJson.error == null) {
            string jsonString = utf8Encoder.GetString(utf8Encoder.GetBytes(wwwDesignerandShopJson.text));
            Hashtable table = ParseString(jsonString);
            if(table != null) {
                success = CreateDesignerObject(table);
                if(CreateShopObject(table) && success) {
                    success = true;
                }else {
                    ErrorHandler.reportDatabaseError(false);
                    success = false;
                }
            }
        }else {
            ErrorHandler.reportDatabaseError(false);
        }
        designerUpdated = true;
        CheckForUpdateDone();
        if(success) {
            DateTime timeNow = DateTime.UtcNow;
            string timeString = timeNow.ToString("yyyy/MM/dd HH:mm:ss");
            timeString = timeString.Replace(" ", "%20");
            PlayerPrefs.SetString("designerAndShopDate", timeString);
        }
        StartCoroutine("GetNavigationJson");
    }

    /// <summary>
    /// Returns the table only when the reply has a non-empty signature equal to
    /// MD5Hasher.GetSignature of the raw data text cut out by JsonHelper. Otherwise it logs a
    /// warning and returns null. A reply JsonHelper could not parse leaves signature null, so it
    /// ends here too.
    /// </summary>
    Hashtable ParseString(string jsonString) {
        JsonHelper helper;
        Debug.Log(jsonString);
        try {
            helper = new JsonHelper(jsonString);
        } catch(Exception e) {
            Debug.Log(e.Message);
            return null;
        }
        if(helper.signature != null && helper.signature != string.Empty) {
            if(helper.signature == MD5Hasher.GetSignature(helper.data)) {
                return helper.table;
            }
        }
        Debug.LogWarning("SecurityBreach");
        return null;
    }

    /// <summary>
    /// Builds one ProductObject per entry of data.products, with data.products_count as the count.
    /// Numbers arrive as strings and most are read with int.Parse. Any missing or malformed field
    /// throws before the product table is cleared, so the stored rows stay and false is returned. A
    /// count of "2" with only one entry fails at index 1. A count of "0" clears the table and saves
    /// an empty array.
    /// </summary>
    bool CreateProductObject(Hashtable table) {
        try {
            int productCount = int.Parse((((IDictionary)(table["data"])))["products_count"] as string);
            ProductObject[] products = new ProductObject[productCount];
            for(int i = 0; i < productCount; i++) {
                products[i] = new ProductObject();
                IDictionary tmp = (((IDictionary)(table["data"]))["products"] as object[])[i] as IDictionary;
                products[i].ID_intern = int.Parse(tmp[("ID_intern")] as string);
                products[i].product_ID= tmp["product_ID"] as string;
                // In test mode every product is activated without reading product_activated;
                // otherwise 0 means inactive and any other number active.
                if(!useInTestmode) {
                    if(int.Parse(tmp["product_activated"] as string) == 0) {
                        products[i].product_activated = false;
                    }
                    else {
                        products[i].product_activated = true;
                    }
                }else {
                    products[i].product_activated = true;
                }
                products[i].product_name_de = tmp["product_name_de"] as string;
                products[i].product_name_fr = tmp["product_name_fr"] as string;
                products[i].product_name_it = tmp["product_name_it"] as string;
                products[i].product_header_de = tmp["product_header_de"] as string;
                products[i].product_header_fr = tmp["product_header_fr"] as string;
                products[i].product_header_it = tmp["product_header_it"] as string;
                products[i].product_designer = tmp["product_designer"] as string;
                // Convert accepts either a JSON number or a numeric string here, and gives 0 for a
                // missing key.
                products[i].designer_ID = Convert.ToInt32(tmp["designer_ID"]);
                products[i].product_price = tmp["product_price"] as string;
                products[i].product_description_de = tmp["product_description_de"] as string;
                products[i].product_description_fr = tmp["product_description_fr"] as string;
                products[i].product_description_it = tmp["product_description_it"] as string;
                products[i].URL_de = tmp["URL_de"] as string;
                products[i].URL_fr = tmp["URL_fr"] as string;
                products[i].URL_it = tmp["URL_it"] as string;
                products[i].modell_version = int.Parse(tmp["modell_version"] as string);
                products[i].modell_path = tmp["modell_path"] as string;
                products[i].image_version = int.Parse(tmp["image_version"] as string);
                // The stored image_path is read from the product_image_path key.
                products[i].image_path = tmp["product_image_path"] as string;
                products[i].date_change = tmp["date_change"] as string;
            }
            DatabaseManager.ClearProductTable();
            DatabaseManager.SaveProducts(products);
        } catch(Exception e) {
            Debug.Log(e.Message);
            return false;
        }
        return true;
    }
    /// <summary>
    /// Same build-then-replace pattern for navigation entries. Most numbers use TryParse, which
    /// writes 0 when a value is missing or non-numeric instead of failing. 3D_modell is read
    /// strictly, so a bad value fails the whole batch and keeps the old table.
    /// </summary>
    bool CreateNavigationMenuObject(Hashtable table) {
        try {
            int navigationCount = int.Parse((((IDictionary)(table["data"])))["navigationinfos_count"] as string);
            NavigationMenuObject[] navigationMenus = new NavigationMenuObject[navigationCount];
            for(int i = 0; i < navigationCount; i++) {
                navigationMenus[i] = new NavigationMenuObject();
                int parsedValue = 0;
                IDictionary tmp = (((IDictionary)(table["data"]))["navigationinfos"] as object[])[i] as IDictionary;
                int.TryParse(tmp[("navigation_ID")] as string, out parsedValue);
                navigationMenus[i].navigation_ID = parsedValue;
                
                parsedValue = -1;
                int.TryParse(tmp["navparent_ID"] as string, out parsedValue);
                navigationMenus[i].navparent_ID = parsedValue;
                
                parsedValue = 0;
                int.TryParse(tmp["order"] as string, out parsedValue);
                navigationMenus[i].folderOrder = parsedValue;
                navigationMenus[i].image_path = tmp["thumbnail"] as string;	
                parsedValue = 0;
                int.TryParse(tmp["thumbnail_version"] as string, out parsedValue);
                navigationMenus[i].image_version = parsedValue;
                if(int.Parse(tmp["3D_modell"] as string) == 0) {
                    navigationMenus[i].has3D_modell = false;
                } else {
                    navigationMenus[i].has3D_modell = true;
                }
                navigationMenus[i].header_de = tmp["header_de"] as string;
                navigationMenus[i].header_fr = tmp["header_fr"] as string;
                navigationMenus[i].header_it = tmp["header_it"] as string;
                navigationMenus[i].header_en = tmp["header_en"] as string;
                navigationMenus[i].menu_item = tmp["menu_item"] as string;
            }
            DatabaseManager.ClearNavigationTable();
            DatabaseManager.SaveNavigationMenu(navigationMenus);
        }catch(Exception e) {
            Debug.Log(e.Message);
            return false;
        }
        return true;
    }
    /// <summary>
    /// Builds links between navigation entries and products. Every id falls back to 0 through
    /// TryParse except designer_ID. That value is parsed strictly and fails the whole batch,
    /// leaving the old link table, when missing or non-numeric. ID_intern_navigation is stored as
    /// AutoincrementID.
    /// </summary>
    bool CreateNavigationLinkObject(Hashtable table) {
        try {
            int linkCount = int.Parse((((IDictionary)(table["data"])))["navigationproducts_count"] as string);
            NavigationLinkObject[] navigationLinks = new NavigationLinkObject[linkCount];
            for(int i = 0; i < linkCount; i++) {
                navigationLinks[i] = new NavigationLinkObject();
                int parsedValue = 0;
                IDictionary tmp = (((IDictionary)(table["data"]))["navigationproducts"] as object[])[i] as IDictionary;
                int.TryParse(tmp[("ID_intern_navigation")] as string, out parsedValue);
                navigationLinks[i].AutoincrementID = parsedValue;
                parsedValue = -1;
                int.TryParse(tmp["navigation_ID"] as string, out parsedValue);
                navigationLinks[i].navigation_ID = parsedValue;
                parsedValue = 0;
                int.TryParse(tmp["order"] as string, out parsedValue);
                navigationLinks[i].folderOrder = parsedValue;
                parsedValue = 0;
                int.TryParse(tmp["shop_ID"] as string, out parsedValue);
                navigationLinks[i].shop_ID = parsedValue;
                parsedValue = 0;
                int.TryParse(tmp["ID_intern"] as string, out parsedValue);
                navigationLinks[i].intern_ID = parsedValue;
                navigationLinks[i].designer_ID = int.Parse(tmp["designer_ID"] as string);
            }
            DatabaseManager.ClearNavigationLinkTable();
            DatabaseManager.SaveNavigationLink(navigationLinks);
        }catch(Exception e) {
            Debug.Log(e.Message);
            return false;
        }
        return true;
    }
    /// <summary>
    /// designer_ID and designer_activated are required, and a bad value in either fails the batch;
    /// designer_image_version falls back to 0.
    /// </summary>
    bool CreateDesignerObject(Hashtable table) {
        try {
            int designerCount = int.Parse((((IDictionary)(table["data"])))["designers_count"] as string);
            DesignerObject[] designers = new DesignerObject[designerCount];
            for(int i = 0; i < designerCount; i++) {
                designers[i] = new DesignerObject();
                IDictionary tmp = (((IDictionary)(table["data"]))["designers"] as object[])[i] as IDictionary;
                designers[i].designer_ID = int.Parse(tmp[("designer_ID")] as string);
                if(int.Parse(tmp["designer_activated"] as string) == 0) {
                    designers[i].designer_activated = false;
                }else {
                    designers[i].designer_activated = true;
                }
                designers[i].designer_name = tmp["designer_name"] as string;
                designers[i].designer_header = tmp["designer_header"] as string;
                designers[i].designer_description_de = tmp["designer_description_de"] as string;
                designers[i].designer_description_fr = tmp["designer_description_fr"] as string;
                designers[i].designer_description_it = tmp["designer_description_it"] as string;
                designers[i].designer_image_path = tmp["designer_image_path"] as string;
                int parsedValue = 0;
                int.TryParse(tmp["designer_image_version"] as string, out parsedValue);
                designers[i].designer_image_version = parsedValue;
            }
            DatabaseManager.ClearDesignerTable();
            DatabaseManager.SaveDesigners(designers);
        }catch(Exception e) {
            Debug.Log(e.Message);
            return false;
        }
        return true;
    }
    /// <summary>
    /// Builds shops with the same replace-after-build pattern. The address keys feed the
    /// shop_adress fields and opening hours are kept as text. shop_ID, shop_activated and
    /// shop_image_version are required.
    /// </summary>
    bool CreateShopObject(Hashtable table) {
        try {
            int shopCount = int.Parse((((IDictionary)(table["data"])))["shops_count"] as string);
            ShopObject[] shops = new ShopObject[shopCount];
            for(int i = 0; i < shopCount; i++) {
                shops[i] = new ShopObject();
                IDictionary tmp = (((IDictionary)(table["data"]))["shops"] as object[])[i] as IDictionary;
                shops[i].shop_ID = int.Parse(tmp[("shop_ID")] as string);
                if(int.Parse(tmp["shop_activated"] as string) == 0) {
                    shops[i].shop_activated = false;
                } else {
                    shops[i].shop_activated = true;
                }
                shops[i].shop_name_de = tmp["shop_name_de"] as string;
                shops[i].shop_name_fr = tmp["shop_name_fr"] as string;
                shops[i].shop_name_it = tmp["shop_name_it"] as string;
                shops[i].shop_adress1 = tmp["shop_address1"] as string;
                shops[i].shop_adress2 = tmp["shop_address2"] as string;
                shops[i].shop_zip_de = tmp["shop_zip_de"] as string;
                shops[i].shop_zip_fr = tmp["shop_zip_fr"] as string;
                shops[i].shop_zip_it = tmp["shop_zip_it"] as string;
                shops[i].shop_tel = tmp["shop_tel"] as string;
                shops[i].shop_description_de = tmp["shop_description_de"] as string;
                shops[i].shop_description_fr = tmp["shop_description_fr"] as string;
                shops[i].shop_description_it = tmp["shop_description_it"] as string;
                // The invariant culture makes "47.5" read as 47.5 even when the device culture
                // uses a comma as decimal separator.
                shops[i].shop_lat = float.Parse(tmp["shop_lat"] as string, CultureInfo.InvariantCulture);
                shops[i].shop_long = float.Parse(tmp["shop_long"] as string, CultureInfo.InvariantCulture);
                shops[i].mo_from = tmp["mo_from"] as string;
                shops[i].mo_to = tmp["mo_to"] as string;
                shops[i].tu_from = tmp["tu_from"] as string;
                shops[i].tu_to = tmp["tu_to"] as string;
                shops[i].we_from = tmp["we_from"] as string;
                shops[i].we_to = tmp["we_to"] as string;
                shops[i].th_from = tmp["th_from"] as string;
                shops[i].th_to = tmp["th_to"] as string;
                shops[i].fr_from = tmp["fr_from"] as string;
                shops[i].fr_to = tmp["fr_to"] as string;
                shops[i].sa_from = tmp["sa_from"] as string; 
                shops[i].sa_to = tmp["sa_to"] as string;
                shops[i].shop_image_path = tmp["shop_image_path"] as string;
                shops[i].shop_image_version = int.Parse(tmp["shop_image_version"] as string);
            }
            DatabaseManager.ClearShopsTable();
            DatabaseManager.SaveShops(shops);
        }catch(Exception e) {
            Debug.Log(e.Message);
            return false;
        }
        return true;
    }
}
