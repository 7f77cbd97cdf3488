using UnityEngine;
using System.Collections;
using System.IO;

/// <summary>
/// Runs once per launch: either starts the web update straight away or first copies the bundled
/// content, then starts it, and always destroys its own GameObject afterwards.
/// </summary>
public class CopyDefaultContent : MonoBehaviour {

	// Use this for initialization
	void Awake () {
		//Don't do this copy routine, if the Application shouldn't be set up..
		if(PlayerPrefs.HasKey("SetupApplication")
		   && PlayerPrefs.GetInt("SetupApplication") == 2){
			// A setup value of 2 means the copy already ran, so only the content update is
			// started.
			StartWebupdate();
			
			// The object has no further job once the update is started, so it removes itself.
			Destroy(gameObject);
			return;
		}
		
		//... but if it should, copy the Database and some preset scenes in the documentsfolder...
		StartCoroutine( AndroidSetup() );
	}
	
	//Android needs a special treatment in the copy and wrote process.
	// it can't access the folder and has some trouble to read the .db file --> copy it with the Unity WWW class...
	IEnumerator AndroidSetup(){
		// The empty prefix is kept so a scheme can be put before the streaming assets path without
		// changing each request.
		string fileString = string.Empty;
		
		
		// On Android the streaming assets sit inside the package, so they are read through WWW and
		// not through File.
		WWW androidWWW = new WWW(fileString + Application.streamingAssetsPath + "/VizmyroomLocal.db");
		yield return androidWWW;
		
		if ( androidWWW.error == null ){
			// The content database is overwritten on every setup run, so a bundled copy always
			// replaces the one in the documents folder.
			File.WriteAllBytes(FileManager.documentPath + "VizmyroomLocal.db" , androidWWW.bytes);
			Debug.Log("Success: URL: " + androidWWW.url);
		}else{
			Debug.Log("Error: " + androidWWW.error + ", URL: " + androidWWW.url);
		}
		
		//If no content database oder savedata exist - just copy the VMR database for now...
		if(!File.Exists(FileManager.savePath + "Save.db") && File.Exists(FileManager.documentPath + "VizmyroomLocal.db")){
			//...copy the save file.
			androidWWW = new WWW(fileString + Application.streamingAssetsPath + "/saveData/Save.db");
			// The save database is only copied when none exists, so saved scenes are never
			// overwritten; it also needs the content database to have been written first.
			yield return androidWWW;
			
			if ( androidWWW.error == null ){
				File.WriteAllBytes(FileManager.savePath + "Save.db" , androidWWW.bytes);
			}
			
		}
		
		
		// Nine sample albums are copied, numbered 1 to 9, each with one scene of the same number,
		// for example "saveData/3/Scene3".
		for( int i=0; i<9; i++){
			//Create the path and text and image-strings
			string relativeAlbumPath = "saveData/" + (i+1);
			string relativeScenePath = relativeAlbumPath + "/Scene" + (i+1);
			
			//Create the directories in the OwnDocuments folder
			DirectoryInfo documentsInfo = new DirectoryInfo(FileManager.documentPath);
			// CreateSubdirectory also makes the album folder, so both exist before any file is
			// written into them.
			documentsInfo.CreateSubdirectory(relativeScenePath);
			
			//get the album screenshot and write it in the documents folder.
			androidWWW = new WWW(fileString + Application.streamingAssetsPath + "/" + relativeAlbumPath + "/AlbumBackground.jpg");
			
			yield return androidWWW;
			
			if ( androidWWW.error == null ){
				File.WriteAllBytes(FileManager.documentPath + relativeAlbumPath + "/AlbumBackground.jpg", androidWWW.bytes);
				
				
			}else{
				Debug.Log("Error: " + androidWWW.error + ", URL: " + androidWWW.url);
			}
			
			//copy the Scene screenshot
			androidWWW = new WWW(fileString + Application.streamingAssetsPath + "/" + relativeScenePath + "/SceneImage.jpg");
			yield return androidWWW;
			
			if ( androidWWW.error == null ){
				File.WriteAllBytes(FileManager.documentPath + relativeScenePath + "/SceneImage.jpg", androidWWW.bytes);
			}else{
				Debug.Log("Error: " + androidWWW.error + ", URL: " + androidWWW.url);
			}
			
			//copy the Scene Thumnail
			androidWWW = new WWW(fileString + Application.streamingAssetsPath + "/" + relativeScenePath + "/ThumbImage.jpg");
			
			yield return androidWWW;
			
			if ( androidWWW.error == null ){
				File.WriteAllBytes(FileManager.documentPath + relativeScenePath + "/ThumbImage.jpg", androidWWW.bytes);
			}else{
				Debug.Log("Error: " + androidWWW.error + ", URL: " + androidWWW.url);
			}
			
		}
		
		// The update only starts after every copy has been awaited, so it never sees a
		// half-written database.
		StartWebupdate();
		
		Destroy(gameObject);
	}
	
	/// <summary>
	/// Expects exactly one WebUpdateManager in the scene; if there is none, the call fails on a
	/// null reference.
	/// </summary>
	void StartWebupdate(){
		WebUpdateManager webupdateManager = FindObjectOfType(typeof(WebUpdateManager)) as WebUpdateManager;
		webupdateManager.StartWebUpdate();
	}
	
	//old call. the main documents folder is configured differently, we don't want to access it!
	static string GetOldDocumentsPath(){
		// Strips the trailing "/Data" (5 characters) from the data path, then goes one folder up
		// to reach Documents.
		string documents = Application.dataPath.Substring(0,Application.dataPath.Length-5);
		
		documents = documents.Substring(0, documents.LastIndexOf("/"));
		
		return documents + "/Documents/";
	}
	
	/// <summary>
	/// Recursively copies every file and subfolder of source into target and overwrites files that
	/// already exist.
	/// </summary>
	public static void CopyAll(DirectoryInfo source, DirectoryInfo target){
		// Copying a folder onto itself is skipped; the comparison ignores case.
		if (source.FullName.ToLower() == target.FullName.ToLower()){
			return;
		}
		
		if (!Directory.Exists(target.FullName)){
			Directory.CreateDirectory(target.FullName);
		}
		foreach (FileInfo fi in source.GetFiles()){
			fi.CopyTo(Path.Combine(target.ToString(), fi.Name), true);
		}
		foreach (DirectoryInfo diSourceSubDir in source.GetDirectories()){
			DirectoryInfo nextTargetSubDir = target.CreateSubdirectory(diSourceSubDir.Name);
			
			CopyAll(diSourceSubDir, nextTargetSubDir);
		}
	}
}
