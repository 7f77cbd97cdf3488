/*
 * Finds the shop nearest to the device and reports it through the static OnLocationFound event. A
 * LocationFinder instance must have started first, because its Start keeps it across scene loads
 * and makes it the coroutine host for the static methods. A call within 300 seconds of the last
 * successful search replays the saved shop after 1.5 seconds. Otherwise it starts the location
 * service, waits for a fix and picks the nearest shop.
 */
using UnityEngine;
using System.Collections;

public class LocationFinder : MonoBehaviour
{
    //"Cooldown", because is Searching for Location is slow and, well, not really exactly at all
    public static float waitTime = 9.5f;
    /// <summary>
    /// Starting at -300 makes the first call do a real search: at Time.time 0 the check is 0 &gt;
    /// 0, which is false.
    /// </summary>
    static float locationTimestamp = -300;

    static GUI_Handler menuHandeler;

    public delegate void LocationSearchEventHandler(bool success, int shopId);
    public static event LocationSearchEventHandler OnLocationFound;

    static MonoBehaviour callerScript;

    static int savedShopId;

    void Start() {
        DontDestroyOnLoad(this);
        callerScript = this;
    }

    public static void GetNextShopLocation(GUI_Handler callingHandler) {
        menuHandeler = callingHandler;

        if (locationTimestamp + 300 > Time.time) {
            callerScript.StartCoroutine(ReportSavedShop());
        }
        else {
            Input.location.Start(500f);
            callerScript.StartCoroutine(CheckForLocationUpdate());
        }
    }

    static IEnumerator ReportSavedShop() {
        yield return new WaitForSeconds(1.5f);
        if (OnLocationFound != null)
            OnLocationFound(true, savedShopId);
    }

    static IEnumerator CheckForLocationUpdate() {
        float startTime = Time.time;
        yield return new WaitForSeconds(2);
        // Waits 2 seconds, then polls every 0.3 seconds while the service is still initializing,
        // giving up once waitTime has passed since the start.
        while (Input.location.status == LocationServiceStatus.Initializing && startTime + waitTime > Time.time) {
            yield return new WaitForSeconds(0.3f);
        }

        if (Input.location.status == LocationServiceStatus.Running) {
            int shopId = LocationSearchSuccessful();
            if (OnLocationFound != null)
                OnLocationFound(true, shopId);
        }
        else {
            LocationSearchFailed();
            if (OnLocationFound != null)
                OnLocationFound(false, 0);
        }

        Input.location.Stop();
    }

    static int LocationSearchSuccessful() {
        ShopObject[] shops = DatabaseManager.GetShopLocations();

        float shortestVectorSqrLength = float.PositiveInfinity;
        // With no shops the result stays 0; distance is the squared difference in degrees of
        // longitude and latitude.
        int closestShop = 0;

        foreach (ShopObject s in shops) {
            Vector2 shopPosition = new Vector2(s.shop_long, s.shop_lat);
            float dif = (shopPosition - new Vector2(Input.location.lastData.longitude, Input.location.lastData.latitude)).sqrMagnitude;

            if (dif < shortestVectorSqrLength) {
                closestShop = s.shop_ID;
                shortestVectorSqrLength = dif;
            }
        }

        locationTimestamp = Time.time;
        savedShopId = closestShop;

        ActiveObjects.shop = closestShop;

        return closestShop;
    }

    static void LocationSearchFailed() {
        Debug.Log("LocationService Failed");
    }
}
