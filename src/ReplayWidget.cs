/*
 * Drives the replay HUD: pause, speed and exit buttons, a speed label refreshed every frame, and a
 * list of ability entries with the newest first. The button handlers act through TimeManager, and
 * Exit also ends the replay through APVPMatchManager. Each added action gets hold and release
 * callbacks that open and close a pooled tooltip. battleHudToolTip, keyed by ability name, keeps
 * at most one open tooltip per name.
 */
using UnityEngine;
using System.Collections.Generic;
using Lornetro;
using PathologicalGames;
using TalviNia.Tags;
using online.common.services.photon;
using Game.UI;

public class ReplayWidget : MonoBehaviour
{
	public PlayAudioSource onActionButtonHoldAudio;
	public PlayAudioSource onActionButtonReleaseAudio;

	[RagTag("PlaySprite")]
	private GameObject playSprite = null;

	[RagTag("PauseSprite")]
	private GameObject pauseSprite = null;

	[RagTag("Speed_Label")]
	private UILabel speedLabel = null;

	[RagTag("ActionsContainer")]
	private UIGrid replayActionsContainer = null;

	private Dictionary<string, Tooltip> battleHudToolTip = new Dictionary<string, Tooltip>();

	[RagTagButton("Pause_Btn")]
	public void OnPause()
	{
		// The flag is the state after this click. If the game is not paused now, the click pauses
		// it and the play sprite appears. Otherwise ApplySpeed resumes it and the pause sprite
		// returns.
		bool isPausedNow = !ServiceLocator.Get<TimeManager>().IsPaused();

		if (isPausedNow)
		{
			BlackcombServiceLocator.Get<TimeManager>().Pause();
		}
		else
		{
			BlackcombServiceLocator.Get<TimeManager>().ApplySpeed();
		}

		playSprite.SetActive(isPausedNow);
		pauseSprite.SetActive(!isPausedNow);
	}


	[RagTagButton("PlaySpeed_Btn")]
	public void OnPlaySpeed()
	{
		ServiceLocator.Get<TimeManager>().ChangeSpeed();
	}

	[RagTagButton("Exit_Btn")]
	public void OnExit()
	{
		ServiceLocator.Get<TimeManager>().ResumeStandardTimeScale();
		APVPMatchManager.Instance.EndReplay();
	}

	/// <summary>
	/// Both sprites are reset to the playing look, with the pause sprite visible, whatever value
	/// show has.
	/// </summary>
	public void Show(bool show)
	{
		playSprite.SetActive(false);
		pauseSprite.SetActive(true);
		gameObject.SetActive(show);
	}

	void Update()
	{
		// Escape exits only when the tutorial manager does not handle the back button first.
		if (Input.GetKeyDown(KeyCode.Escape) && !ServiceLocator.Get<BlackcombTutorialManager>().TryHandleBackButton())
		{
			OnExit();
		}

		// The time scale is rounded to a whole number, so a scale of 1.6 is shown as 2.
		speedLabel.text = AuthenticatePhotonClientResponse.StopAllConnections ("", 7009) + Mathf.RoundToInt(TimeManager.Instance.GetTimeScale());
	}

	public void AddAction(int abilityId, bool isLocalPlayer)
	{
		AbilityViewModel aModel = new AbilityViewModel(abilityId);
		Transform elementTransform = PoolManager.Pools[AuthenticatePhotonClientResponse.StopAllConnections ("", 5639)].Spawn(AuthenticatePhotonClientResponse.StopAllConnections ("", 8046), replayActionsContainer.transform.position, Quaternion.identity, replayActionsContainer.transform);
		// Forces unit local scale after the element is parented under the container.
		elementTransform.localScale = Vector3.one;
		ReplayActionListElement cmp = elementTransform.GetComponent<ReplayActionListElement> ();
		cmp.Configure(aModel);
		// The lambdas capture this element's aModel and elementTransform, so each element opens
		// its own tooltip at its own position.
		cmp.OnHoldAction = (x, y) => ShowToolTip(aModel.Name, aModel.Description, elementTransform.position, x, y);
		cmp.OnReleaseAction = () => CloseToolTip(aModel.Name);

		AddChildFirst (elementTransform);
	}

	/// <summary>
	/// Collects the new child and then the current children, detaches them all, and re-adds them in
	/// list order, so the new entry goes in ahead of the existing ones.
	/// </summary>
	void AddChildFirst(Transform nChild) {
		List<Transform> tChildList = new List<Transform> ();
		tChildList.Add (nChild);
		tChildList.AddRange (replayActionsContainer.GetChildList ());
		replayActionsContainer.transform.DetachChildren ();
		for (int i = 0; i < tChildList.Count; i++) {
			replayActionsContainer.AddChild (tChildList [i]);
		}
	}

	private void ShowToolTip(string title, string content, Vector3 position, int offsetX, int offsetY)
	{
		// A second hold on the same name while its tooltip is open does nothing, so neither a
		// duplicate tooltip nor a second sound appears.
		if (!battleHudToolTip.ContainsKey(title))
		{
			if (onActionButtonHoldAudio != null)
			{
				onActionButtonHoldAudio.TriggerAudio();
			}

			Tooltip cmp = PoolManager.Pools [AuthenticatePhotonClientResponse.StopAllConnections ("", 8398)].Spawn (AuthenticatePhotonClientResponse.StopAllConnections ("", 6843), transform).GetComponent<Tooltip> ();
			battleHudToolTip.Add(title, cmp);

			SpawnPool unitsHUDPool = PoolManager.Pools [AuthenticatePhotonClientResponse.StopAllConnections ("", 5574)];
			cmp.Configure(title, content, position, 0, offsetY, unitsHUDPool);
		}
	}

	private void CloseToolTip(string title)
	{
		// A release with no open tooltip is ignored. Otherwise the tooltip closes and its key is
		// freed, so the next hold can open it again.
		if (battleHudToolTip.ContainsKey(title))
		{
			if (onActionButtonReleaseAudio != null)
			{
				onActionButtonReleaseAudio.TriggerAudio();
			}
			battleHudToolTip[title].Close();
			battleHudToolTip.Remove(title);
		}
	}
}
