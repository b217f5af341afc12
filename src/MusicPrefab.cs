/*
 * Holds a delay between tracks and a list of music clip names, both set in the inspector.
 */
using System.Collections.Generic;
using UnityEngine;

public class MusicPrefab : MonoBehaviour
{
	public float delayBetweenTracks;
	public List<string> musicClips = new List<string>();
}
