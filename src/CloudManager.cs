/*
 * Shares a locally saved scene with a server and rebuilds shared scenes in the local database and
 * save folder. An upload gathers the scene, its album and its object instances and sends them as
 * JSON with two images. It then stores the server ids that come back. A download checks a
 * six-character key, fetches the JSON and images under paths built from it, and recreates the
 * album, scene and objects locally. Both run as coroutines on a persistent helper component and
 * report progress only through the two status events.
 */
using UnityEngine;
using System;
using System.IO;
using System.Collections;
using JsonFx.Json;

/// <summary>
/// Shape of the server's JSON reply to an upload; its album and scene ids are written back to the
/// local database.
/// </summary>
public class UploadResponse{
	public string signature;
	public string serverAlbumId;
	public string serverSceneId;
}

public static class CloudManager {

	public static event UploadStatusChangedEventHandler OnUploadStatusChanged;
	public static event DownloadStatusChangedEventHandler OnDownloadStatusChanged;
	public delegate void UploadStatusChangedEventHandler (UploadStatus status);
	public delegate void DownloadStatusChangedEventHandler (DownloadStatus status);

	public enum UploadStatus{
		Prepairing, SceneAlreadyUploaded, Uploading, UploadDone, UploadFailed
	}
	public enum DownloadStatus{
		Prepairing, SceneAlreadyPresent, KeyError, Downloading, DownloadDone, DownloadFailed
	}

	/// <summary>
	/// Characters a download key may contain; any other character gives KeyError.
	/// </summary>
	static string allowedKeyValues = "ABCDEFGHIJKLMNOPQRSTUVWXYZ:";
	public static string downloadAdress = "http://myAwsomeDownloadAdress/";
	public static string uploadAdress = "http://myAwsomeUploadAdress";

	static MonoBehaviour callerScript;

	/// <summary>
	/// Runs on first use of the class; coroutines need a MonoBehaviour, so one is added to a new
	/// object that survives scene loads, and each later coroutine is started on it.
	/// </summary>
	static CloudManager(){
		GameObject Represenative = new GameObject ("CloudManagerRepresenter");
		callerScript = Represenative.AddComponent<CloudManagerRepresenter>();
		GameObject.DontDestroyOnLoad (Represenative);
	}

	/// UPLOAD METHODS

	public static void UploadScene(int sceneId){
		// Each status event is raised only when it has listeners; Prepairing is raised before the
		// coroutine starts and runs to its first yield.
		if (OnUploadStatusChanged != null) {
			OnUploadStatusChanged (UploadStatus.Prepairing);
				}
		callerScript.StartCoroutine(UploadSceneCoroutine(sceneId));
	}		

	static IEnumerator UploadSceneCoroutine(int sceneId){

		// first we gather our objects to upload
		SceneInformation sceneInfo = DatabaseManager.loadAndSaveAcessObject.GetSceneInformation (sceneId);
		// A scene that already has a server id is not sent again; null and empty both count as not
		// uploaded.
		if (!(sceneInfo.serverSceneId == String.Empty) && sceneInfo.serverSceneId != null) {
			if (OnUploadStatusChanged != null) {
				OnUploadStatusChanged (UploadStatus.SceneAlreadyUploaded);
			}
			yield break;
		} // break here if this scene is already uploaded!
		AlbumInformation albumInfo = DatabaseManager.loadAndSaveAcessObject.GetAlbumInformation (sceneInfo.Albumid);
		InteractiveObjectInstance[] ObjectInstances = 
				DatabaseManager.loadAndSaveAcessObject.ReadInteractiveObjectInstances (sceneId);
		// The JSON holds the scene and album records plus every object instance; the same object
		// goes on to UploadResponse, which checks whether the album already had a server id.
		SceneSharingInformation sceneShareInfo = new SceneSharingInformation (sceneInfo,albumInfo,ObjectInstances);
		string sharedSceneJson = JsonWriter.Serialize (sceneShareInfo);
		Debug.Log (sharedSceneJson);

		// prepare the wwwform with the files to send
		WWWForm form = new WWWForm ();
		form.AddField ("sharedSceneData", sharedSceneJson);
		// Files come from savePath + albumId, with the scene image in a Scene + sceneId subfolder;
		// album 3, scene 7 reads savePath3/Scene7/SceneImage.jpg.
		form.AddBinaryData ("AlbumBackground", 
				File.ReadAllBytes (FileManager.savePath + sceneInfo.Albumid.ToString () + "/AlbumBackground.jpg"),
				"AlbumBackground.jpg", "image/jpeg");
		form.AddBinaryData ("SceneImage", 
				File.ReadAllBytes (FileManager.savePath + sceneInfo.Albumid.ToString () + "/Scene" 
						+ sceneInfo.Sceneid.ToString () + "/SceneImage.jpg"),
				"SceneImage.jpg", "image/jpeg");
		// add a signature of the json as header; form.headers gives a new table each time, so this one
		// is sent with the form's data
		Hashtable headers = form.headers;
		headers.Add ("signature",MD5Hasher.GetSignature(sharedSceneJson));

		// now we can start the upload
		if (OnUploadStatusChanged != null) {
			OnUploadStatusChanged (UploadStatus.Uploading);
		}
		// The form body is sent with the extended header table; a transport error ends as
		// UploadFailed, and nothing is written to the database.
		WWW uploadWWW = new WWW (uploadAdress, form.data, headers);
		yield return uploadWWW;
		if (uploadWWW.error != null) {
			if (OnUploadStatusChanged != null) {
				OnUploadStatusChanged (UploadStatus.UploadFailed);
			}
			yield break;
		}
		UploadResponse (uploadWWW.text, sceneShareInfo);
	}

	/// <summary>
	/// Parses the server reply; a reply that fails to deserialize raises UploadFailed and changes
	/// nothing.
	/// </summary>
	public static void UploadResponse(string responseString, SceneSharingInformation sceneShareInfo){
		UploadResponse uploadResponse;
		try{
			uploadResponse = JsonReader.Deserialize<UploadResponse>(responseString);
		}catch(Exception e){
			Debug.Log (e);
			if (OnUploadStatusChanged != null) {
				OnUploadStatusChanged (UploadStatus.UploadFailed);
			}
			return;
		}

		// The album's server id is stored only if the album had none, so an album shared before
		// keeps its first id; the scene id is stored every time.
		if(sceneShareInfo.albumInfo.serverAlbumId == String.Empty || sceneShareInfo.albumInfo.serverAlbumId == null){
			DatabaseManager.loadAndSaveAcessObject.UpdateAblumServerId(sceneShareInfo.albumInfo.Albumid,
																	   uploadResponse.serverAlbumId);
		}	
		DatabaseManager.loadAndSaveAcessObject.UpdateSceneServerId(sceneShareInfo.sceneInfo.Sceneid,
																   uploadResponse.serverSceneId);

		if (OnUploadStatusChanged != null) {
			OnUploadStatusChanged (UploadStatus.UploadDone);
		}
	}

	/// DOWNLOAD METHODS

	public static void DownloadScene(string key){

		// first we check if the key is an allowed one
		if (OnDownloadStatusChanged != null) {
			OnDownloadStatusChanged (DownloadStatus.Prepairing);
				}
		bool hasErrors = false;
		if (key.Length != 6) {
			hasErrors = true;
		}
		foreach (char c in key) {
			if (0 > (allowedKeyValues.IndexOf (c))) {
				hasErrors = true;break;
			}
		}
		if (hasErrors) {
			if (OnDownloadStatusChanged != null) {
				OnDownloadStatusChanged (DownloadStatus.KeyError);
			}
			return;
		}
		// now we devide our serverkey
		string albumkey = key.Substring (0, 2);
		// The album key is characters 0 and 1 and the scene key characters 4 and 5; characters 2
		// and 3 go into neither. For ABCDEF that gives AB and EF.
		string sceneKey = key.Substring (4);
		// place a check to see if our scene has already been downloaded
		if (DatabaseManager.loadAndSaveAcessObject.FindSceneByServerId (sceneKey) != 0) {
			// Reached when a local scene already has this server id, since FindSceneByServerId
			// gives a non-zero id when one is found.
			if (OnDownloadStatusChanged != null) {
				OnDownloadStatusChanged (DownloadStatus.SceneAlreadyPresent);
			}
			return;
		}

		// all's well so we start the downloader coroutine
		callerScript.StartCoroutine (DownloadSceneCoroutine (albumkey, sceneKey));
	}

	/// <summary>
	/// Fetches the scene JSON, then the album background only if the album is new locally, then the
	/// scene image. A failed request or unparsable JSON stops the rest with DownloadFailed. Local
	/// folders are named by local ids, not by keys.
	/// </summary>
	static IEnumerator DownloadSceneCoroutine(string albumkey, string sceneKey){

		// first lets get our json
		WWW downloadWWW = new WWW(downloadAdress+albumkey+"/"+sceneKey+"/sceneData.json");
		yield return downloadWWW;
		if(downloadWWW.error != null){
			if (OnDownloadStatusChanged != null) {
				OnDownloadStatusChanged (DownloadStatus.DownloadFailed);
			}
			yield break;
		}

		// deserialisation and saving of special stuff
		string downloadedJson = downloadWWW.text;
		SceneSharingInformation sceneShareInfo;
		try{
			sceneShareInfo = JsonReader.Deserialize<SceneSharingInformation>(downloadedJson);
		}catch(Exception e){
			Debug.Log (e.Message);
			if(OnDownloadStatusChanged != null){
				OnDownloadStatusChanged(DownloadStatus.DownloadFailed);
			}
			yield break;
		}
		// Zero means no local album carries this server id yet.
		int localAlbumId = DatabaseManager.loadAndSaveAcessObject.FindAlbumByServerId(sceneShareInfo.albumInfo.serverAlbumId);
		// The new scene's id is taken as the last id plus one before CreateNewSceneId adds the
		// row; the scene folder and UpdateSceneServerId use this number.
		int localSceneId = DatabaseManager.loadAndSaveAcessObject.GetLastSceneId() + 1;

		// second we need to determine if we allready have the album
		if (localAlbumId == 0) {
			downloadWWW = new WWW(downloadAdress+albumkey+"/AlbumBackground.jpg");
			yield return downloadWWW;
			if(downloadWWW.error != null){
					if (OnDownloadStatusChanged != null) {
							OnDownloadStatusChanged (DownloadStatus.DownloadFailed);
					}
					yield break;
			}
			// In the same way, the new album's id is the last id plus one, used for its folder
			// before CreateNewAlbum and for its server id after.
			localAlbumId = DatabaseManager.loadAndSaveAcessObject.GetLastAlbumId()+1;
			Directory.CreateDirectory(FileManager.savePath + localAlbumId.ToString());
			File.WriteAllBytes(FileManager.savePath + localAlbumId.ToString()+"/AlbumBackground.jpg",downloadWWW.bytes);
			DatabaseManager.loadAndSaveAcessObject.CreateNewAlbum(sceneShareInfo.albumInfo.DateTime, sceneShareInfo.albumInfo.Deletable);
			DatabaseManager.loadAndSaveAcessObject.UpdateAblumServerId(localAlbumId, sceneShareInfo.albumInfo.serverAlbumId);
		} 
		// now we have to get our image which does not depend on anything
		downloadWWW = new WWW(downloadAdress+albumkey+"/"+sceneKey+"/SceneImage.jpg");
		yield return downloadWWW;
		if(downloadWWW.error != null){
			if (OnDownloadStatusChanged != null) {
				OnDownloadStatusChanged (DownloadStatus.DownloadFailed);
			}
			yield break;
		}
		Directory.CreateDirectory (FileManager.savePath + localAlbumId.ToString () + "/Scene" + localSceneId.ToString ());
		File.WriteAllBytes (FileManager.savePath + localAlbumId.ToString () + "/Scene" + localSceneId.ToString () + "/SceneImage.jpg",downloadWWW.bytes);
		// the album list shows every scene by its ThumbImage.jpg, made here as SaveManager makes it
		File.WriteAllBytes (FileManager.savePath + localAlbumId.ToString () + "/Scene" + localSceneId.ToString () + "/ThumbImage.jpg",
		                    ImageUtil.ResizeAndEncodeToJPEG (downloadWWW.texture, DeviceProperties.isTablet ? 256 : 150, DeviceProperties.isTablet ? 256 : 150, ScaleMode.ScaleAndCrop));
		SceneInformation sceneInfo = sceneShareInfo.sceneInfo;
		// The scene record is rebuilt from the shared fields; its server id is the scene key, so a
		// later download of the same key finds it.
		DatabaseManager.loadAndSaveAcessObject.CreateNewSceneId (localAlbumId, sceneInfo.isEmptyScene, sceneInfo.SceneScale, sceneInfo.acellerometerValues, sceneInfo.DateTime);
		DatabaseManager.loadAndSaveAcessObject.UpdateSceneServerId (localSceneId, sceneKey);
		// Each shared instance is recreated in the new scene with ProductId and subId joined by an
		// underscore: 12 and 3 give 12_3.
		foreach (InteractiveObjectInstance instance in sceneShareInfo.ObjectInstances) {
			DatabaseManager.loadAndSaveAcessObject.CreateInteractiveObjectInstance (localSceneId, instance.ProductId + "_" + instance.subId,
																				   instance.position, instance.rotation, instance.MaterialId);
		}
		if (OnDownloadStatusChanged != null) {
			OnDownloadStatusChanged (DownloadStatus.DownloadDone);
		}
	}
}
