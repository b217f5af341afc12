/*
 * Parses an optionally signed decimal string into a long, rejecting empty text, a lone sign and
 * any non-digit, and throwing OverflowException beyond the long range.
 */
using System;

/// <summary>
/// Parses plain decimal numbers without culture lookups.
/// </summary>
public static class FastParse
{
	public static long parseInt64(string text)
	{
		if (string.IsNullOrEmpty(text))
		{
			throw new FormatException("Empty number");
		}
		int i = 0;
		bool negative = false;
		if (text[0] == '-' || text[0] == '+')
		{
			negative = text[0] == '-';
			i = 1;
		}
		if (i == text.Length)
		{
			throw new FormatException("Not a number: " + text);
		}
		long value = 0;
		for (; i < text.Length; i++)
		{
			int digit = text[i] - '0';
			if (digit < 0 || digit > 9)
			{
				throw new FormatException("Not a number: " + text);
			}
			// Negative numbers build downward so that long.MinValue can parse; for example, "-12"
			// goes 0, -1, -12.
			value = checked(value * 10 + (negative ? -digit : digit));
		}
		return value;
	}
}
