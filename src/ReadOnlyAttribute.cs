/*
 * A marker attribute with no members; as a PropertyAttribute, it can be matched by a property
 * drawer.
 */
using UnityEngine;

public class ReadOnlyAttribute : PropertyAttribute {

}
