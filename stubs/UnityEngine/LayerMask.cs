// Stand-in for Unity's UnityEngine.LayerMask: a bit mask of layers, with Unity's built-in layer names.
namespace UnityEngine
{
	public struct LayerMask
	{
		static readonly string[] names = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI" };

		int mask;

		public static implicit operator int(LayerMask m)
		{
			return m.mask;
		}

		public static implicit operator LayerMask(int intVal)
		{
			LayerMask m;
			m.mask = intVal;
			return m;
		}

		public static int NameToLayer(string layerName)
		{
			for (int i = 0; i < names.Length; i++)
			{
				if (names[i] == layerName && layerName.Length > 0)
					return i;
			}
			return -1;
		}
	}
}
