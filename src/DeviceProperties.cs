using System;
using UnityEngine;

/// <summary>
/// Describes general informations about the Device, that is running the App
/// </summary>
public static class DeviceProperties {

	/// <summary>
	/// Device resolution, calculated with DPI and Scree reolution
	/// </summary>
	public static DeviceResolition deviceResolution;
	/// <summary>
	/// Broad, general performance measurement of the Device
	/// </summary>
	public static DevicePerformance devicePerformance;
	/// <summary>
	/// If there is a native Plugin supporting Camera use, only relevant for android
	/// </summary>
	public static Boolean hasCamera;
	/// <summary>
	/// splits the standart android amount between Handys or Tablets
	/// </summary>
	public static Boolean isTablet;

	
	/// <summary>
	/// Screen size is classified first so that deviceResolution and isTablet are already set when
	/// the platform switch and the log line below run.
	/// </summary>
	static DeviceProperties() {
		ScreenSizeDesicion();

		switch (Application.platform) {

			case RuntimePlatform.IPhonePlayer:
				break;

			case RuntimePlatform.Android:
				// Android always gets High performance here; Mid and Low are never chosen by this
				// constructor.
				devicePerformance = DevicePerformance.High;
				hasCamera = CameraPlugin.deviceHasCamera();
			
				break;

			default:
				//No Fallback for other Platforms, defaults to High Settings
				devicePerformance = DevicePerformance.High;
				hasCamera = false;
				break;
		}
		Debug.Log(deviceResolution.ToString());
	}

	private static void ScreenSizeDesicion() {

		// Some devices report a dpi of 0, so the diagonal cannot be computed and only the pixel
		// height decides the class.
		if (Screen.dpi == 0) {

			Debug.Log("No Screen Dpi");

			if (Screen.height < 460) {
				deviceResolution = DeviceResolition.Low; //Nexus One
			} else if (Screen.height < 600) {
				deviceResolution = DeviceResolition.Mid; //Nexus One
			} else if (Screen.height < 730) {
				deviceResolution = DeviceResolition.High; //Nexus S
			} else if (Screen.height < 1536) {
				deviceResolution = DeviceResolition.TabletLow;
				isTablet = true;
			} else {
				deviceResolution = DeviceResolition.TabletHigh;
				isTablet = true;
			}
		} else {

			Debug.Log("ScreenDpi: " + Screen.dpi);
			Debug.Log("Screensize: " + new Vector2(Screen.width,Screen.height).magnitude / Screen.dpi);


			// Diagonal in inches: 480x800 at 240 dpi gives about 933 / 240 = 3.9, so a phone;
			// anything from 5.1 inches up counts as a tablet.
			if (new Vector2(Screen.width,Screen.height).magnitude / Screen.dpi < 5.1f) {
				isTablet = false;

				if (Screen.height < 460) {
					deviceResolution = DeviceResolition.Low; //Nexus One
				} else if (Screen.height < 600) {
					deviceResolution = DeviceResolition.Mid; //Nexus One
				} else {
					deviceResolution = DeviceResolition.High; //Nexus S
				}
			} else {
				isTablet = true;
				
				
				// Tablets are split by pixel height alone: 1280x800 is TabletLow, 2560x1600 is
				// TabletHigh.
				if (Screen.height < 1400) {
					deviceResolution = DeviceResolition.TabletLow;
				} else {
					deviceResolution = DeviceResolition.TabletHigh;
				}
			}
		}
	}
}
