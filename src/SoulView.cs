using UnityEngine;

// Class: SoulView
//
// Shows a stack of souls as an item.
//
public class SoulView : ItemView
{
	public void Configure(SoulViewModel model)
	{
		base.Configure(model);
	}
}
