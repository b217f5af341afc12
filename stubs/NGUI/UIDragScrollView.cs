// Stand-in for NGUI's UIDragScrollView: lets dragging its object drag a scroll view (only switched on and off here).
using UnityEngine;

public class UIDragScrollView : MonoBehaviour
{
}
