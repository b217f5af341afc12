using online.common;

namespace online.client.bootstrap
{
	/// <summary>
	/// The reason a failure handler gets, read as the application code it carries.
	/// </summary>
	public static class ApplicationCodeExtensions
	{
		public static ApplicationCode ToApplicationCode(this int reason)
		{
			return (ApplicationCode)reason;
		}
	}
}
