using System.Globalization;

namespace blackcomb.common.services
{
	public static class HiddenStringExtensions
	{
		/// <summary>
		/// The hidden text's number as a decimal string (nothing is decoded): equal numbers give equal strings.
		/// </summary>
		public static string asDecStr(this int value)
		{
			return value.ToString(CultureInfo.InvariantCulture);
		}
	}
}
