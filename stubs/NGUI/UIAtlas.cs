// Stand-in for NGUI's UIAtlas: a named set of sprites (only its name is used).
using UnityEngine;

public class UIAtlas : MonoBehaviour
{
}
