/*
 * Runs gameplay startup in a fixed order once the helper reports that the scene services are
 * registered. The input manager is initialized first. A coroutine then waits for the game loader,
 * initializes the sim and waits for its scenario data. After that it initializes the screen and
 * autoplay, registers a new dialog manager and signals completion. OnDestroy removes the dialog
 * manager under both its own type and its base type.
 */
using UnityEngine;
using System.Collections;
using Lornetro;

public class GameplayInitializationManager : InitializationController 
{
    public GameplayServiceLocatorHelper gameplayServiceLocatorHelper;

	void Awake()
	{
		gameplayServiceLocatorHelper.CallOnComplete(OnGameplayServicesRegistered);
	}

    private IEnumerator WaitForBlackUnitySim()
    {
        while (!GameLoader.isComplete)
        {
            yield return null;
        }

        BlackUnitySim blackUnitySim = BlackcombServiceLocator.Get<BlackUnitySim>();
		blackUnitySim.Initialize();

        while (blackUnitySim.isWaitingForScenarioData)
        {
            yield return null;
        }

		BlackcombServiceLocator.Get<GameplayScreen>().InitializeComponents();

		BlackcombServiceLocator.Get<AutoplayManager>().Initialize();

        // Built only after the sim and autoplay are initialized, since it is handed both of them.
        BattleDialogManager battleDialogManager = new BattleDialogManager(BlackcombServiceLocator.Get<CutSceneManager>(), BlackcombServiceLocator.Get<BlackUnitySim>(), BlackcombServiceLocator.Get<AutoplayManager>());
		BlackcombServiceLocator.Register(battleDialogManager);

		InitializationComplete();
    }

	private void OnGameplayServicesRegistered()
	{
		BlackcombServiceLocator.Get<GameplayInputManager>().Initialize();

		StartCoroutine(WaitForBlackUnitySim());
	}
	
	private void OnDestroy()
	{
		BlackcombServiceLocator.Unregister<BattleDialogManager>();
		// The dialog manager also registered itself as the base class (the next battle registers its own).
		BlackcombServiceLocator.Unregister<BaseDialogManager>();
	}
}
