// Stand-in for the Facebook SDK for Unity's Facebook.Unity.FacebookDelegate: the callback of an SDK call.
namespace Facebook.Unity
{
	public delegate void FacebookDelegate<T>(T result);
}
