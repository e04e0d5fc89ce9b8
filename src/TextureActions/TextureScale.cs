using UnityEngine;

namespace TextureActions
{
	/// <summary>
	/// Resizes textures on the CPU. The source texture is left untouched; every call returns a new
	/// texture of the requested size.
	/// </summary>
	public static class TextureScale
	{
		/// <summary>
		/// Nearest-neighbour scaling: each target pixel takes the source pixel under its centre.
		/// For example, scaling a 4x2 texture to 2x1 keeps the pixels (1,1) and (3,1).
		/// </summary>
		public static Texture2D ScalePoint(Texture2D source, int newWidth, int newHeight)
		{
			Color[] sourcePixels = source.GetPixels();
			Color[] targetPixels = new Color[newWidth * newHeight];
			int sourceWidth = source.width;
			int sourceHeight = source.height;

			if (sourceWidth > 0 && sourceHeight > 0)
			{
				float ratioX = (float)sourceWidth / newWidth;
				float ratioY = (float)sourceHeight / newHeight;

				for (int y = 0; y < newHeight; y++)
				{
					int sourceY = Mathf.Min((int)((y + 0.5f) * ratioY), sourceHeight - 1);
					int sourceRow = sourceY * sourceWidth;
					int targetRow = y * newWidth;
					for (int x = 0; x < newWidth; x++)
					{
						int sourceX = Mathf.Min((int)((x + 0.5f) * ratioX), sourceWidth - 1);
						targetPixels[targetRow + x] = sourcePixels[sourceRow + sourceX];
					}
				}
			}

			return CreateTexture(source, newWidth, newHeight, targetPixels);
		}

		private static Texture2D CreateTexture(Texture2D source, int width, int height, Color[] pixels)
		{
			Texture2D result = new Texture2D(width, height, source.format, false);
			result.filterMode = source.filterMode;
			result.wrapMode = source.wrapMode;
			result.SetPixels(pixels);
			result.Apply();
			return result;
		}
	}
}
