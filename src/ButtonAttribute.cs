using UnityEngine;

/// <summary>
/// Inspector hint: show the bool field as a button that sets it for one update.
/// </summary>
public class ButtonAttribute : PropertyAttribute
{
}
