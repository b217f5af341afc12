/*
 * Holds one talisman stat modifier: a reference stat, a target stat, both chosen from
 * SimPlayerAgentStatTypes, and an amount.
 */
using System;
using Lornetro;
using GARLETOR;
using UnityEngine;

[Serializable]
public class SimTalismanStatBundle
{
	[StringDropDown(typeof(SimPlayerAgentStatTypes))]
	public string modRef;	
	[StringDropDown(typeof(SimPlayerAgentStatTypes))]
	public string modTarget;	
	public int modAmountOutHundred;
	
	public SimTalismanStatBundle()
	{
	}
}
