/*
 * Abstract base for an interaction's on-screen visual: a subclass builds its display in Create
 * from the visualisation, the interaction and a width, may react to scored input in
 * OnInteractionInput, and places input-block prefabs as children of this object.
 */
using UnityEngine;
using Lornetro;

/// <summary>
/// Define the visual of an InteractionBlock.
/// </summary>
public abstract class AbstractInteractionVisual : MonoBehaviour
{
	public abstract void Create(InteractionVisualisation visualisation, AbstractInteraction interaction, float width);
	
	public virtual void OnInteractionInput (InteractionVisualisation visualisation, InteractionResultType resultType, float[] param) {}
	
	/// <summary>
	/// Parents the new instance here, resets its scale, shifts it by offset along local x and hands
	/// it the width; the prefab needs an InteractionVisualInputBlock component.
	/// </summary>
	protected InteractionVisualInputBlock InstantiateInputBlock(GameObject prefab, float offset, float width) {
		GameObject instance = GameObject.Instantiate(prefab);
		instance.transform.parent = transform;
		instance.transform.localScale = Vector3.one;
		instance.transform.localPosition = new Vector3(offset, 0, 0);

		InteractionVisualInputBlock block = instance.GetComponent<InteractionVisualInputBlock>();
		block.Width = width;

		return block;
	}
}
