using UnityEngine;
using System.Collections;

/// <summary>
/// Loads one single image: from the device when the stored version is current, otherwise from the
/// web. Run as a coroutine by the DownloadManager.
/// </summary>
public class ImageDownload {
	public bool isLoading = false;
	
	public IEnumerator LoadImage(ImageDownloadValues imageInformation) {
		isLoading = true;
		
		string relativeImage = imageInformation.imagePath + "/" + imageInformation.imageName;
		
		// isImageVersionNewer is false only when the version file exists, so the flag can be read.
		if(!FileManager.isImageVersionNewer(imageInformation)) {
			if(!FileManager.IsImageFlaggedAsNotExist(imageInformation)) {
				WWW localWWW = new WWW("file://" + FileManager.imagePath + relativeImage);
				yield return localWWW;
				
				if(localWWW.error == null)
					imageInformation.image = localWWW.texture;
			}
		} else {
			WWW imageWWW = new WWW(WebUpdateManager.webImageAddress + relativeImage);
			yield return imageWWW;
			
			if(imageWWW.error == null) {
				FileManager.saveImagetoDevice(imageWWW.bytes, imageInformation);
				imageInformation.image = imageWWW.texture;
			} else if(imageWWW.error.Contains("Not Found")) {
				FileManager.MarkImageAsNotExistant(imageInformation);
			}
		}
		
		isLoading = false;
		
		if(imageInformation.image != null) {
			DownloadManager.CallImageLoadedEvent(imageInformation);
		} else {
			ErrorHandler.reportImageError(false);
			DownloadManager.CallImageErrorEvent(imageInformation);
		}
	}
}
