/*
 * Downloads a news JSON for the current language and publishes the news text and address through
 * static properties and events. A download happens on Awake only once the five-minute cache time
 * has passed; newsTime starts at 0, so the first Awake always loads.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using JsonFx.Json;

public class NewsLoader : MonoBehaviour
{
    public delegate void NewsLoadedEventHandler(string newsString);
    public static event NewsLoadedEventHandler OnNewsLoaded;
    public static event NewsLoadedEventHandler OnNewsLoadfailed;

    public static string newsServerAdress = "http://news.example/news";

    static double newsTime;

    static bool _newsAvailable = false;
    static string _newsString;
    static string _adressString;

    public static bool newsAvailable {
        get {
            return _newsAvailable;
        }
    }
    public static string newsString {
        get {
            return _newsString;
        }
    }

    public static string adressString {
        get {
            return _adressString;
        }
    }

    void Awake() {
        if (newsTime < UnixTimeNow())
        {
            _newsAvailable = false;
            this.StartCoroutine("NewsDownloadCoroutine");
        }
    }

    IEnumerator NewsDownloadCoroutine()
    {
        string language = string.Empty;
        // French maps to "fr", Italian to "it", and every other language to "de".
        switch (LanguageManager.usedLanguage)
        {
            case SystemLanguage.French:
                language = "fr";
                break;
            case SystemLanguage.Italian:
                language = "it";
                break;
            default:
                language = "de";
                break;
        }

        WWW newsWWW = new WWW(newsServerAdress + "/" + language + "/news.json");
        yield return newsWWW;

        // On a transport error newsTime is left as it was, so the next Awake tries again.
        if (newsWWW.error != null)
        {
            _newsString = string.Empty;
            _adressString = string.Empty;
            _newsAvailable = false;
            if (OnNewsLoadfailed != null)
                OnNewsLoadfailed(newsWWW.error);
            yield break;
        }

        // Any response, even an empty or "Not Found" body, holds off further downloads for 300
        // seconds.
        newsTime = UnixTimeNow() + 300;

        if (newsWWW.text.Contains("Not Found") || newsWWW.text == string.Empty || newsWWW.text == " ")
        {
            _newsString = string.Empty;
            _adressString = string.Empty;
            _newsAvailable = false;
            if (OnNewsLoaded != null)
                OnNewsLoaded(string.Empty);
            yield break;
        }

        ParseNewsString(newsWWW.text);
    }

    void ParseNewsString(string rawData) {
        try
        {
            Hashtable dic = JsonReader.Deserialize<Hashtable>(rawData);

            // Both keys must be present; a value that is not a string becomes null through the as
            // cast.
            _newsAvailable = (dic.Contains("news") && (dic.Contains("address"))) ? true : false;
            _newsString = _newsAvailable ? dic["news"] as string : string.Empty;
            _adressString = _newsAvailable ? dic["address"] as string : string.Empty;
        }
        catch (System.Exception e)
        {
            // After a parse failure the fields keep their earlier values, but _newsAvailable was
            // cleared in Awake, so no event is raised.
            Debug.Log(e);
        }

        if (_newsAvailable && OnNewsLoaded != null)
            OnNewsLoaded(_newsString);
    }

    static long UnixTimeNow()
    {
        // The 1970 epoch is subtracted from the current UTC time and truncated to whole seconds.
        System.TimeSpan timeSpan = (System.DateTime.UtcNow - new System.DateTime(1970, 1, 1, 0, 0, 0));
        return (long)timeSpan.TotalSeconds;
    }
}
