/*
 * Editor attribute that records a Type for a string field's drop-down.
 */
using System;

public class StringDropDownAttribute : UnityEngine.PropertyAttribute
{
    public Type listType = null;

    public StringDropDownAttribute(Type listType)
    {
        this.listType = listType;
    }

}
