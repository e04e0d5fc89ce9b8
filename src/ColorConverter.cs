/*
 * Converts between Unity colors and RGB or RGBA hex strings.
 */
using System.Globalization;
using UnityEngine;

public static class ColorConverter
{
	public static string ColorToHex(Color32 color)
	{
		// Alpha is dropped; (255, 128, 0) gives "FF8000".
		string result = color.r.ToString("X2") + color.g.ToString("X2") + color.b.ToString("X2");
		return result;
	}

	public static Color HexToColor(string hex)
	{
		// Prefixes are removed wherever they occur. At least six hex digits must remain, and a
		// length of exactly eight adds alpha; otherwise alpha is 255.
		hex = hex.Replace("0x", string.Empty);
		hex = hex.Replace("#", string.Empty);
		byte a = byte.MaxValue;
		byte r = byte.Parse(hex.Substring(0, 2), NumberStyles.HexNumber);
		byte g = byte.Parse(hex.Substring(2, 2), NumberStyles.HexNumber);
		byte b = byte.Parse(hex.Substring(4, 2), NumberStyles.HexNumber);
		if (hex.Length == 8)
		{
			a = byte.Parse(hex.Substring(6, 2), NumberStyles.HexNumber);
		}
		return new Color32(r, g, b, a);
	}
}
