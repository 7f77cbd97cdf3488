/*
 * Builds the app's storage folders under Application.persistentDataPath and reads and writes
 * downloaded assets, images and image bundles together with small text files holding their
 * versions. The static constructor creates the Assets, saveData and Images folders if they are
 * missing, and the path properties fill their cached values on first use. A version file holds
 * either the version number or "NOTEXIST " followed by it. The is...VersionNewer methods strip
 * that marker, parse the number and report whether the requested version is higher, so asset and
 * image saves write only when the version is newer. Most writes are skipped while
 * WebUpdateManager.inTestMode is set.
 */
using UnityEngine;
using System;
using System.IO;
using System.Text;

public static class FileManager {
	
	private static string _documentPath;
	
	private static string _assetPath;
	
	private static string _savePath;
	
	private static string _imagePath;
	
	/// <summary>
	/// Fields start as string.Empty, which the getters treat as not yet resolved. SetupFolders then
	/// creates any missing folders.
	/// </summary>
	static FileManager() {
		_documentPath = string.Empty;
		_assetPath = string.Empty;
		_savePath = string.Empty;
		_imagePath = string.Empty;
		SetupFolders();
	}
	
	//Public Variables
	
	public static string documentPath {
		// Resolved once from persistentDataPath and cached.
		get {
			if(_documentPath == string.Empty) {
				_documentPath = GetDocumentsPath();
			}
			
			return _documentPath; 
		}
	}
	
	public static string assetPath {
		get {
			if(_assetPath == string.Empty) {
				SetupAssetFolder();
				// GetiPhoneCachesPath returns documentPath, so assets and images also live under
				// persistentDataPath, in "Assets/" and "Images/".
				_assetPath = GetiPhoneCachesPath()+"Assets/";
			}
			
			return _assetPath; 
		}
	}
	
	public static string savePath {
		get {
			if(_savePath == string.Empty) {
				SetupSaveFolder();					
				_savePath = documentPath+"saveData/";
			}
			
			return _savePath; 
		}
	}
	
	public static string imagePath {
		get {
			if(_imagePath == string.Empty) {
				SetupImageFolder();
				_imagePath = GetiPhoneCachesPath()+"Images/";
			}
							
			return _imagePath; 
		}
	}
	
	//Public Methods
	public static void SetupFolders() {
		// Each Setup method sets its path field only when it has just created the folder. For a
		// folder that already exists, the field stays empty until its property getter fills it.
		_documentPath = GetDocumentsPath();
		SetupAssetFolder();
		SetupSaveFolder();
		SetupImageFolder();
	}
	
	//Private Methods
	private static string GetDocumentsPath() {
		return Application.persistentDataPath + "/";		
	}
	
	private static string GetiPhoneCachesPath() {
		return documentPath;
	}
	
	private static void SetupAssetFolder() {

		// The early return leaves _assetPath unset; the assetPath getter builds the same path
		// later.
		if(Directory.Exists(documentPath + "Assets")) {
			return;
		}
		
		DirectoryInfo tempDirInfo = new DirectoryInfo(documentPath);
		
		tempDirInfo.CreateSubdirectory("Assets");
		
		_assetPath = documentPath+"Assets/";
	}
	
	private static void SetupSaveFolder() {
		if(Directory.Exists(documentPath + "saveData")) {
			return;
		}
		
		DirectoryInfo tempDirInfo = new DirectoryInfo(documentPath);
		
		tempDirInfo.CreateSubdirectory("saveData");
		
		_savePath = _documentPath + "saveData/";
	}
	
	private static void SetupImageFolder() {
		if(Directory.Exists(documentPath + "Images")) {
			return;
		}
		
		DirectoryInfo tempDirInfo = new DirectoryInfo(documentPath);
		
		tempDirInfo.CreateSubdirectory("Images");
		
		_imagePath = documentPath+"Images/";
	}
	
	#region Asset Methods
	
	/// <summary>
	/// The subfolder is created even when the version check then declines the write.
	/// </summary>
	public static void saveAssetToDevice(byte[] asset, AssetDownloadValues assetInformation) {
		
		if(!Directory.Exists(assetPath + assetInformation.assetPath)) {
			DirectoryInfo tempDirInfo = new DirectoryInfo(assetPath);
		
			tempDirInfo.CreateSubdirectory(assetInformation.assetPath);	
		}


		if(!isAssetVersionNewer(assetInformation)) {
			return;
		}
		
		File.WriteAllBytes(assetPath+assetInformation.assetPath+"/"+assetInformation.assetName, asset);
		// One AssetVersion.txt per asset folder, so all assets saved in the same folder share one
		// version record.
		File.WriteAllText(assetPath+assetInformation.assetPath+"/AssetVersion.txt", assetInformation.assetVersion+"", Encoding.UTF8);
	}
	
	
	/// <summary>
	/// A missing version file counts as newer, so the first download is always written.
	/// </summary>
	public static bool isAssetVersionNewer(AssetDownloadValues assetInformation) {
		
		if(!File.Exists(assetPath + assetInformation.assetPath + "/AssetVersion.txt")) {
			return true;
		}
		
		string tempText = File.ReadAllText(assetPath+assetInformation.assetPath+"/AssetVersion.txt", Encoding.UTF8);
		
		if(tempText.Contains("NOTEXIST")) {
			tempText = tempText.Replace("NOTEXIST ", string.Empty);
		}

		float tempVersion = 0f;
		// If parsing fails, TryParse leaves tempVersion at 0, so any positive requested version
		// counts as newer.
		float.TryParse(tempText, out tempVersion);
		
		// Example: the file holds "NOTEXIST 3". The marker is stripped to 3, so version 4 returns
		// true and version 3 returns false.
		if(tempVersion < assetInformation.assetVersion) {
			return true;
		} else {
			return false;
		}
	}
	
	public static void MarkAssetAsNotExistant(AssetDownloadValues assetInformation) {
		
		if(WebUpdateManager.inTestMode)
			return;
		
		if(!Directory.Exists(assetPath + assetInformation.assetPath)) {
			DirectoryInfo tempDirInfo = new DirectoryInfo(assetPath);
		
			tempDirInfo.CreateSubdirectory(assetInformation.assetPath);	
		}
		
		// After this mark, isAssetVersionNewer reports false for this version and true only for a
		// higher one.
		File.WriteAllText(assetPath+assetInformation.assetPath+"/AssetVersion.txt", "NOTEXIST " + assetInformation.assetVersion, Encoding.UTF8);
		
	}
	
	public static bool doesAssetExist(AssetDownloadValues assetInformation) {

		if(File.Exists(assetPath+assetInformation.assetPath+"/"+assetInformation.assetName)) {
			return true;
		} else {
			return false;
		}
	}
	
	#endregion
	
	#region Image Methods
	
	public static void saveImagetoDevice(byte[] image, ImageDownloadValues imageInformation) {
		
		if(WebUpdateManager.inTestMode)
			return;
		
		
		if(!Directory.Exists(imagePath + imageInformation.imagePath)) {
			DirectoryInfo tempDirInfo = new DirectoryInfo(imagePath);
		
			tempDirInfo.CreateSubdirectory(imageInformation.imagePath);	
		}
		
		if(!isImageVersionNewer(imageInformation)) {
			return;
		}
		
		File.WriteAllBytes(imagePath+imageInformation.imagePath+"/"+imageInformation.imageName, image);
		// Each image has its own version file, named after the image with ".txt" appended.
		File.WriteAllText(imagePath+imageInformation.imagePath+"/"+imageInformation.imageName+".txt", imageInformation.imageVersion+"", Encoding.UTF8);
	}
	
	public static void MarkImageAsNotExistant(ImageDownloadValues imageInformation) {
		
		if(WebUpdateManager.inTestMode)
			return;
		
		if(!Directory.Exists(imagePath + imageInformation.imagePath)) {
			DirectoryInfo tempDirInfo = new DirectoryInfo(imagePath);
		
			tempDirInfo.CreateSubdirectory(imageInformation.imagePath);	
		}
		
		File.WriteAllText(imagePath+imageInformation.imagePath+"/"+imageInformation.imageName+".txt", "NOTEXIST " + imageInformation.imageVersion, Encoding.UTF8);
		
	}
	
	/// <summary>
	/// ReadAllText throws FileNotFoundException when the version file is missing, so callers need
	/// that file to exist.
	/// </summary>
	public static bool IsImageFlaggedAsNotExist(ImageDownloadValues imageInformation) {
		
		string tempStr = File.ReadAllText(imagePath+imageInformation.imagePath+"/"+imageInformation.imageName+".txt", Encoding.UTF8);
		
		if(tempStr.Contains("NOTEXIST")) {
			return true;
		} else {
			return false;
		}
		
	}
	
	/// <summary>
	/// Same rule as isAssetVersionNewer: no file means newer, the marker is stripped, and an
	/// unparsable text counts as version 0.
	/// </summary>
	public static bool isImageVersionNewer(ImageDownloadValues imageInformation) {
		
		if(!File.Exists(imagePath + imageInformation.imagePath + "/" + imageInformation.imageName+".txt")) {
			return true;
		}
		
		string tempText = File.ReadAllText(imagePath+imageInformation.imagePath+"/"+imageInformation.imageName+".txt", Encoding.UTF8);
		
		if(tempText.Contains("NOTEXIST ")) {
			tempText = tempText.Replace("NOTEXIST ", string.Empty);
		}

		float tempVersion = 0f;
		
		
		
		float.TryParse(tempText, out tempVersion);
		
		if(tempVersion < imageInformation.imageVersion) {
			return true;
		} else {
			return false;
		}
	}
	
	#endregion
	
	#region ImageBundle Methods
	public static void saveImageBundleToDevice(byte[] imageBundle, ImageBundleDownloadValues imageBundleInformation) {
	
		if(WebUpdateManager.inTestMode)
			return;
		
		// The folder part is everything before the last "/". For example, "cars/red.unity3d" gives
		// "cars". A path without "/" makes LastIndexOf return -1, and Substring then throws
		// ArgumentOutOfRangeException.
		if(!Directory.Exists(imagePath + imageBundleInformation.relativeImageBundlePath.Substring(0,imageBundleInformation.relativeImageBundlePath.LastIndexOf("/")))) {
			DirectoryInfo tempDirInfo = new DirectoryInfo(imagePath);
			tempDirInfo.CreateSubdirectory(imageBundleInformation.relativeImageBundlePath.Substring(0,imageBundleInformation.relativeImageBundlePath.LastIndexOf("/")));	
		}
		
		// Writes with no version check, then records the version next to the bundle as path +
		// ".txt".
		File.WriteAllBytes(imagePath + imageBundleInformation.relativeImageBundlePath, imageBundle);
		File.WriteAllText(imagePath + imageBundleInformation.relativeImageBundlePath+".txt", imageBundleInformation.imageVersion + "", Encoding.UTF8);
	}
	
	public static void MarkImageBundleAsNotExist(ImageBundleDownloadValues imageBundleInformation) {
	
		if(!Directory.Exists(imagePath + imageBundleInformation.relativeImageBundlePath.Substring(0,imageBundleInformation.relativeImageBundlePath.LastIndexOf("/")))) {
			DirectoryInfo tempDirInfo = new DirectoryInfo(imagePath);
			tempDirInfo.CreateSubdirectory(imageBundleInformation.relativeImageBundlePath.Substring(0,imageBundleInformation.relativeImageBundlePath.LastIndexOf("/")));	
		}
		
		// Writes the marker even in test mode. A later isImageBundleVersionNewer call then returns
		// true only for a higher version.
		File.WriteAllText(imagePath + imageBundleInformation.relativeImageBundlePath+".txt", "NOTEXIST " + imageBundleInformation.imageVersion, Encoding.UTF8);
	}
	
	public static bool isImageBundleVersionNewer(ImageBundleDownloadValues imageBundleInformation) {
		// Reads the same path + ".txt" file written by the save and mark methods above.
		if(!File.Exists(imagePath + imageBundleInformation.relativeImageBundlePath + ".txt")) {
			return true;
		}
		
		string tempText = File.ReadAllText(imagePath + imageBundleInformation.relativeImageBundlePath+".txt", Encoding.UTF8);
		
		if(tempText.Contains("NOTEXIST ")) {
			tempText = tempText.Replace("NOTEXIST ", string.Empty);
		}

		float tempVersion = 0f;
		
		
		
		float.TryParse(tempText, out tempVersion);
		
		if(tempVersion < imageBundleInformation.imageVersion) {
			return true;
		} else {
			return false;
		}
	}
	#endregion
}
