// Stand-in for Unity's UnityEngine.SceneManagement.Scene: a loaded scene, by name.
namespace UnityEngine.SceneManagement
{
	public struct Scene
	{
		internal Scene(string name)
		{
			this.name = name;
		}

		public string name { get; private set; }
	}
}
