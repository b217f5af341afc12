/*
 * Registers the scene's gameplay managers with ServiceLocator once loading has finished and the
 * gameplay screen is registered, then signals completion so that listeners such as
 * GameplayInitializationManager can continue. OnDestroy unregisters the same managers and the
 * gameplay screen. The static members forward directly to BlackcombServiceLocator.
 */
using UnityEngine;
using System.Collections;
using Lornetro;
using Game.UI;

public class GameplayServiceLocatorHelper : InitializationController 
{
    private IEnumerator Start()
    {
        // Polls once per frame, so registration cannot run before both conditions hold.
        while (!GameLoader.isComplete || !BlackcombServiceLocator.IsRegistered<GameplayScreen>())
        {
            yield return null;
        }

        OnGameLoaded();
    }

    private void OnGameLoaded()
    {
        // Each lookup takes the first active object of that type in the scene, and passes null
        // when the scene has none.
        ServiceLocator.Register<VisualManager>(FindObjectOfType<VisualManager>());
        ServiceLocator.Register<ScenarioManager>(FindObjectOfType<ScenarioManager>());
        ServiceLocator.Register<BlackUnitySim>(FindObjectOfType<BlackUnitySim>());

        ServiceLocator.Register<GameplayInputManager>(FindObjectOfType<GameplayInputManager>());
        ServiceLocator.Register<InteractionManager>(FindObjectOfType<InteractionManager>());

        ServiceLocator.Register<TimeShifter>(FindObjectOfType<TimeShifter>());
        ServiceLocator.Register<VFXManager>(FindObjectOfType<VFXManager>());

        ServiceLocator.Register<AutoplayManager>(FindObjectOfType<AutoplayManager>());

        ServiceLocator.Register<TimeManager>(FindObjectOfType<TimeManager>());

        InitializationComplete();
    }
    
	void OnDestroy()
	{
		// GameplayScreen is unregistered here even though this class never registers it.
		ServiceLocator.Unregister<GameplayScreen>();
		ServiceLocator.Unregister<VisualManager>();
		ServiceLocator.Unregister<ScenarioManager>();
		ServiceLocator.Unregister<BlackUnitySim>();

        ServiceLocator.Unregister<GameplayInputManager>();
		ServiceLocator.Unregister<InteractionManager>();

		ServiceLocator.Unregister<TimeShifter>();
		ServiceLocator.Unregister<VFXManager>();

		ServiceLocator.Unregister<AutoplayManager>();

		ServiceLocator.Unregister<TimeManager>();
	}

	public static bool IsRegistered<T>()
	{
		return BlackcombServiceLocator.IsRegistered<T>();
	}

	public static T Get<T>()
	{
		return BlackcombServiceLocator.Get<T>();
	}

	public static void Register<T>(T obj)
	{
		BlackcombServiceLocator.Register<T>(obj);
	}
}
