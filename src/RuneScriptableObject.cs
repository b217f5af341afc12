/*
 * Item asset type that adds nothing to the base item fields.
 */
using UnityEngine;

public class RuneScriptableObject : ItemScriptableObject
{
}
