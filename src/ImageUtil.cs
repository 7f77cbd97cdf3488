using UnityEngine;
using JPGEncoding;

/// <summary>
/// Scales a texture to a new size and encodes it as JPEG.
/// </summary>
public static class ImageUtil {
	public static byte[] ResizeAndEncodeToJPEG(Texture2D src, int width, int height) {
		return ResizeAndEncodeToJPEG(src, width, height, ScaleMode.StretchToFill);
	}

	/// <summary>
	/// StretchToFill maps the whole image onto the target, ScaleAndCrop fills the target and cuts the
	/// overflow off evenly on both sides.
	/// </summary>
	public static byte[] ResizeAndEncodeToJPEG(Texture2D src, int width, int height, ScaleMode mode) {
		// Part of the source width and height one target row and column cover, centred on 0.5.
		float partX = 1f;
		float partY = 1f;
		if(mode != ScaleMode.StretchToFill) {
			float scaleX = (float)width / src.width;
			float scaleY = (float)height / src.height;
			float scale = Mathf.Max(scaleX, scaleY);
			partX = scaleX / scale;
			partY = scaleY / scale;
		}

		Color[] source = src.GetPixels();
		Color[] pixels = new Color[width * height];
		for(int y = 0; y < height; y++) {
			float v = 0.5f + ((y + 0.5f) / height - 0.5f) * partY;
			for(int x = 0; x < width; x++) {
				float u = 0.5f + ((x + 0.5f) / width - 0.5f) * partX;
				pixels[y * width + x] = Bilinear(source, src.width, src.height, u * src.width - 0.5f, v * src.height - 0.5f);
			}
		}

		Texture2D resized = new Texture2D(width, height, TextureFormat.RGB24, false);
		resized.SetPixels(pixels);
		resized.Apply();
		byte[] bytes = new JPGEncoder(resized, 90f).GetBytes();
		Object.Destroy(resized);
		return bytes;
	}

	// The source colour at pixel position (px, py), blended from the four pixels around it.
	private static Color Bilinear(Color[] source, int sourceWidth, int sourceHeight, float px, float py) {
		px = Mathf.Clamp(px, 0, sourceWidth - 1);
		py = Mathf.Clamp(py, 0, sourceHeight - 1);
		int x0 = (int)px;
		int y0 = (int)py;
		int x1 = Mathf.Min(x0 + 1, sourceWidth - 1);
		int y1 = Mathf.Min(y0 + 1, sourceHeight - 1);
		return Color.Lerp(Color.Lerp(source[y0 * sourceWidth + x0], source[y0 * sourceWidth + x1], px - x0),
						  Color.Lerp(source[y1 * sourceWidth + x0], source[y1 * sourceWidth + x1], px - x0), py - y0);
	}
}
