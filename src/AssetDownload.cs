using UnityEngine;
using System.Collections;

/// <summary>
/// Loads the model bundle of one product: from the DownloadManager's cache, from the device when the
/// stored version is current, otherwise from the web. Run as a coroutine by the DownloadManager.
/// </summary>
public class AssetDownload {
	public bool isLoading = false;
	
	public IEnumerator LoadAsset(AssetDownloadValues assetInformation) {
		isLoading = true;
		
		// Bundles are named after the product id, the name DownloadManager.CleanAssetFromCash gets
		// from ProductObject, so a product loaded twice shares one bundle.
		AssetBundle assetBundle = null;
		for(int i = DownloadManager.LoadedAssets.Count - 1; i > -1; i--) {
			if(DownloadManager.LoadedAssets[i].name == assetInformation.internId.ToString()) {
				assetBundle = DownloadManager.LoadedAssets[i];
				break;
			}
		}
		
		string localFile = FileManager.assetPath + assetInformation.assetPath + "/" + assetInformation.assetName;
		
		if(assetBundle == null) {
			if(!FileManager.isAssetVersionNewer(assetInformation)) {
				// A current version without the file is a "NOTEXIST" mark: the server has no model.
				if(FileManager.doesAssetExist(assetInformation))
					assetBundle = AssetBundle.CreateFromFile(localFile);
				else
					assetInformation.error = "Asset does not exist";
			} else {
				WWW assetWWW = new WWW(WebUpdateManager.webAssetAddress + assetInformation.assetPath + "/" + assetInformation.assetName);
				yield return assetWWW;
				
				if(assetWWW.error == null) {
					FileManager.saveAssetToDevice(assetWWW.bytes, assetInformation);
					assetBundle = assetWWW.assetBundle;
				} else {
					assetInformation.error = assetWWW.error;
					if(assetWWW.error.Contains("Not Found"))
						FileManager.MarkAssetAsNotExistant(assetInformation);
					else if(FileManager.doesAssetExist(assetInformation))
						assetBundle = AssetBundle.CreateFromFile(localFile); //offline: take the older copy
				}
			}
			
			if(assetBundle != null) {
				assetBundle.name = assetInformation.internId.ToString();
				DownloadManager.LoadedAssets.Add(assetBundle);
			}
		}
		
		if(assetBundle != null)
			assetInformation.asset = assetBundle.mainAsset as GameObject;
		
		isLoading = false;
		
		if(assetInformation.asset != null) {
			assetInformation.error = null;
			DownloadManager.CallAssetLoadedEvent(assetInformation);
		} else {
			if(assetInformation.error == null)
				assetInformation.error = "Asset could not be loaded";
			ErrorHandler.reportAssetError(false);
			DownloadManager.CallAssetErrorEvent(assetInformation);
		}
	}
}
