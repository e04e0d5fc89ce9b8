// Stand-in for the MobileNative sharing plugin: records what the game asked to share and opens no
// share sheet.
using System.Collections.Generic;
using UnityEngine;

public static class MobileNative
{
	/// <summary>An image handed to the share sheet, with its text.</summary>
	public class SharedImage
	{
		public Texture2D Image;
		public string Text;
	}

	public static readonly List<SharedImage> Shared = new List<SharedImage>();

	public static void ShareImage(Texture2D image, string text)
	{
		Shared.Add(new SharedImage { Image = image, Text = text });
	}
}
