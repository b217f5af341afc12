using System.Collections;
using System.Collections.Generic;

namespace online.client.bootstrap
{
	/// <summary>
	/// out TResp makes it covariant: IRequestHandle&lt;Derived&gt; converts to
	/// IRequestHandle&lt;Base&gt;.
	/// </summary>
	public interface IRequestHandle<out TResp> : IEnumerator, IRequestHandle
	{
		/// <summary>
		/// Response received may be null.
		/// </summary>
		TResp Response { get; }
	}
}
