using System.Collections;
using System.Collections.Generic;

using TalviNia.Tags;
using Lornetro;

/// <summary>
/// Base dialog cut scene.
/// </summary>
public class BaseDialogCutScene : CutScene
{
	[RagTag("LeftDialogBox")]
	protected BattleDialogBox leftDialogBox;
	[RagTag("RightDialogBox")]
	protected BattleDialogBox rightDialogBox;

	protected bool shouldSkipCurrent;

	private float currentDialogDisplayTime;
	private float displayDelay = 3f;

	/// <summary>
	/// The CutScene's model.
	/// </summary>
	/// <value>The cs model.</value>
	private BaseDialogCutScene.DialogCutSceneModel CsModel {
		get { 
			return data as BaseDialogCutScene.DialogCutSceneModel; 
		}
	}

	/// <summary>
	/// Raises the awake event.
	/// </summary>
	void Awake ()
	{
		HideAllDialogs ();
	}

	/// <summary>
	/// Configures the cut scene.
	/// </summary>
	public override void ConfigureCutScene ()
	{
		DialogCutSceneModel csModel = data as DialogCutSceneModel;
		if (csModel == null)
			return;
	}

	/// <summary>
	/// Cuts the scene sequence.
	/// </summary>
	/// <returns>The scene sequence.</returns>
	public override IEnumerator CutSceneSequence ()
	{
		// Loop through our dialogs, but don't instantiate another dialog until
		// the current one has slid off screen entirely
		for (int i = 0; i < CsModel.dialogs.Count; ++i)
		{
			shouldSkipCurrent = false;

			// Create the current dialog
			StartCoroutine (DisplayDialog (CsModel.dialogs [i]));

			while (!shouldSkipCurrent)
			{
				yield return null;
			}

			shouldSkipCurrent = false;

			// Hide the current dialog
			HideAllDialogsWithTween ();

			// Wait for current near box to reset to default position
			while (rightDialogBox.IsBusy || leftDialogBox.IsBusy)
			{
				yield return null;
			}
			HideAllDialogs ();
		}

		BlackcombServiceLocator.Get<BlackcombTutorialManager>().SendTutorialEvent(TutorialEvents.FE_DIALOGUE_END, string.Empty);
	}

	/// <summary>
	/// Displays the dialog.
	/// </summary>
	/// <returns>The dialog.</returns>
	/// <param name="dialog">Dialog.</param>
	protected virtual IEnumerator DisplayDialog (Dialog dialog)
	{
		if (dialog.position == Dialog.DialogPosition.LEFT) {
			leftDialogBox.gameObject.SetActive (true);
			leftDialogBox.Init ();
			leftDialogBox.Show ();

			leftDialogBox.Configure (dialog.characterModel, dialog.text, dialog.actorType);
			leftDialogBox.ShowWithTween ();
		}
		else
		{
			rightDialogBox.gameObject.SetActive (true);
			rightDialogBox.Init ();
			rightDialogBox.Show ();

			rightDialogBox.Configure (dialog.characterModel, dialog.text, dialog.actorType);
			rightDialogBox.ShowWithTween ();
		}

		while (rightDialogBox.IsBusy || leftDialogBox.IsBusy)
		{
			yield return null;
		}

		if (CsModel.isAutoplay)
		{
			currentDialogDisplayTime = displayDelay;
			while (currentDialogDisplayTime > 0)
			{
				currentDialogDisplayTime -= UnityEngine.Time.deltaTime;
				yield return null;
			}
			shouldSkipCurrent = true;
		}
	}

	/// <summary>
	/// Hides all dialogs.
	/// </summary>
	public void HideAllDialogsWithTween ()
	{
		leftDialogBox.HideWithTween();
		rightDialogBox.HideWithTween();

	}

	/// <summary>
	/// Hides all dialogs instantly.
	/// </summary>
	public void HideAllDialogs ()
	{
		leftDialogBox.Hide();
		rightDialogBox.Hide();
	}

	/// <summary>
	/// Click event for the Dialog screen.
	/// </summary>
	public void OnClick ()
	{
		shouldSkipCurrent = true;
	}

	/// <summary>
	/// Model object for BaseDialogCutScenes.
	/// </summary>
	public class DialogCutSceneModel
	{
		public List<Dialog> dialogs = new List<Dialog>();
		public bool isAutoplay;

		/// <summary>
		/// Initializes a new instance of the
		/// <see cref="BaseDialogCutScene.DialogCutSceneModel"/> class.
		/// </summary>
		/// <param name="dialogueSequence">A list of dialog objects</param>
		/// <param name="isAutoplay">Whether or not dialogue will move automatically.</param>
		public DialogCutSceneModel (List<Dialog> dialogueSequence, bool isAutoplay)
		{
			this.isAutoplay = isAutoplay;
			dialogs = dialogueSequence;
		}
	}
}
