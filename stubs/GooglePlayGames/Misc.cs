// Stand-in for the Google Play Games plugin's GooglePlayGames.OurUtils.Misc.
using System;

namespace GooglePlayGames.OurUtils
{
	public static class Misc
	{
		public static T CheckNotNull<T>(T value)
		{
			if (value == null)
			{
				throw new ArgumentNullException();
			}
			return value;
		}
	}
}
