// Stand-in for Unity's UnityEngine.AndroidJavaClass: a Java class by name (no Java VM here, see AndroidJavaObject).
namespace UnityEngine
{
	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className)
		{
		}
	}
}
