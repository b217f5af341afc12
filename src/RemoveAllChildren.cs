/*
 * On Awake, destroys every GameObject parented directly under this object's transform.
 */
using System;
using UnityEngine;

public class RemoveAllChildren : MonoBehaviour
{
    private void Awake()
    {
        foreach ( Transform t in transform )
        {
            UnityEngine.Object.Destroy( t.gameObject );
        }
    }
}
