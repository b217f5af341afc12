// Stand-in for Unity's UnityEngine.Renderer: holds the values set on it; nothing is drawn.
namespace UnityEngine
{
	public class Renderer : Component
	{
		Material[] materialList = new Material[0];

		public bool enabled { get; set; } = true;

		public bool isVisible
		{
			get { return enabled && gameObject != null && gameObject.activeInHierarchy; }
		}

		public Material material
		{
			get { return materialList.Length > 0 ? materialList[0] : null; }
			set { materialList = new[] { value }; }
		}

		public Material sharedMaterial
		{
			get { return material; }
			set { material = value; }
		}

		public Material[] materials
		{
			get { return materialList; }
			set { materialList = value ?? new Material[0]; }
		}

		public Material[] sharedMaterials
		{
			get { return materialList; }
			set { materialList = value ?? new Material[0]; }
		}

		public Bounds bounds { get; set; }

		public Rendering.ShadowCastingMode shadowCastingMode { get; set; }
	}
}
