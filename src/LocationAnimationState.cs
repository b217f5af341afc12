/*
 * Snapshot of one node's Animator values, passed from LocationManager to Location.
 */
using System;

[Serializable]
public class LocationAnimationState
{
	public Location.State previousState;

	public Location.State currentState;

	public bool playTransition;

	public bool laserTransition;

	public Location.LaserState laser;
}
