/*
 * A serializable holder for a single sprite name, so the name can be edited wherever this is a
 * serialized field.
 */
using UnityEngine;
using System;

[System.Serializable]
public class NGUISpriteReference
{
	public string spriteName;
}
