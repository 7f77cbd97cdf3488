using UnityEngine;

/// <summary>
/// One queued model download: which product, where its bundle lives and what came of it.
/// </summary>
public class AssetDownloadValues {
	public int internId;
	
	//relative folder of the bundle (modell_path) and the device specific file in it
	public string assetPath;
	public string assetName;
	public int assetVersion;
	
	public GameObject asset;
	public string error;
	
	public AssetDownloadValues(int internId, string assetPath, int version) {
		this.internId = internId;
		this.assetPath = assetPath;
		assetName = DeviceSpecificRescources.assetName;
		assetVersion = version;
	}
}
