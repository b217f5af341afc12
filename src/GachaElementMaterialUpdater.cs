/*
 * Puts one material on every widget in a serialized list by setting each widget's startMaterial. A
 * null or empty list leaves UpdateMaterial with nothing to do.
 */
using UnityEngine;
using System.Collections.Generic;
using Lornetro;
using TalviNia;

public class GachaElementMaterialUpdater: MonoBehaviour {
	[SerializeField]
	private List<UIRendererWidget> 	subscribedWidget;
	
	
	public void UpdateMaterial(Material newMaterial)
	{
		if(subscribedWidget != null && subscribedWidget.Count > 0)
		{
			for(int i = 0; i < subscribedWidget.Count; i++)
			{
				subscribedWidget[i].startMaterial = newMaterial;
			}
		}
	}
}
