using System.Collections;
using UnityEngine;

/// <summary>
/// Manager for all Strings that should be diptalayed ingame.
/// </summary>
public class LanguageManager : MonoBehaviour {

	/// <summary>
	/// when false the default Languages in instantly loaded in
	/// </summary>
	public bool detectLanguage = true;
	public SystemLanguage defaultLanguage;

	/// <summary>
	/// Path to the Data that should be loaded
	/// </summary>
	public string relativePath;
	/// <summary>
	/// Filename of the Datafile without extension and LanguageString
	/// </summary>
	public string languageFileName;

	/// <summary>
	/// Static copies of the inspector values let the static getters work without an instance
	/// reference.
	/// </summary>
	private static SystemLanguage _detectedLanguage;
	private static SystemLanguage _defaultLanguage;

	private static string _relativePath;
	private static string _languageFileName;
	private static string FilePath;

	/// <summary>
	/// On awake detect the Devices language and loads in the strings necesary.
	/// </summary>
	private void Awake() {
		DontDestroyOnLoad(gameObject);

		if (detectLanguage) {
			_detectedLanguage = Application.systemLanguage;
		} else {
			_detectedLanguage = SystemLanguage.Unknown;
		}

		_defaultLanguage = defaultLanguage;
		_relativePath = relativePath;
		_languageFileName = languageFileName;

		// Deserializing an empty string, which GetLanguageString returns when no file is found,
		// depends on how JsonReader handles empty input.
		activeLanguage = JsonFx.Json.JsonReader.Deserialize<Hashtable>(GetLanguageString());

		Resources.UnloadUnusedAssets();
	}

	public void ChangeLanguage(SystemLanguage Language) {

		_detectedLanguage = Language;

		// The inspector fields are copied again so that changes made to them since Awake take
		// effect.
		_defaultLanguage = defaultLanguage;
		_relativePath = relativePath;
		_languageFileName = languageFileName;

		activeLanguage = JsonFx.Json.JsonReader.Deserialize<Hashtable>(GetLanguageString());

		Resources.UnloadUnusedAssets();
	}

	/// <summary>
	/// Gets the Path to the right Data for the language
	/// </summary>
	/// <returns>Path string</returns>
	private string GetLanguageString() {

        // The file is looked up as relativePath/languageFileName_Language, for example
        // Lang/texts_German.
        string completePath = _relativePath + "/" + _languageFileName + "_" + _detectedLanguage.ToString();

        Object loadedFile = Resources.Load(completePath);

		//if there is a file, laod it and cancel out
		if (loadedFile != null && loadedFile.GetType() == typeof(TextAsset)) {
			return (loadedFile as TextAsset).text;
		} else {
			// This overwrites the detected language, so usedLanguage reports the fallback language
			// actually loaded, not the one requested.
			_detectedLanguage = _defaultLanguage;
			loadedFile = Resources.Load(_relativePath + "/" + _languageFileName + "_" + _detectedLanguage.ToString());

			if (loadedFile != null && loadedFile.GetType() == typeof(TextAsset)) {
				return (loadedFile as TextAsset).text;
			} else {
				Debug.LogWarning("LanguageFile Could not be loaded, check if default Language is set up Correctly");
				return string.Empty;
			}
		}
	}

	/// <summary>
	/// returns a string in accordance with the detected / selected Language
	/// </summary>
	/// <returns>The to key.</returns>
	public static string GetString(string key) {

		// A missing key logs a warning and returns an empty string rather than throwing.
		if (activeLanguage.ContainsKey(key)) {
			return (string)activeLanguage[key];
		} else {
			Debug.LogWarning("Key does not exist");
			return string.Empty;
		}
	}

	public static SystemLanguage GetUsedLanguage() {
		return _detectedLanguage;
	}

	public static SystemLanguage usedLanguage {
		get {
			return _detectedLanguage;
		}
	}

	/// <summary>
	/// Get a Texture from Resources for the detected language
	/// </summary>
	/// <returns>the matching Texture.</returns>
	public static Texture GetTexture(string key) {

		// Textures have no fallback to the default language; if none exists for the detected
		// language, null is returned.
		Object loadedFile = Resources.Load(_relativePath + "/" + key + "_" + _detectedLanguage.ToString());

		if (loadedFile != null && loadedFile is Texture) {
			return loadedFile as Texture;
		} else {
			
			Debug.LogWarning("Texture does not exist");
			return null;
		}
	}

	/// <summary>
	/// Get a Texture from Resources for the detected language
	/// </summary>
	/// <returns>the matching Texture.</returns>
	public static Texture2D GetTexture2D(string key) {
		
		Object loadedFile = Resources.Load(_relativePath + "/" + key + "_" + _detectedLanguage.ToString());
		
		// An exact type match is required here, so subclasses of Texture2D are rejected, while
		// GetTexture accepts any Texture.
		if (loadedFile != null && loadedFile.GetType() == typeof(Texture2D)) {
			return loadedFile as Texture2D;
		} else {
			Debug.LogWarning("Texture2D does not exist"); 
			return null;
		}
	}

	private void PrintTimeStamp() {
		System.DateTime timeNow = System.DateTime.Now;
		print(timeNow.Minute.ToString() + ": " + timeNow.Second.ToString() + "." + timeNow.Millisecond.ToString());
	}

	private static Hashtable activeLanguage = new Hashtable();
}
