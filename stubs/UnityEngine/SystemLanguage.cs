// Stand-in for Unity's UnityEngine.SystemLanguage.
namespace UnityEngine
{
	/// <summary>
	/// Holds only some of Unity's languages.
	/// </summary>
	public enum SystemLanguage
	{
		English = 10,
		French = 14,
		German = 15,
		Italian = 21,
		Japanese = 22,
		Portuguese = 28,
		Russian = 30,
		Spanish = 34,
		Unknown = 42
	}
}
