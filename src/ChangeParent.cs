using UnityEngine;

// Class: ChangeParent
//
// Put on a character whose effects belong somewhere else than the joint they
// are spawned on: effects spawned on the joint named (in part) by InitialParent,
// or on no joint when InitialParent is unset, are moved under NewParent.
//
public class ChangeParent : MonoBehaviour
{
    public string InitialParent;
    public Transform NewParent;
}
