using UnityEngine;

/// <summary>
/// Inspector hint: show the field only while the named bool field of the same object has the given value.
/// </summary>
public class BoolDependentAttribute : PropertyAttribute
{
	public readonly string boolFieldName;
	public readonly bool showWhen;

	public BoolDependentAttribute(string boolFieldName, bool showWhen)
	{
		this.boolFieldName = boolFieldName;
		this.showWhen = showWhen;
	}
}
