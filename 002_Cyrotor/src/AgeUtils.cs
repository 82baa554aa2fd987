using System.Globalization;
using System.Text;
using UnityEngine;

/// <summary>
/// Shared helpers of the GUI toolkit: high-definition scaling, the "#RRGGBB#" colour codes and
/// "\code\" characters of label text.
/// </summary>
public static class AgeUtils
{
	public const float HighDefinitionFactor = 1.5f;
	public const float ColorSwitchStandardDuration = 0.1f;
	public const string ColorFormatRevert = "#REVERT#";

	/// <summary>
	/// Read by transforms, modifiers and labels in Awake: values authored for standard definition
	/// are scaled by HighDefinitionFactor unless FixedSize is set.
	/// </summary>
	public static bool HighDefinition { get; set; }

	/// <summary>
	/// Copies the line without its colour codes and with each "\code\" replaced by its character,
	/// which is the text a label measures.
	/// </summary>
	public static void CleanLine(string line, ref StringBuilder cleanLine)
	{
		cleanLine.Length = 0;
		if (line == null)
		{
			return;
		}

		for (int index = 0; index < line.Length; index++)
		{
			char current = line[index];
			if (current == '#' && index + 8 <= line.Length && line[index + 7] == '#')
			{
				index += 7;
				continue;
			}

			if (current == '\\')
			{
				int end = line.IndexOf('\\', index + 1);
				if (end != -1)
				{
					current = AgeUtils.ParseCharCode(line, index, end);
					index = end;
				}
			}

			cleanLine.Append(current);
		}
	}

	public static void ColorToHexaKey(Color color, out string hexaKey)
	{
		StringBuilder builder = new StringBuilder(8);
		AgeUtils.ColorToHexaKey(color, ref builder, false);
		hexaKey = builder.ToString();
	}

	/// <summary>
	/// Writes "#RRGGBB#"; append keeps what the builder holds, otherwise it is cleared first.
	/// </summary>
	public static void ColorToHexaKey(Color color, ref StringBuilder builder, bool append)
	{
		if (!append)
		{
			builder.Length = 0;
		}

		builder.Append('#');
		builder.Append(AgeUtils.ToByte(color.r).ToString("X2"));
		builder.Append(AgeUtils.ToByte(color.g).ToString("X2"));
		builder.Append(AgeUtils.ToByte(color.b).ToString("X2"));
		builder.Append('#');
	}

	/// <summary>
	/// Reads "#RRGGBB#" into an opaque colour; false when the code is not one.
	/// </summary>
	public static bool HexaKeyToColor(StringBuilder hexaKey, out Color color)
	{
		color = Color.white;
		if (hexaKey.Length != 8 || hexaKey[0] != '#' || hexaKey[7] != '#')
		{
			return false;
		}

		int value;
		if (!int.TryParse(hexaKey.ToString(1, 6), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out value))
		{
			return false;
		}

		color = new Color(((value >> 16) & 0xFF) / 255f, ((value >> 8) & 0xFF) / 255f, (value & 0xFF) / 255f, 1f);
		return true;
	}

	public static bool IsColorFormatRevert(StringBuilder colorFormat)
	{
		return colorFormat.ToString() == AgeUtils.ColorFormatRevert;
	}

	/// <summary>
	/// The decimal code between the backslashes at start and end; a code that does not parse
	/// stays a backslash.
	/// </summary>
	public static char ParseCharCode(string line, int start, int end)
	{
		int code;
		if (int.TryParse(line.Substring(start + 1, end - start - 1), NumberStyles.Integer, CultureInfo.InvariantCulture, out code))
		{
			return (char)code;
		}

		return '\\';
	}

	/// <summary>
	/// Half a texel of the atlas, by which atlas coordinates are inset.
	/// </summary>
	public static float ComputeTexelOffset(int textureWidth)
	{
		return 0.5f / textureWidth;
	}

	private static int ToByte(float channel)
	{
		return Mathf.Clamp(Mathf.RoundToInt(channel * 255f), 0, 255);
	}
}
