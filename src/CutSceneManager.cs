using System.Collections;
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// CutSeneManager process queues and displays cutscenes that are enqueued to it.
/// </summary>
public class CutSceneManager : MonoBehaviour
{
	private Queue cutSceneElements = new Queue();
	private bool _isProcessing = false;
	private CutScene currentCutScene;

	/// <summary>
	/// The current cut scene element.
	/// </summary>
	public CutScene CurrentCutScene {
		get {
			return currentCutScene;
		}
	}

	/// <summary>
	/// Flag for whether a <see cref="CutScene"/> is currently being played.
	/// </summary>
	public bool IsProcessing { get { return _isProcessing; } }

	/// <summary>
	/// Initialize this CutSceneManager instance.
	/// </summary>
	public void Initialize() {
		ServiceLocator.Register<CutSceneManager>( this );

	}

	public void Unregister() {
		ServiceLocator.Unregister<CutSceneManager>();
	}

	/// <summary>
	/// Enqueue a cut scene element. Starts processing the queue if necessary.
	/// </summary>
	/// <param name="cutSceneElement">Cut scene element object.</param>
	public void EnqueueCutSceneElement (CutScene cutSceneElement)
	{
		cutSceneElement.IsEnqueued = true;
		cutSceneElements.Enqueue(cutSceneElement);

		if (!_isProcessing) {
			StartCoroutine("ProcessCutSceneQueue");
		}
	}

	/// <summary>
	/// Processes the queue of cut scenes.
	/// </summary>
	/// <returns>The coroutine.</returns>
	private IEnumerator ProcessCutSceneQueue ()
	{
		_isProcessing = true;
		
		while (_isProcessing) {
			if (cutSceneElements.Count <= 0) {
				_isProcessing = false;
				break;
			}

			currentCutScene = cutSceneElements.Dequeue () as CutScene;

			if (currentCutScene == null) {
				yield break;
			}

			currentCutScene.Play ();

			while (!currentCutScene.IsComplete) {
				yield return null;
			}

			currentCutScene.Reset ();
			currentCutScene = null;
		}

		yield return null;
	}

	/// <summary>
	/// Finishes the processing of CutScenes. This does not matter whether it is being played or not.
	/// </summary>
	public void FinishProcessing (bool waitToFinishProcessing)
	{
		// only stop the current one if it is processing

		// if you don't tell it to completely Stop it, it just doesn't reset until it's completely done
		if (waitToFinishProcessing && _isProcessing)
		{
			_isProcessing = false;
			this.StopCoroutine ("ProcessCutSceneQueue");

			// stop the current CutScene
			if (currentCutScene != null)
			{
				currentCutScene.Reset ();
			}
		}
		else
		{
			_isProcessing = false;
			this.StopCoroutine ("ProcessCutSceneQueue");
		}

		// Clear queued cutScenes
		while (cutSceneElements.Count > 0)
		{
			// Return next queued CutScene to its pool
			CutScene nextCutScene = (CutScene) cutSceneElements.Dequeue ();
			nextCutScene.Reset ();
		}
	}

	/// <summary>
	/// Raises the destroy event.
	/// </summary>
	void OnDestroy() {
		ServiceLocator.Unregister<CutSceneManager>();
	}
}
