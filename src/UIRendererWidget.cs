using System.Collections.Generic;
using UnityEngine;

// Class: UIRendererWidget
//
// A widget that draws a 3D renderer inside the UI, starting in startMaterial.
// Widgets sharing a start material share one copy of it.
//
public class UIRendererWidget : UIWidget
{
	private static Dictionary<Material, Material> materialCopies = new Dictionary<Material, Material>();

	[SerializeField]
	private Material baseMaterial;
	[SerializeField]
	private Renderer targetRenderer;

	public Material startMaterial
	{
		get { return baseMaterial; }
		set
		{
			baseMaterial = value;
			ApplyMaterial();
		}
	}

	public static void ResetStaticVariables()
	{
		materialCopies = new Dictionary<Material, Material>();
	}

	protected virtual void Start()
	{
		if (targetRenderer == null)
			targetRenderer = GetComponent<Renderer>();
		ApplyMaterial();
	}

	public void ApplyMaterial()
	{
		if (targetRenderer == null || baseMaterial == null)
			return;

		Material copy;
		if (!materialCopies.TryGetValue(baseMaterial, out copy) || copy == null)
		{
			copy = new Material(baseMaterial);
			materialCopies[baseMaterial] = copy;
		}
		targetRenderer.sharedMaterial = copy;
	}
}
