/*
 * Turns the player's action choices into commands for the simulation. Awake links the TargetPicker
 * on the same object back to this component, and Initialize must run before any action call, since
 * it fetches the sim and hands it and the gameplay screen to the picker. Choosing an action reads
 * the selected ally and enemy from the picker and asks the sim for the action id. The command is
 * then inserted at once, or the action is stored in actionData and the picker enters second-target
 * mode so that InsertSecondTargetActionCommand can finish it. The remaining methods forward
 * interaction scores, target picks, main-agent swaps and autoplay to the sim as commands.
 */
using UnityEngine;
using Lornetro;

public class GameplayInputManager : MonoBehaviour {
	public TargetPicker TargetPicker {get; private set;}
	private BlackUnitySim unitySim;

	/// <summary>
	/// Pending action awaiting a second target; each InsertActionCommand call replaces it.
	/// </summary>
	private GamePlayTargetingActionData actionData;

	void Awake()
	{
		TargetPicker = GetComponent<TargetPicker>();
		// GetComponent returns null if no TargetPicker is on this GameObject, so this assignment
		// needs one there.
		TargetPicker.InputManager = this;
	}

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	}

	public void Initialize()
	{
		unitySim = GameplayServiceLocatorHelper.Get<BlackUnitySim>();
		TargetPicker.GameplayScrn = GameplayServiceLocatorHelper.Get<GameplayScreen>();
		TargetPicker.unitySim = unitySim;
		TargetPicker.Enable();
	}

	public void SelectPrimaryAction()
	{
		InsertActionCommand(SimActionType.Basic);
	}

	public void SelectSecondaryAction()
	{
		InsertActionCommand(SimActionType.Energy);
	}

	public void SelectSpecialAction()
	{
		InsertActionCommand(SimActionType.Special1);
	}

	public void SelectTalismanAction(SimActionType effectAction)
	{
		InsertActionCommand(effectAction);
	}

	void InsertActionCommand(SimActionType actionType)
	{
		// An ally must be selected; the enemy is optional, and -1 marks no target.
		int selectedSourceId = TargetPicker.GetSelectedAllyVisualAgent().simObject.GetObjectId();
		int selectedTargetId = -1;
		if (TargetPicker.GetSelectedEnemyVisualAgent() != null)
		{
			selectedTargetId = TargetPicker.GetSelectedEnemyVisualAgent().simObject.GetObjectId();
		}
		
		SimTimePeriods currentTimePeriod = unitySim.GetCurrentTimePeriod();
		int selectedActionId = unitySim.GetAgentActionId(selectedSourceId, actionType, currentTimePeriod);
		
		actionData  = new GamePlayTargetingActionData();
		actionData.agentIdSource = selectedSourceId;
		actionData.agentIdTarget = selectedTargetId;
		actionData.actionType = actionType;
		actionData.actionId = selectedActionId;
		
		// Here the command is deferred: arrows are shown, the gameplay screen is toggled off and
		// the picker waits for a second target.
		if (unitySim.NeedSecondaryTargetSelection(selectedSourceId, selectedActionId))
		{
			int ignoreId = -1;
			if (unitySim.ActionTargetIgnoresCaster(selectedSourceId, selectedActionId))
			{
				ignoreId = selectedSourceId;
			}
			PlaceArrowOnAgents(ignoreId);
			TargetPicker.GameplayScrn.ToggleScreenGamePlay(false);
			TargetPicker.secondTargetMode = true;
			
			if (ignoreId != -1)
			{
				TargetPicker.AddIdToIgnoreList(ignoreId);
			}
		}
		else if (unitySim.IsTargetingValid(selectedSourceId, selectedActionId))
		{	
			// The last argument -1 means no secondary target.
			unitySim.InsertCommand(new SimCommandChooseAction(selectedSourceId, selectedTargetId, selectedActionId, -1));
			TargetPicker.Reset();
			//send message to tutorial manager
			ServiceLocator.Get<BlackcombTutorialManager>().SendTutorialEvent(TutorialEvents.ACTION_SELECT, 
			                                                                 string.Empty);
		}
		else if (actionType != SimActionType.Basic)
		{
			// If the chosen action can't target validly, it is retried once as Basic; for example,
			// an invalid Energy action falls back to Basic, and an invalid Basic action inserts
			// nothing, which ends the recursion.
			InsertActionCommand(SimActionType.Basic);
		}
	}

	/// <summary>
	/// This relies on actionData set by an earlier InsertActionCommand that entered second-target
	/// mode.
	/// </summary>
	public void InsertSecondTargetActionCommand(int targetAgentId)
	{
		unitySim.InsertCommand(new SimCommandChooseAction(actionData.agentIdSource, actionData.agentIdTarget,
		                                                                   actionData.actionId, targetAgentId));
		TargetPicker.ClearTargetArrows();
		TargetPicker.Reset();
		//send message to tutorial manager
		ServiceLocator.Get<BlackcombTutorialManager>().SendTutorialEvent(TutorialEvents.ACTION_SELECT, 
		                                                                 string.Empty);
	}
	
	public void InsertInteractionResult(int score)
	{
		// This differs from InsertInteractionInput only in the flag, which is true here.
		unitySim.InsertCommand(new SimCommandResultInteraction(score, true));
	}
	
	public void InsertInteractionInput(int score)
	{
		unitySim.InsertCommand(new SimCommandResultInteraction(score, false));
	}

	public void SelectTarget(int sourceAgentId, int targetAgentId)
	{
		unitySim.InsertCommand(new SimCommandSelectTarget(sourceAgentId, targetAgentId));
	}

	public void Reset()
	{
		TargetPicker.Reset();
	}

	public void SwapMainAgent(int agentId)
	{
		unitySim.InsertCommand(new SimCommandSwapMainAgent(agentId));
	}

	private void PlaceArrowOnAgents(int ignoreId)
	{
		FactionType faction = TargetPicker.GetSelectedAllyVisualAgent().simObject.faction;
		// Only agents of the selected ally's own faction that are visible and alive get arrows,
		// skipping ignoreId.
		foreach (VisualPlayerAgent agent in unitySim.GetVisualAgentsByFaction(faction))
		{
			if (agent.simObject.isVisible
			    && agent.simObject.isAlive
			    && (agent.simObject.GetObjectId() != ignoreId))
			{
				TargetPicker.MakeTargetArrow(agent);
			}
		}
	}

	public void ChangeAutoplayState(bool isOn)
	{
		// The command is tagged with the local player challenger's id as its source.
		unitySim.InsertCommand(new SimCommandAutoplay(isOn) { sourceId = unitySim.SimManager.GetLocalPlayerChallenger().id });
	}
}
