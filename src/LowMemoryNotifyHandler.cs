/*
 * Declares an empty MonoBehaviour, so attaching it to an object adds no behaviour of its own.
 */
using UnityEngine;


public class LowMemoryNotifyHandler : MonoBehaviour
{
}
