/*
 * Invalid is the first member, so default(ClientSupport) is Invalid.
 */
namespace online.common
{
	public enum ClientSupport
	{
		Invalid,
		Ok,
		NeedsUpgrade,
		ErrorClientTypeNotSupported,
		ErrorClientTypeUnrecognized
	}
}
