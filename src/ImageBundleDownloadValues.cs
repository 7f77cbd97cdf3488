using UnityEngine;

/// <summary>
/// One queued image bundle download. forceLocal is set by the DownloadManager for the retry after a
/// failed download.
/// </summary>
public class ImageBundleDownloadValues {
	public string relativeImageBundlePath;
	public int imageVersion;
	public bool forceLocal = false;
	
	public AssetBundle asset;
	
	public ImageBundleDownloadValues(string relativeImageBundlePath, int imageVersion) {
		this.relativeImageBundlePath = relativeImageBundlePath;
		this.imageVersion = imageVersion;
	}
}
