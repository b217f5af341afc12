// Stand-in for Unibill's Unibill.Impl.UnibillError.
namespace Unibill.Impl
{
	public enum UnibillError
	{
		AMAZONAPPSTORE_GETITEMDATAREQUEST_FAILED,
	}
}
