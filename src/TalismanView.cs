using UnityEngine;

// Class: TalismanView
//
// Shows a talisman as an item (icon, stars, level, name).
//
public class TalismanView : ItemView
{
	public void Configure(TalismanViewModel model)
	{
		base.Configure(model);
	}
}
