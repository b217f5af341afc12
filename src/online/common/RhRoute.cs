using System;

namespace online.common
{
	/// <summary>
	/// The server route of a request DTO: its path (with {tokens}) and HTTP method.
	/// An external call takes its whole URL from the path's tokens rather than the server URL.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct, Inherited = true)]
	public sealed class RhRoute : Attribute
	{
		public string Path { get; private set; }

		public string Method { get; private set; }

		public bool IsExternalCall { get; set; }

		public RhRoute(string path, string method)
		{
			Path = path;
			Method = method;
		}
	}
}
