// Stand-in for unity.webp (a decoder): reads the canvas size of a WebP file and gives a blank texture of that
// size; other data is an error and no texture.
using UnityEngine;

namespace WebP
{
	public enum Status { Success, InvalidData }

	public delegate void ScalingFunction(ref int width, ref int height);

	public static class Texture2DExt
	{
		public static Texture2D CreateTexture2DFromWebP(byte[] lData, bool lMipmaps, bool lLinear, out Status lError, ScalingFunction scalingFunction = null)
		{
			lError = Status.InvalidData;
			if (lData == null || lData.Length < 30 || System.Text.Encoding.ASCII.GetString(lData, 8, 4) != "WEBP") return null;
			string chunk = System.Text.Encoding.ASCII.GetString(lData, 12, 4);
			int width, height;
			if (chunk == "VP8X")
			{
				width = 1 + (lData[24] | lData[25] << 8 | lData[26] << 16);
				height = 1 + (lData[27] | lData[28] << 8 | lData[29] << 16);
			}
			else if (chunk == "VP8L")
			{
				width = 1 + (lData[21] | (lData[22] & 0x3f) << 8);
				height = 1 + (lData[22] >> 6 | lData[23] << 2 | (lData[24] & 0xf) << 10);
			}
			else
			{
				width = (lData[26] | lData[27] << 8) & 0x3fff;
				height = (lData[28] | lData[29] << 8) & 0x3fff;
			}
			if (scalingFunction != null) scalingFunction(ref width, ref height);
			lError = Status.Success;
			return new Texture2D(width, height, TextureFormat.RGBA32, lMipmaps);
		}

		public static ScalingFunction ScaleBy(float scale)
		{
			return (ref int width, ref int height) =>
			{
				width = (int)(width * scale);
				height = (int)(height * scale);
			};
		}
	}
}
