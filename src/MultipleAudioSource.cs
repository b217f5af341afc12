/*
 * Describes how a group of AudioSources should be played: a format choice, a play limit, optional
 * random pitch and volume ranges, fade-in, loop duration and sequence delay. It holds no playback
 * logic of its own. Only the list cleanup, the trigger index and the two random helpers have
 * behavior here.
 */
using System.Collections.Generic;
using System;

using UnityEngine;

public class MultipleAudioSource : MonoBehaviour
{
	public enum MultipleAudioFormat
	{
		AllTogether,
		RandomSingle,
		Sequential,
		OnePerTrigger,
		ModifiableLoop
	}

	[SerializeField]
	public MultipleAudioFormat ClipFormat;

	public int CurrentTriggerIndex {
		get { return this.currentTriggerIndex; }
		set { this.currentTriggerIndex = value; }
	}

	[SerializeField]
	public List<AudioSource> AudioSourceList;
    [SerializeField]
    public int audioPlayLimit = -1;

    [SerializeField]
    [HideInInspector]
	public bool useRandomPitch;
    [HideInInspector]
    [SerializeField]
	public bool useRandomVolume;
    [HideInInspector]
    [SerializeField]
	public bool fadeIn;
    [HideInInspector]
    [SerializeField]
	public float minPitch;
    [SerializeField]
    [HideInInspector]
	public float maxPitch;
    [HideInInspector]
    [SerializeField]
	public float minVolume;

    [SerializeField]
    [HideInInspector]
    public float maxVolume = 1f;
    [HideInInspector]
    [SerializeField]
	public float modifiableLoopDuration = -1.0f;

	private int currentTriggerIndex;

    [HideInInspector]
    [SerializeField]
	public float delayBetweenSequence;

	/// <summary>
	/// Resets the trigger index to 0 each time the component wakes.
	/// </summary>
	public void Awake() { this.currentTriggerIndex = 0; }

	public List<AudioSource> GetAudioSources()
	{
		// A null list yields a fresh empty list that is not stored on the component, so adding to
		// it changes nothing here.
		if ( AudioSourceList == null ) return new List<AudioSource>();
		// Do not return nulls
		AudioSourceList.RemoveAll( asItem => asItem == null );
		return this.AudioSourceList;
	}

	/// <summary>
	/// Float Random.Range includes both ends; with minPitch and maxPitch left at 0 it returns 0,
	/// while volume defaults to a range of 0 to 1.
	/// </summary>
	public float GetRandomPitch() { return UnityEngine.Random.Range( minPitch, maxPitch ); }
	public float GetRandomVolume() { return UnityEngine.Random.Range( this.minVolume, this.maxVolume ); }
}
