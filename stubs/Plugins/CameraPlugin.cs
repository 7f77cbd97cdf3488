// Stand-in for the native Android camera plug-in: "takes" the host's photo (or a blank placeholder) and reports back like UnitySendMessage.
using System.Collections;
using System.Globalization;
using System.IO;
using UnityEngine;

public static class CameraPlugin
{
	// host settings: whether the device has a camera, and the file the camera "sees" (null: a blank placeholder)
	public static bool Engine_hasCamera;
	public static string Engine_photoFile;

	public static bool deviceHasCamera() { return Engine_hasCamera; }

	public static void startCam(string callbackObject, int width, int height, float jpegQuality, string savePath)
	{
		if (!string.IsNullOrEmpty(Engine_photoFile)) {
			File.Copy(Engine_photoFile, savePath, true);
		} else {
			byte[] grey = new byte[width * height * 3];
			for (int i = 0; i < grey.Length; i++) grey[i] = 211;
			File.WriteAllBytes(savePath, JPGEncoding.JPGEncoder.Encode(grey, width, height, false, jpegQuality * 100));
		}
		Callback callback = new GameObject("CameraPluginCallback").AddComponent<Callback>();
		callback.StartCoroutine(callback.Send(callbackObject));
	}

	public class Callback : MonoBehaviour
	{
		// The native side reports the raw Android sensor (m/s^2, opposite sign to Input.acceleration), which CameraControle divides by -10.
		internal IEnumerator Send(string callbackObject)
		{
			yield return new WaitForSeconds(0.1f);
			Vector3 a = Engine.acceleration * -9.81f;
			GameObject target = GameObject.Find(callbackObject);
			if (target != null) target.SendMessage("photoTaken", string.Format(CultureInfo.InvariantCulture, "{0}/{1}/{2}", a.x, a.y, a.z));
			Destroy(gameObject);
		}
	}
}
