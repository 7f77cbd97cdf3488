using UnityEngine;
using System.Collections;
using System.IO;

/// <summary>
/// Loads one image bundle (its mainAsset is the Texture2D): from the device when forced or when the
/// stored version is current, otherwise from the web. Run as a coroutine by the DownloadManager,
/// which retries a failed download once with forceLocal.
/// </summary>
public class ImageBundleDownload {
	public bool isLoading = false;
	
	public IEnumerator LoadImageBundle(ImageBundleDownloadValues imageBundleInformation) {
		isLoading = true;
		
		string localFile = FileManager.imagePath + imageBundleInformation.relativeImageBundlePath;
		
		if(imageBundleInformation.forceLocal || !FileManager.isImageBundleVersionNewer(imageBundleInformation)) {
			if(File.Exists(localFile))
				imageBundleInformation.asset = AssetBundle.CreateFromFile(localFile);
		} else {
			WWW imageBundleWWW = new WWW(WebUpdateManager.webImageAddress + imageBundleInformation.relativeImageBundlePath);
			yield return imageBundleWWW;
			
			if(imageBundleWWW.error == null) {
				FileManager.saveImageBundleToDevice(imageBundleWWW.bytes, imageBundleInformation);
				imageBundleInformation.asset = imageBundleWWW.assetBundle;
			} else if(imageBundleWWW.error.Contains("Not Found")) {
				FileManager.MarkImageBundleAsNotExist(imageBundleInformation);
			}
		}
		
		isLoading = false;
		
		if(imageBundleInformation.asset != null) {
			DownloadManager.ImageBundleLoadSuccessFull(imageBundleInformation);
		} else {
			ErrorHandler.reportImageError(false);
			DownloadManager.ImageBundleLoadFailed(imageBundleInformation);
		}
	}
}
