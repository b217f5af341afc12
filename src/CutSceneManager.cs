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

	private const string STORY_PANEL_PREFAB = "StoryCutScenePanel";

	private List<object> cutscene = new List<object>();
	private List<string> characters = new List<string>();
	private List<MultiItemDefintion> characterItems = new List<MultiItemDefintion>();

	/// <summary>
	/// The elements of a story's cut scene, in order: its dialogue lines and sounds.
	/// </summary>
	public List<object> Cutscene { get { return cutscene; } }

	/// <summary>
	/// The names of the characters that speak in the cut scene, each once.
	/// </summary>
	public List<string> Characters { get { return characters; } }

	public CutSceneManager()
	{
	}

	public CutSceneManager(Lornetro.SimDialogueDefinition[] dialogue)
	{
		if (dialogue == null)
		{
			return;
		}
		foreach (Lornetro.SimDialogueDefinition line in dialogue)
		{
			cutscene.Add(line);
			foreach (string character in line.Characters)
			{
				if (!string.IsNullOrEmpty(character) && !characters.Contains(character))
				{
					characters.Add(character);
					characterItems.Add(new MultiItemDefintion { Model_Prefab = Resources.Load<GameObject>(character) });
				}
			}
		}
	}

	/// <summary>
	/// The visual of the character at index in Characters.
	/// </summary>
	public CutSceneCharacter UseCharacter(int index)
	{
		return new CutSceneCharacter(characters[index], characterItems[index]);
	}

	/// <summary>
	/// Plays the cut scene's dialogue lines one after the other in the story panel.
	/// </summary>
	public IEnumerator ProcessCutscene()
	{
		_isProcessing = true;
		GameObject panelPrefab = Resources.Load<GameObject>(STORY_PANEL_PREFAB);
		StoryScreen storyScreen = Object.FindObjectOfType<StoryScreen>();

		foreach (object element in cutscene)
		{
			if (!_isProcessing)
			{
				break;
			}
			Lornetro.SimDialogueDefinition line = element as Lornetro.SimDialogueDefinition;
			if (line == null || panelPrefab == null)
			{
				continue;
			}

			GameObject panelObject = Object.Instantiate(panelPrefab);
			StoryCutScenePanel panel = panelObject.GetComponent<StoryCutScenePanel>();
			if (panel != null)
			{
				currentCutScene = panel;
				panel.SetCutSceneData(new StoryCutScenePanel.StoryCutScenePanelModel(line, storyScreen));
				panel.ConfigureCutScene();
				panel.Play();
				while (_isProcessing && !panel.IsComplete)
				{
					yield return null;
				}
				currentCutScene = null;
			}
			Object.Destroy(panelObject);
		}

		_isProcessing = false;
	}

	/// <summary>
	/// A character of a cut scene and its visual.
	/// </summary>
	public class CutSceneCharacter
	{
		public string Name { get; private set; }
		public MultiItemDefintion MultiItemDef { get; private set; }

		public CutSceneCharacter(string name, MultiItemDefintion multiItemDef)
		{
			Name = name;
			MultiItemDef = multiItemDef;
		}
	}
}
