namespace Lornetro
{
	public static class ID
	{
		/// <summary>
		/// Data versions the definitions are read at.
		/// </summary>
		public enum SimIdBases
		{
			READABLE_BASE = 1,
		}
	}
}
