// Stand-in for the third-party JPGEncoder script (namespace JPGEncoding): encodes a Texture2D to JPEG bytes through StbImageWriteSharp.
using System;
using System.IO;
using StbImageWriteSharp;
using UnityEngine;

namespace JPGEncoding
{
	public class JPGEncoder
	{
		public delegate void EncodedEventHandler(JPGEncoder sender, byte[] imagebytes);

		public string savePath;
		byte[] bytes;

		// quality 1..100, as the script takes it; encoding is done at once
		public JPGEncoder(Texture2D texture, float quality)
		{
			bytes = Encode(texture.Engine_RGBA, texture.width, texture.height, true, quality);
		}

		public event EncodedEventHandler OnEncodingFinished; // never raised: the bytes are ready at once (GetBytes)

		public byte[] GetBytes() { return bytes; }

		internal static byte[] Encode(byte[] pixels, int width, int height, bool rgba, float quality)
		{
			var stream = new MemoryStream();
			new ImageWriter().WriteJpg(pixels, width, height, rgba ? ColorComponents.RedGreenBlueAlpha : ColorComponents.RedGreenBlue, stream, (int)Math.Clamp(Math.Round(quality), 1, 100));
			return stream.ToArray();
		}
	}
}
