/*
 * A Unity component that adds no fields or behavior beyond MonoBehaviour.
 */
using blackcomb.common.versioning;
using UnityEngine;

public class DebugDataVersionProviderWrapper : MonoBehaviour
{
}
