using UnityEngine;

// Class: AnimateMaterialParameter
//
// Marks the time-shift effect's renderer, whose camera is its parent's.
//
public class AnimateMaterialParameter : MonoBehaviour
{
}
