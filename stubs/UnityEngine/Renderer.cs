// Stand-in for Unity's UnityEngine.Renderer: holds the values set on it; nothing is drawn.
namespace UnityEngine
{
	public class Renderer : Component
	{
		Material[] materialList = new Material[0];
		bool instanced;

		public bool enabled { get; set; } = true;

		// As in Unity, material/materials give this renderer its own copies of the shared materials on first use.
		public Material material
		{
			get { return materials.Length > 0 ? materialList[0] : null; }
			set { materials = new[] { value }; }
		}

		public Material sharedMaterial
		{
			get { return materialList.Length > 0 ? materialList[0] : null; }
			set { sharedMaterials = new[] { value }; }
		}

		public Material[] materials
		{
			get
			{
				if (!instanced)
				{
					instanced = true;
					materialList = System.Array.ConvertAll(materialList, m => m == null ? null : new Material(m) { name = m.name + " (Instance)" });
				}
				return materialList;
			}
			set
			{
				materialList = value ?? new Material[0];
				instanced = true;
			}
		}

		public Material[] sharedMaterials
		{
			get { return materialList; }
			set
			{
				materialList = value ?? new Material[0];
				instanced = false;
			}
		}

		internal override void AfterClone(Object source)
		{
			base.AfterClone(source);
			materialList = (Material[])materialList.Clone();
			instanced = false;
		}

		public Rendering.ShadowCastingMode shadowCastingMode { get; set; }
	}
}
