using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Renders a camera into a texture of any size, independent of the screen size.
/// </summary>
public static class ScreenShotManager {
	public delegate void ScreenshotDoneEventHandler(Texture2D screenshot, string savePath);
	public static event ScreenshotDoneEventHandler OnScreenshotDone;

	// Replacement shader for the render (anti-aliasing); null renders with the scene's own shaders.
	public static Shader AAShader;

	/// <summary>
	/// withObjects false is the shot of a new album's empty scene (the bare photo): it leaves the
	/// placed objects out. SaveManager subscribes its handler once per shot and starts both shots in
	/// one frame; raised together, the first would reach both subscriptions, so each shot is rendered
	/// and raised at once. Its images are then written before SaveManager checks them and reports
	/// status 2. savePath is handed on unchanged, SaveManager tells its shots apart by it.
	/// </summary>
	public static IEnumerator TakeScreenshot(Camera cam, int width, int height, string savePath, bool withObjects) {
		List<Renderer> hidden = new List<Renderer>();
		if(!withObjects) {
			foreach(GameObject placedObject in InstantiateManager.objectList) {
				foreach(Renderer objectRenderer in placedObject.GetComponentsInChildren<Renderer>()) {
					if(objectRenderer.enabled) {
						objectRenderer.enabled = false;
						hidden.Add(objectRenderer);
					}
				}
			}
		}

		RenderTexture rt = new RenderTexture(width, height, 24);
		cam.targetTexture = rt;
		if(AAShader != null) cam.SetReplacementShader(AAShader, string.Empty);
		cam.Render();
		if(AAShader != null) cam.ResetReplacementShader();
		RenderTexture.active = rt;
		Texture2D tex = new Texture2D(width, height, TextureFormat.RGB24, false);
		tex.ReadPixels(new Rect(0, 0, width, height), 0, 0);
		tex.Apply();
		cam.targetTexture = null;
		RenderTexture.active = null;
		Object.Destroy(rt);

		foreach(Renderer objectRenderer in hidden) {
			objectRenderer.enabled = true;
		}

		if(OnScreenshotDone != null) OnScreenshotDone(tex, savePath);
		yield break;
	}
}
