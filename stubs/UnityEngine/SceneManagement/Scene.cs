// Stand-in for Unity's UnityEngine.SceneManagement.Scene: a loaded scene, by name and build index.
namespace UnityEngine.SceneManagement
{
	public struct Scene
	{
		internal Scene(string name, int buildIndex)
		{
			this.name = name;
			this.buildIndex = buildIndex;
		}

		public string name { get; private set; }

		public int buildIndex { get; private set; }

		public static bool operator ==(Scene a, Scene b) { return a.name == b.name && a.buildIndex == b.buildIndex; }
		public static bool operator !=(Scene a, Scene b) { return !(a == b); }
		public override bool Equals(object other) { return other is Scene && (Scene)other == this; }
		public override int GetHashCode() { return (name ?? "").GetHashCode() ^ buildIndex; }
	}
}
