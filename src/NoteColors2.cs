/*
 * Holds shared Unity color palettes as static readonly fields. Each color is built with the
 * three-component Color constructor, so alpha is 1. An index at or past an array's length throws
 * IndexOutOfRangeException.
 */
using UnityEngine;

public static class NoteColors2
{
	/// <summary>
	/// Six entries, valid indexes 0 to 5. readonly fixes only the array reference, so a write to an
	/// element is seen by every reader.
	/// </summary>
	public static readonly Color[] FretColors = new Color[6]
	{
		new Color(0f, 1f, 0f),
		new Color(1f, 0f, 0f),
		new Color(1f, 1f, 0f),
		new Color(0f, 0.541f, 1f),
		new Color(1f, 0.702f, 0f),
		new Color(0.733f, 0f, 1f)
	};

	/// <summary>
	/// Five entries, indexes 0 to 4. AccentColors and LightColors hold four entries and
	/// HighlightColors holds five.
	/// </summary>
	public static readonly Color[] DrumPadColors = new Color[5]
	{
		new Color(0f, 1f, 0f),
		new Color(1f, 0.549f, 0.549f),
		new Color(1f, 1f, 0.345f),
		new Color(0.47f, 0.823f, 1f),
		new Color(1f, 0.749f, 0.16f)
	};

	public static readonly Color[] AccentColors = new Color[4]
	{
		new Color(1f, 0.275f, 0.392f),
		new Color(1f, 0.9f, 0.196f),
		new Color(0.117f, 0.392f, 1f),
		new Color(0f, 1f, 0f)
	};

	public static readonly Color[] LightColors = new Color[4]
	{
		new Color(1f, 0.549f, 0.549f),
		new Color(1f, 0.94f, 0.36f),
		new Color(0.38f, 0.62f, 1f),
		new Color(0.65f, 1f, 0.486f)
	};

	public static readonly Color[] HighlightColors = new Color[5]
	{
		new Color(0f, 1f, 0f),
		new Color(1f, 0f, 0f),
		new Color(1f, 1f, 0f),
		new Color(0f, 0.776f, 1f),
		new Color(1f, 0.827f, 0.235f)
	};

	public static readonly Color CyanColor = new Color(0f, 1f, 1f);

	public static readonly Color WhiteColor = new Color(1f, 1f, 1f);

	public static readonly Color LightCyanColor = new Color(0.321f, 1f, 1f);

	/// <summary>
	/// Same value as SeafoamColor, just as CyanColor matches AquaColor. Changing one of a pair
	/// leaves the other as it is.
	/// </summary>
	public static readonly Color MintColor = new Color(0.49f, 1f, 0.843f);

	public static readonly Color SeafoamColor = new Color(0.49f, 1f, 0.843f);

	public static readonly Color TealColor = new Color(0f, 0.569f, 0.471f);

	public static readonly Color AquaColor = new Color(0f, 1f, 1f);

	public static readonly Color OrangeColor = new Color(1f, 0.275f, 0f);

	public static readonly Color YellowColor = new Color(1f, 1f, 0f);

	public static readonly Color PurpleColor = new Color(0.86f, 0.2f, 0.98f);

	public static readonly Color GoldColor = new Color(1f, 0.808f, 0.5255f);
}
