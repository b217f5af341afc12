using UnityEngine;

// Class: MultiItemDefintion
//
// The visual of a cut scene character: its model prefab.
//
public class MultiItemDefintion
{
	public GameObject Model_Prefab;
}
