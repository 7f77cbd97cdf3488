// Stand-in for Unity's Texture, Texture2D and RenderTexture: RGBA8 pixels in memory, JPEG/PNG decoded with StbImageSharp.
using System;
using StbImageSharp;

namespace UnityEngine
{
	public enum TextureFormat { Alpha8 = 1, RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }

	public class Texture : Object
	{
		public virtual int width { get { return 0; } }
		public virtual int height { get { return 0; } }
	}

	public class Texture2D : Texture
	{
		int w, h;
		/// <summary>The pixels as RGBA8 rows, top row first (what the JPEG encoder stand-in reads).</summary>
		public byte[] Engine_RGBA;

		public Texture2D(int width, int height)
		{
			w = Math.Max(0, width); h = Math.Max(0, height);
			Engine_RGBA = new byte[w * h * 4];
		}
		public Texture2D(int width, int height, TextureFormat format, bool mipmap) : this(width, height) { }
		public override int width { get { return w; } }
		public override int height { get { return h; } }


		/// <summary>Decodes JPEG or PNG bytes; null when they are no image.</summary>
		public static Texture2D Engine_Decode(byte[] data)
		{
			Texture2D t = new Texture2D(0, 0);
			return t.LoadImage(data) ? t : null;
		}

		public bool LoadImage(byte[] data)
		{
			if (data == null || data.Length < 4) return false;
			try
			{
				ImageResult img = ImageResult.FromMemory(data, ColorComponents.RedGreenBlueAlpha);
				w = img.Width; h = img.Height; Engine_RGBA = img.Data;
				return true;
			}
			catch (Exception) { return false; }
		}

		// Unity's pixel (0,0) is the bottom-left one; Engine_RGBA holds the top row first.
		int Index(int x, int y) { return ((h - 1 - y) * w + x) * 4; }
		public Color GetPixel(int x, int y)
		{
			x = Mathf.Clamp(x, 0, w - 1); y = Mathf.Clamp(y, 0, h - 1);
			int i = Index(x, y);
			return new Color(Engine_RGBA[i] / 255f, Engine_RGBA[i + 1] / 255f, Engine_RGBA[i + 2] / 255f, Engine_RGBA[i + 3] / 255f);
		}
		public void SetPixel(int x, int y, Color c)
		{
			if (x < 0 || y < 0 || x >= w || y >= h) return;
			int i = Index(x, y);
			Engine_RGBA[i] = B(c.r); Engine_RGBA[i + 1] = B(c.g); Engine_RGBA[i + 2] = B(c.b); Engine_RGBA[i + 3] = B(c.a);
		}
		static byte B(float f) { return (byte)Math.Round(Mathf.Clamp01(f) * 255); }
		public Color[] GetPixels()
		{
			Color[] c = new Color[w * h];
			for (int y = 0; y < h; y++) for (int x = 0; x < w; x++) c[y * w + x] = GetPixel(x, y);
			return c;
		}
		public void SetPixels(Color[] colors)
		{
			for (int y = 0; y < h; y++) for (int x = 0; x < w; x++) SetPixel(x, y, colors[y * w + x]);
		}
		internal void Engine_Fill(Color c)
		{
			byte[] v = { B(c.r), B(c.g), B(c.b), B(c.a) };
			for (int i = 0; i < Engine_RGBA.Length; i++) Engine_RGBA[i] = v[i & 3];
		}
		/// <summary>Copies a rectangle (bottom-left origin) of RenderTexture.active to (destX, destY); black without one.</summary>
		public void ReadPixels(Rect source, int destX, int destY)
		{
			Texture2D src = RenderTexture.active != null ? RenderTexture.active.pixels : null;
			for (int y = 0; y < (int)source.height; y++)
				for (int x = 0; x < (int)source.width; x++)
					SetPixel(destX + x, destY + y, src != null ? src.GetPixel((int)source.x + x, (int)source.y + y) : Color.black);
		}
		public void Apply() { }
	}

	public class RenderTexture : Texture
	{
		internal readonly Texture2D pixels;
		public static RenderTexture active;
		public RenderTexture(int width, int height, int depth) { pixels = new Texture2D(width, height); }
		public override int width { get { return pixels.width; } }
		public override int height { get { return pixels.height; } }
	}
}
