using System.IO;
using UnityEngine;

/// <summary>
/// Holds the room photo of the scene to visualize, its mean colour and brightness and the
/// accelerometer values it was taken with. Everything is static, so it outlives the level load
/// that follows LoadImg.
/// </summary>
public static class PhotoManager {
	public delegate void ImageLoadedEventHandler();
	public static event ImageLoadedEventHandler OnImageLoaded;

	public static Texture2D photo;
	public static bool photoLoaded;

	public static Color imageColor;
	public static float imageBrightness;

	public static float x;
	public static float y;
	public static float z;

	public static void parseAccelData(float[] values) {
		x = values[0];
		y = values[1];
		z = values[2];
	}

	/// <summary>
	/// Loads the photo at once; imageColor is its mean colour and imageBrightness the mean of its
	/// r, g and b (0..1).
	/// </summary>
	public static void LoadImg(string filePath) {
		photoLoaded = false;
		photo = new Texture2D(2, 2);
		photo.LoadImage(File.ReadAllBytes(filePath));

		Color[] pixels = photo.GetPixels();
		double r = 0, g = 0, b = 0;
		for(int i = 0; i < pixels.Length; i++) {
			r += pixels[i].r;
			g += pixels[i].g;
			b += pixels[i].b;
		}
		imageColor = new Color((float)(r / pixels.Length), (float)(g / pixels.Length), (float)(b / pixels.Length), 1f);
		imageBrightness = (imageColor.r + imageColor.g + imageColor.b) / 3f;

		photoLoaded = true;
		if(OnImageLoaded != null) OnImageLoaded();
	}
}
