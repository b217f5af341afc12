// Stand-in for NGUI's UIDragDropContainer: marks an object that dropped items are moved into.
using UnityEngine;

public class UIDragDropContainer : MonoBehaviour
{
}
