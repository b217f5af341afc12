using System;
using System.Linq;

namespace common.x
{
	public static class QueryStringExtensions
	{
		/// <summary>
		/// "name=a,b,c" with each value URL-escaped; empty for no values.
		/// </summary>
		public static string ToQueryParamCsv(this string[] values, string name)
		{
			if (values == null || values.Length == 0)
			{
				return string.Empty;
			}
			return name + "=" + string.Join(",", values.Select(v => Uri.EscapeDataString(v ?? string.Empty)).ToArray());
		}
	}
}
