using System.Collections.Generic;
using GARLETOR;
using UnityEngine;

/// <summary>
/// The scene object that shows a sim object. It keeps the id of the object it shows; the effect
/// listeners of its model register themselves by tag.
/// </summary>
public class VisualObject : MonoBehaviour
{
    // Flags, so that callers can ask for several states at once.
    public enum VisualState
    {
        None = 0,
        Idle = 1,
        Animating = 2,
        MoveForward = 4,
        MoveBack = 8,
        Dying = 16,
        Dead = 32,
        Reviving = 64,
    }

    public Dictionary<string, List<VFXEventListener>> vfxEventListenerByName = new Dictionary<string, List<VFXEventListener>>();

    public VisualState CurrentVisualState { get; protected set; }

    public int ObjectId { get; private set; } = -1;

    public virtual void SetSimObject(BlackSimObject simObject)
    {
        ObjectId = simObject != null ? simObject.GetObjectId() : -1;
    }
}
