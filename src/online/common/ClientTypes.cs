namespace online.common
{
	public static class ClientTypes
	{
		/// <summary>
		/// The client type of this build.
		/// </summary>
		public static ClientType ForThisBuild
		{
			get { return ClientType.Android; }
		}
	}
}
