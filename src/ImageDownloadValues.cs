using UnityEngine;

/// <summary>
/// One queued single image download (relative folder, file name, version) and the loaded texture.
/// </summary>
public class ImageDownloadValues {
	public string imagePath;
	public string imageName;
	public int imageVersion;
	
	public Texture2D image;
	
	public ImageDownloadValues(string imagePath, string imageName, int imageVersion) {
		this.imagePath = imagePath;
		this.imageName = imageName;
		this.imageVersion = imageVersion;
	}
}
