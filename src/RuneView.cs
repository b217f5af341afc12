using UnityEngine;

// Class: RuneView
//
// Shows a rune as a material (with its tooltip when asked for).
//
public class RuneView : MaterialView
{
	public void Configure(RuneViewModel model)
	{
		base.Configure(model);
	}
}
