using UnityEngine;

/// <summary>
/// Inspector hint: show the list field as a list whose items can be dragged into another order.
/// </summary>
public class ReorderableListAttribute : PropertyAttribute
{
}
