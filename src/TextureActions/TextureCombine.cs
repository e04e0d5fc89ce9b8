using UnityEngine;

namespace TextureActions
{
	/// <summary>
	/// Draws one texture onto another on the CPU.
	/// </summary>
	public static class TextureCombine
	{
		/// <summary>
		/// Draws overlay onto target with its bottom-left corner at position (texture pixels,
		/// origin bottom-left, as Unity counts them). Parts falling outside target are cut off.
		/// With blendAlpha the overlay is laid over the target by its alpha; without it the
		/// overlay's pixels replace the target's. With apply the target is uploaded afterwards,
		/// so a series of calls can leave that to the last one.
		/// </summary>
		public static void Combine(Texture2D target, Texture2D overlay, Vector2 position, bool blendAlpha, bool apply)
		{
			int offsetX = Mathf.RoundToInt(position.x);
			int offsetY = Mathf.RoundToInt(position.y);

			// The overlay rectangle clipped to the target, in target coordinates.
			int startX = Mathf.Max(offsetX, 0);
			int startY = Mathf.Max(offsetY, 0);
			int endX = Mathf.Min(offsetX + overlay.width, target.width);
			int endY = Mathf.Min(offsetY + overlay.height, target.height);
			int blockWidth = endX - startX;
			int blockHeight = endY - startY;

			if (blockWidth > 0 && blockHeight > 0)
			{
				Color[] overlayPixels = overlay.GetPixels(startX - offsetX, startY - offsetY, blockWidth, blockHeight);
				Color[] resultPixels = blendAlpha ? target.GetPixels(startX, startY, blockWidth, blockHeight) : overlayPixels;

				if (blendAlpha)
				{
					for (int i = 0; i < resultPixels.Length; i++)
					{
						resultPixels[i] = Blend(resultPixels[i], overlayPixels[i]);
					}
				}

				target.SetPixels(startX, startY, blockWidth, blockHeight, resultPixels);
			}

			if (apply)
			{
				target.Apply();
			}
		}

		/// <summary>
		/// Standard "over" blending: the overlay covers the background by its own alpha.
		/// </summary>
		private static Color Blend(Color background, Color overlay)
		{
			float alpha = overlay.a;
			Color result = overlay * alpha + background * (1f - alpha);
			result.a = alpha + background.a * (1f - alpha);
			return result;
		}
	}
}
