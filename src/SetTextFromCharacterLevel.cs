using TalviNia;
using TalviNia.Tags;
using UnityEngine;

/// <summary>
/// Add this script to a GameObject that is a direct child of a TableFormatter that has a CharacterInstancesContext as its table builder
/// to set the text of a UILabel to CharacterInstanceData.Level.
/// </summary>
[RequireComponent(typeof(UILabel))]
public class SetTextFromCharacterLevel : MonoBehaviour
{
	private CharacterInstContext context;

	private void OnEnable()
	{
		this.context = this.GetComponentInParent<CharacterInstContext>();
		this.context.DataChanged += this.HandleDataChanged;
		this.HandleDataChanged();
	}

	private void OnDisable()
	{
		this.context.DataChanged -= this.HandleDataChanged;
	}

	private void HandleDataChanged()
	{
		if (this.context.Data != null && this.context.InstanceDTO != null)
		{
			this.GetComponent<UILabel>().text = this.context.InstanceDTO.level.ToString();
		}
		else
		{
			this.GetComponent<UILabel>().text = string.Empty;
		}

	}
}
