using System;
using UnityEngine;

/// <summary>
/// This Class chooses on launch of the App the right asset names for further scene loading
/// </summary>
public static class DeviceSpecificRescources {

	static string AndroidAssetName = "AssetBundle_Android.unity3d";

	static string lowResThumbnail = "1_thumb_m_Android.unity3d";
	static string highResThumbnail = "1_thumb_m2_Android.unity3d";
	static string tabletResThumbnail = "1_thumb_t_Android.unity3d";
	static string tabletHighResThumbnail = "1_thumb_t2_Android.unity3d";

	/// <summary>
	/// Each array needs at least as many entries as the largest pictureCounter (4), or the copy
	/// loop in the constructor goes out of range.
	/// </summary>
	static string[] lowResImage = new string[4] {
		"1_pic_m_Android.unity3d", 
		"2_pic_m_Android.unity3d",
		"3_pic_m_Android.unity3d", 
		"4_pic_m_Android.unity3d"
	};
	
	static string[] highResImage = new string[4] {
		"1_pic_m2_Android.unity3d", 
		"2_pic_m2_Android.unity3d",
		"3_pic_m2_Android.unity3d", 
		"4_pic_m2_Android.unity3d"
	};
	
	static string[] tabletResImage = new string[4] {
		"1_pic_t_Android.unity3d", 
		"2_pic_t_Android.unity3d",
		"3_pic_m2_Android.unity3d", 
		"4_pic_m2_Android.unity3d"
	};
	
	static string[] tabletHighResImage = new string[4] {
		"1_pic_t2_Android.unity3d", 
		"2_pic_t2_Android.unity3d",
		"3_pic_m2_Android.unity3d", 
		"4_pic_m2_Android.unity3d"
	};
	

	static string[] _imageNames;

	/// <summary>
	/// Inner static Constructor chooses on first Referece the right AssetPaths and stores them in Strings
	/// </summary>
	static DeviceSpecificRescources() {
		
		// Starts at 2 so that a performance value not matched by the switch still gets a valid
		// array length.
		int pictureCounter = 2;
		switch (DeviceProperties.devicePerformance) {
			case DevicePerformance.High:
				pictureCounter = 4; //max counter
				break;
			case DevicePerformance.Mid:
				pictureCounter = 3; //max counter
				break;
			case DevicePerformance.Low:
				pictureCounter = 2; //max counter
				break;
		}

		_imageNames = new string[pictureCounter];

		//get the rightpicture
		for (int i = 0; i < pictureCounter; i++) {
			// Mid shares the High images, and TabletHigh shares the TabletLow images.
			switch (DeviceProperties.deviceResolution) {
				case DeviceResolition.Low:
					_imageNames[i] = lowResImage[i];
					break;
				case DeviceResolition.Mid:
					_imageNames[i] = highResImage[i];
					break;
				case DeviceResolition.High:
					_imageNames[i] = highResImage[i];
					break;
				case DeviceResolition.TabletLow:
					_imageNames[i] = tabletResImage[i];
					break;
				case DeviceResolition.TabletHigh:
					_imageNames[i] = tabletResImage[i];
					break;
			}
		}

		//clean up
		lowResImage = null;
		// The source arrays are only read in this constructor, so they are dropped once
		// _imageNames holds its copy.
		highResImage = null;
		tabletResImage = null;
		tabletHighResImage = null;
	}

	/// <summary>
	/// The obligatory Path of the specific AssetBundle
	/// </summary>
	public static string assetName {
		get {
			return AndroidAssetName;
		}
	}

	/// <summary>
	/// Gets the right PictureName on call
	/// </summary>
	public static string thumbnailName {
		get {
			// Every phone class, High included, gets the low-resolution thumbnail, and both tablet
			// classes get the tablet thumbnail.
			switch (DeviceProperties.deviceResolution) {
				case DeviceResolition.Low:
					return lowResThumbnail;
				case DeviceResolition.Mid:
					return lowResThumbnail;
				case DeviceResolition.High:
					return lowResThumbnail;
				case DeviceResolition.TabletLow:
					return tabletResThumbnail;
				case DeviceResolition.TabletHigh:
					return tabletResThumbnail;
				default:
					return highResThumbnail;
			}
		}
	}


	/// <summary>
	/// Array with all assetBundle Pictures needed for loading
	/// </summary>
	public static string[] imageNames {
		get {
			return _imageNames;
		}
	}
}
