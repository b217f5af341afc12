/*
 * Creates the game's long-lived singletons inside a benchmark, adds each one to the objects kept
 * across scene loads, and sets up the online manager with an HTTP provider and a single
 * SimDataManager that its clients share.
 */
using UnityEngine;
using online.client.bootstrap;
using TalviNia;
using TalviNia.Analytics;
using Lornetro;
using DordaLia;

public partial class GameLoader
{
    private void CreateSingletons()
    {
        using (Benchmark.Start("CreateSingletons"))
        {
            Singleton<LeanplumManager>.Create();
            NFDontDestroyOnLoadObjects.AddObject(LeanplumManager.Instance);

            Singleton<LocManager>.Create();
            NFDontDestroyOnLoadObjects.AddObject(LocManager.Instance);

            Singleton<ScreenTransitioner>.Create();
            NFDontDestroyOnLoadObjects.AddObject(ScreenTransitioner.Instance);

            Singleton<SceneTransitioner>.Create();
            NFDontDestroyOnLoadObjects.AddObject(SceneTransitioner.Instance);

            // Reuses an HTTP provider already on the loader's object, and adds one if there is
            // none.
            UnityHttpProvider httpProvider = GetComponent<UnityHttpProvider>() ?? gameObject.AddComponent<UnityHttpProvider>();
            BlackcombOnlineManager onlineManager = BlackcombOnlineManager.Create(httpProvider);
            onlineManager.Initialize();

            // Made after the online manager, because the clients it is handed to are reached
            // through that manager.
            DataManager = new SimDataManager();
            onlineManager.Client.InventoryClient.SimDataManager = DataManager;
            onlineManager.Client.MatchClient.SimDataManager = DataManager;
            onlineManager.Client.APVPClient.SimDataManager = DataManager;

            Singleton<BlackcombLoginFlow>.Create();
            NFDontDestroyOnLoadObjects.AddObject(BlackcombLoginFlow.Instance);

            Singleton<BlackcombDeeplinkingManager>.Create();
            NFDontDestroyOnLoadObjects.AddObject(BlackcombDeeplinkingManager.Instance);
            BlackcombDeeplinkingManager.Instance.Initialize();

            // Reached through Instance rather than Create, and not added to the kept objects here.
            Singleton<APVPMatchManager>.Instance.Initialize();
        }
    }
}
