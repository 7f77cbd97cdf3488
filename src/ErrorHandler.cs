/*
 * Keeps static per-kind flags so the same kind of error is not shown again and again. Each report
 * stamps errorTime, and ResettErrorMessages clears every flag only once ten seconds have passed
 * since the last report.
 */
using UnityEngine;

public class ErrorHandler : MonoBehaviour {

	private static bool imageDownloadErrorReported = false;
	private static bool assetDownloadErrorReported = false;
	private static bool DatabaseErrorReported = false;
	  
	private static float errorTime;

	private void Start () {
	  
	}

	public static void ResettErrorMessages() {
		if (Time.time - errorTime > 10f) {
			imageDownloadErrorReported = false;
			assetDownloadErrorReported = false;
			DatabaseErrorReported = false;
		}
	}

	/// <summary>
	/// Shows the alert only the first time or when forced; the flag and time are set either way, so
	/// every report pushes the reset window back.
	/// </summary>
	public static void reportAssetError(bool forceReport) {
		if (!assetDownloadErrorReported || forceReport) {
			Debug.LogWarning("Beim laden eines Modelles gab es einen Fehler");
			EtceteraAndroid.showAlert(LanguageManager.GetString("modelErrorTitle"), LanguageManager.GetString("modelErrorDescription"), LanguageManager.GetString("confirm"));
		}
		assetDownloadErrorReported = true;
		errorTime = Time.time;
	}

	public static void reportImageError(bool forceReport) {
		imageDownloadErrorReported = true;
		errorTime = Time.time;
	}

	public static void reportDatabaseError(bool forceReport) {
		DatabaseErrorReported = true;
		errorTime = Time.time;
	}

}
