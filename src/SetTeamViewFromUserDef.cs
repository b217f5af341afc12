using UnityEngine;

/// <summary>
/// Set team view from user def.
/// </summary>
[RequireComponent(typeof(PvpTeamView))]
public class SetTeamViewFromUserDef : MonoBehaviour
{
	private UserDefContext context;						// user def context
	private PvpTeamView pvpTeamView;					// pvp team view

	private void OnEnable ()
	{
		pvpTeamView = GetComponent<PvpTeamView>();
		context = GetComponentInParent<UserDefContext>();
		context.DataChanged += HandleDataChanged;			// hook the event
		HandleDataChanged();
	}
	
	private void OnDisable ()
	{
		context.DataChanged -= HandleDataChanged;			// drop event for memory efficiency
	}

	private void HandleDataChanged()
	{
		if (context.Data != null)
		{
			UpdateTeamView();
		}
	}

	private void UpdateTeamView()
	{
		pvpTeamView.Configure(context.Data.pvpTeamViewModel);
	}
}
