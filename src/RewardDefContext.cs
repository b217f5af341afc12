using UnityEngine;
using System;

/// <summary>
/// Reward def context: scene-based places to reconfigure and load reward definition type data container.
/// </summary>
public class RewardDefContext : MonoBehaviour
{
	/// <summary>
	/// Notify any change to the <see cref="RewardDefinition"/> type data container.
	/// </summary>
	public event Action DataChanged;

	RewardDefinition data;                                                 // <see cref="RewardDefinition"/> type data container.

	/// <summary>
	/// Updates the data container and notifies object.
	/// </summary>
	public RewardDefinition Data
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
