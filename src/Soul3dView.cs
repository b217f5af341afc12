/*
 * Shows one model out of several and gives all its renderers one material from the serialized
 * list.
 */
using System.Collections.Generic;
using UnityEngine;

// Class: Soul3dView
//
// Shows a soul as its 3D model, in the material its definition names.
//
public class Soul3dView : MonoBehaviour
{
	[SerializeField]
	private GameObject[] models;
	[SerializeField]
	private Material[] materials;

	public List<ParticleSystem> magneticVFX = new List<ParticleSystem>();

	public void Configure(SoulViewModel model)
	{
		if (models == null)
			return;

		for (int i = 0; i < models.Length; i++)
		{
			if (models[i] == null)
				continue;

			// Only the model at ModelIndex stays active; an index outside the array hides every
			// model.
			bool shown = i == model.ModelIndex;
			models[i].SetActive(shown);
			// An out-of-range MaterialIndex leaves the shown model's materials unchanged.
			if (shown && materials != null && model.MaterialIndex >= 0 && model.MaterialIndex < materials.Length)
			{
				// The true argument also reaches renderers on inactive children.
				foreach (Renderer r in models[i].GetComponentsInChildren<Renderer>(true))
				{
					r.sharedMaterial = materials[model.MaterialIndex];
				}
			}
		}
	}
}
