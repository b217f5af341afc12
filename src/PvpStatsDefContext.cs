using UnityEngine;
using System;

/// <summary>
/// Pvp stats def context: scene-based places to update and configure PvPStatsDefinitions.
/// </summary>
public class PvpStatsDefContext : MonoBehaviour
{
	/// <summary>
	/// Notify any change to the <see cref="PvpStatsDefinition"/> type data container.
	/// </summary>
	public event Action DataChanged;

	PvpStatsDefinition data;						// data value to be stored
	public Color highlightColor;                    // Info list highlight color
	public Color lowlightColor;                     // Info list lowlight color

	/// <summary>
	/// Updates the data container and notifies object.
	/// </summary>
	public PvpStatsDefinition Data
	{
		get { return data; }
		set
		{
			if (data == value)
			{
				return;
			}
			data = value;
			if (DataChanged != null)
			{
				DataChanged();
			}
		}
	}
}
