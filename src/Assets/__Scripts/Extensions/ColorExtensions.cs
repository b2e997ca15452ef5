/*
 * Turns Unity colors into hex strings and builds copies with a changed alpha or with channels
 * given on a 0–255 scale.
 */
using UnityEngine;

public static class ColorExtensions
{
	public static string ToRGBHex(this Color color)
	{
		// Color32 clamps each 0–1 channel and scales it to a byte, so X2 prints two uppercase hex
		// digits; a channel of 1 becomes FF.
		Color32 col = color;

		string hex = col.r.ToString("X2") + col.g.ToString("X2") + col.b.ToString("X2");

		return hex;
	}

	public static string ToRGBAHex(this Color color)
	{
		Color32 col = color;

		string hex = col.r.ToString("X2") + col.g.ToString("X2") + col.b.ToString("X2") + col.a.ToString("X2");

		return hex;
	}

	public static Color ToAlpha(this Color color, float alpha = 1f)
	{
		Color newColor = color;
		newColor.a = alpha;

		return newColor;
	}

	public static Color GetAlphaZero(this Color color)
	{
		Color newColor = color;
		newColor.a = 0f;
		return newColor;
	}

	public static Color GetColor255(this Color color, float r, float g, float b, float a = 255f)
	{
		Color newColor = color;
		// Only the input's type matters, since all four channels are overwritten; (255, 128, 0)
		// gives r 1, g about 0.502, b 0 and alpha 1.
		newColor.r = r / 255f;
		newColor.g = g / 255f;
		newColor.b = b / 255f;
		newColor.a = a / 255f;

		return newColor;
	}
}
