using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using PathologicalGames;
using TalviNia.Tags;

/// <summary>
/// A base class for elements enqueued to <see cref="CutSceneManager"/>.
/// </summary>
public class CutScene : MonoBehaviour
{
	public bool IsComplete { get; private set; }
	public bool IsSpawned { get; set; }
	public bool IsEnqueued { get; set; }
	public SpawnPool spawnPool { get; set; }
	protected System.Object data;
	protected List<IEnumerator> BeforeStartCoroutines = new List<IEnumerator>();
	protected List<IEnumerator> AfterEndCoroutines = new List<IEnumerator>();

	/// <summary>
	/// Sets cutscene data before setup method override.
	/// </summary>
	/// <param name="data">Data.</param>
	public void SetCutSceneData (System.Object data)
	{
		this.data = data;
	}

	/// <summary>
	/// Sets up the cut scene element. This method is to be overriden by inherited classes as necessary.
	/// </summary>
	public virtual void ConfigureCutScene()
	{
		BeforeStartCoroutines.Clear ();
		AfterEndCoroutines.Clear ();
	}
	
	/// <summary>
	/// Starts processing the cut sequence.
	/// </summary>
	public virtual void Play ()
	{
		StartCoroutine (PlaySequence());
	}

	private IEnumerator PlaySequence ()
	{
		while (BeforeStartCoroutines.Count > 0) {
			IEnumerator currentBeforeStartCo = BeforeStartCoroutines[0];
			BeforeStartCoroutines.Remove(currentBeforeStartCo);
			yield return StartCoroutine(currentBeforeStartCo);
		}

		yield return StartCoroutine (CutSceneSequence ());

		IsComplete = true;

		foreach (IEnumerator afterEndCo in AfterEndCoroutines) {
			StartCoroutine(afterEndCo);
		}
	}

	/// <summary>
	/// Sets up and handles the cut scene's main sequence. This virtual method is to be overriden by inherited classes.
	/// </summary>
	public virtual IEnumerator CutSceneSequence ()
	{
		yield return null;
	}
	
	/// <summary>
	/// Stops the cut scene element's process.
	/// </summary>
	public virtual void Stop ()
	{
		StopAllCoroutines ();
	}
	
	/// <summary>
	/// Resets the cut scene element to its base state. This should be called before a CutScene is to return to its pool.
	/// </summary>
	public virtual void Reset ()
	{
		this.data = null;
		IsComplete = false;
		IsSpawned = false;
		IsEnqueued = false;
		this.spawnPool.Despawn(this.transform);
	}

	/// <summary>
	/// Adds a coroutine to wait for completion before continuing from BeforeStartCoroutines.
	/// </summary>
	public void AddBeforeStartCoroutine(IEnumerator coroutine)
	{
		BeforeStartCoroutines.Add (coroutine);
	}

	/// <summary>
	/// Adds a coroutine to start after this cut scene is complete.
	/// </summary>
	/// <param name="coroutine">Coroutine.</param>
	public void AddAfterEndCoroutines (IEnumerator coroutine)
	{
		AfterEndCoroutines.Add (coroutine);
	}
}
