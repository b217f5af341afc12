using System;

// Marks a list field to be drawn as a reorderable list in the inspector; it changes nothing at run time.
[AttributeUsage(AttributeTargets.Field)]
public class ReorderableListAttribute : UnityEngine.PropertyAttribute
{
    public ReorderableListAttribute()
    {
    }
}
