/*
 * Adds no members of its own and inherits triggerOffset, triggerEvent and FireFX unchanged.
 */
using System;
using Lornetro;
using GARLETOR;

[Serializable]
public class InteractionSFX : InteractionFX
{
};
