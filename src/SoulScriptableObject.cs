/*
 * Item scriptable object subtype that adds no members to its base.
 */
using UnityEngine;
using TalviNia;

public class SoulScriptableObject : ItemScriptableObject
{

}
