/*
 * An empty Unity component: it declares no fields, methods or behaviour of its own.
 */
using GARLETOR.DebugConsole;
using UnityEngine;

public class DebugSetDeeplinkUrl : MonoBehaviour
{
    
}
