/*
 * Ticks its decorated child through the base implementation and turns any exception thrown during
 * that tick into a failed status.
 */
using System;
using BTree;
using UnityEngine;


[Serializable]
public class ExceptionDecorator: DecoratorNode
{
	public ExceptionDecorator() { }

	public override STATUS Tick(BehaviourTree behaviourTree)
	{
		try
		{
			return base.Tick (behaviourTree);
		}
		catch (Exception)
		{
			return STATUS.STATE_FAILED;
		}
	}
}
