/*
 * Empty item scriptable object subtype, so all of its behaviour comes from its base.
 */
using UnityEngine;
using TalviNia;

public class TalismanScriptableObject : ItemScriptableObject
{

}
