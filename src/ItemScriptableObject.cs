/*
 * Base item asset holding tags, name, description and model prefab.
 */
using UnityEngine;
using System.Collections.Generic;

public class ItemScriptableObject : ScriptableObject
{
    public List<string> tags;
    public string itemName;
    public string itemDescription;
    public GameObject modelPrefab;
}
