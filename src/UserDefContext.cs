using UnityEngine;
using System;

/// <summary>
/// User definition context.
/// </summary>
public class UserDefContext : MonoBehaviour
{
	/// <summary>
	/// Notify any change to the <see cref="UserDefinition"/> type data container.
	/// </summary>
	public event Action DataChanged;

	UserDefinition data;                                                 // <see cref="UserDefinition"/> type data container.

	/// <summary>
	/// Updates the data container and notifies object.
	/// </summary>
	public UserDefinition Data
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
