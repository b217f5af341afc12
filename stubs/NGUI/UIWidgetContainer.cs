// Stand-in for NGUI's UIWidgetContainer: the base of controls that hold widgets.
using UnityEngine;

public abstract class UIWidgetContainer : MonoBehaviour
{
}
