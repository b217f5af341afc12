/*
 * Event behaviour that adds hidden interaction data and an interaction type.
 */
using UnityEngine;

public class InteractionEventScriptableObject : EventBehaviourScriptableObject
{
    [HideInInspector]
    public InteractionData interactionData;
    public InteractionType interactionType;
}
