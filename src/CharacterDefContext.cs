using UnityEngine;
using System;
using Lornetro;

/// <summary>
/// Character def context: scene-based places to reconfigure and load character definition type data container.
/// </summary>
public class CharacterDefContext : MonoBehaviour
{
	/// <summary>
	/// Notify any change to the <see cref="SimCharacterDefinition"/> type data container.
	/// </summary>
	public event Action DataChanged;

	SimCharacterDefinition data;

	/// <summary>
	/// Updates the data container and notifies object.
	/// </summary>
	public SimCharacterDefinition Data
	{
		get { return data; }
		set
		{
			if (data == value)
			{
				return;
			}
			data = value;
			NotifyDataChanged();
		}
	}

	protected void NotifyDataChanged()
	{
		if (DataChanged != null)
		{
			DataChanged();
		}
	}
}
