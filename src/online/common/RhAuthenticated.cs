using System;

namespace online.common
{
	/// <summary>
	/// Marks a request DTO whose route needs the session token of a logged-in user.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct, Inherited = true)]
	public sealed class RhAuthenticated : Attribute
	{
		/// <summary>
		/// The route is for administrators only.
		/// </summary>
		public bool IsAdminRequired { get; set; }
	}
}
