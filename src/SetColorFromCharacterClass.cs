/*
 * Tints the required UIWidget with the palette color for the class type of the character in the
 * nearest parent CharacterDefContext, on enable and on each data change.
 */
using Lornetro;
using TalviNia;
using UnityEngine;

[RequireComponent(typeof(UIWidget))]
public class SetColorFromCharacterClass : MonoBehaviour
{
	private CharacterDefContext context;

	private void OnEnable()
	{
		this.context = this.GetComponentInParent<CharacterDefContext>();
		this.context.DataChanged += this.HandleDataChanged;
		this.HandleDataChanged();
	}

	private void OnDisable()
	{
		this.context.DataChanged -= this.HandleDataChanged;
	}

	private void HandleDataChanged()
	{
		// With no data, the previous tint stays.
		if (this.context.Data != null)
		{
			Color color = UIConstants.classColorPalette[this.context.Data.classType];
			this.GetComponent<UIWidget>().color = color;
		}
	}
}
