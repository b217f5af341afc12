/*
 * Immutable record linking an interaction Type to its data and visual Types, all set once in the
 * constructor.
 */
using System;
using Lornetro;
using UnityEngine;
 
public class InteractionTypeInfo 
{
    public readonly Type interactionType;
    public readonly Type dataType;
    public readonly Type visualType;

    public InteractionTypeInfo(Type interactionType, Type dataType, Type visualType)
    {
        this.interactionType = interactionType;
        this.dataType = dataType;
        this.visualType = visualType;
    }
}
