using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using TalviNia;
using DordaLia;
using System;

public class TutorialManager : MonoBehaviour
{

    #region Protected classes
    protected struct TutorialEvent {
        public string name;
        public string parameter;
    }
	#endregion


    #region Protected member variables
    protected Queue<TutorialEvent> eventQueue = new Queue<TutorialEvent>();
    protected Queue<Tutorial> tutorialQueue = new Queue<Tutorial>();
    protected HashSet<int> failedTutorialIdsSet = new HashSet<int>();
    protected Dictionary<int, Tutorial> tutorialMap = new Dictionary<int, Tutorial>();
    protected Dictionary<string, List<Tutorial>> appStateToTutorialsMap = new Dictionary<string, List<Tutorial>>();
    #endregion

    #region Public member variables
    public Action<List<Tutorial>> TriggerMatchingTutorialsFilter;
    private static bool isCreated = false;
    #endregion

    #region Public properties
    public bool Initialized { get; private set; }
    public bool IsEnabled { get; set; }
    public Tutorial ActiveTutorial { get; protected set; }
    public string CurrentAppState { get; protected set; }
    public bool IsTutorialActive {
        get { return ActiveTutorial != null; }
    }
    public bool TutorialPending {
        get { return tutorialQueue.Count > 0; }
    }
    #endregion

    public const string TUTORIAL_LAYER = "Tutorial";

    public static TutorialManager Instance {
        get { return BlackcombServiceLocator.Get<BlackcombTutorialManager>(); }
    }

    // The step of the world map tutorial the player has reached.
    public global::TutorialEvent CurTutorialEventProgress { get; set; }

    public bool CheckCanDoTutorialWorldMap() {
        return IsEnabled && !IsTutorialActive;
    }

    public TutorialManager () : base () {
        ActiveTutorial = null;
    }
    
    #region Static methods
    public static void ResetStaticVariables() {
        isCreated = false;
    }
	#endregion


    #region Method overrides
    protected virtual void Awake()
    {
        if (isCreated) {
            Destroy(gameObject);
            return;
        }
        isCreated = true;
        NFDontDestroyOnLoadObjects.AddObject (this.gameObject);
    }
    #endregion
    

    #region Initialization

    /// <summary>
    /// Initialize the tutorial manager.
    /// ITutorialData is an interface so we can easily
    /// create fake instances when running test environments.
    ///
    /// tutorialData is a list because we may have multiple tutorials at play at any given time
    /// </summary>
    /// <param name="tutorialData">Array of configured Tutorial definitions.</param>
    public virtual void Init(ITutorialData[] tutorialData)
    {
        if (!BuildMasterTutorialCollection(tutorialData)) {
            return;
        }

        if (Initialized) {
            return;
        }

        // If there are no tutorials for this user, fail init
        if (appStateToTutorialsMap.Count == 0) {
            return;
        }

        RegisterEventListeners();
        Initialized = true;
        IsEnabled = true;
        StartCoroutine(Run());
    }

    protected virtual void RegisterEventListeners()
    {

    }
    #endregion

    protected virtual void OnDestroy()
    {
    }

    #region Run

    /// <summary>
    /// End coroutine to allow us to give us time if it becomes necessary
    /// and to operate independently of the Update() cycle.
    /// </summary>
    /// <returns></returns>
    private IEnumerator Run()
    {
        while (true) {
            if (Initialized && IsEnabled) {
                if (eventQueue.Count > 0) {
                    // Handle events before processing the next iteration of tutorials
                    TutorialEvent tutorialEvent = eventQueue.Dequeue();
                    OnTutorialEventHandler(tutorialEvent.name, tutorialEvent.parameter);
                }
                UpdateCurrentTutorial();
            }
            yield return null;
        }
    }
    #endregion


    #region Tutorial activation and Trigger setting methods
    public List<Tutorial> FindTutorialsByTrigger(string appState, TutorialTrigger trigger)
    {
        List<Tutorial> tutorials, foundTutorials;

        // Avoid further null checks below
        if (string.IsNullOrEmpty(appState)) {
            return null;
        }

        foundTutorials = new List<Tutorial>();
        if (appStateToTutorialsMap.TryGetValue(appState, out tutorials)) {
            for(int i=0; i<tutorials.Count; i++) {
                if (tutorials[i].Trigger.MeetCriteria(this, trigger))
                {
                    foundTutorials.Add(tutorials[i]);
                }
            }
        }

        if (TriggerMatchingTutorialsFilter != null) {
            TriggerMatchingTutorialsFilter(foundTutorials);
        }

        return foundTutorials;
    }

    public void SetTrigger(TutorialTrigger trigger) {
        List<Tutorial> tutorials = FindTutorialsByTrigger(CurrentAppState, trigger);
        if (tutorials == null) {
            return;
        }

        for (int i = 0; i < tutorials.Count; i++) {
            AddTutorialToQueue(tutorials[i]);
        }
    }

    protected void AddTutorialToQueue(int tutorialId)
    {
        Tutorial tutorial;
        if (tutorialMap.TryGetValue(tutorialId, out tutorial)) {
            AddTutorialToQueue(tutorial);
        }
    }

    protected void AddTutorialToQueue(Tutorial tutorial)
    {
        if (tutorial.IsQueued) {
            // Skip if it's already in the queue
            return;
        }
        else if (ActiveTutorial != null && tutorial.Data.Id == ActiveTutorial.Data.Id) {
            // Skip if it's the currently active tutorial
            return;
        }
        else if (failedTutorialIdsSet.Contains (tutorial.Data.Id)) {
            // Player already failed this tutorial once, skip
            return;
        }

        tutorialQueue.Enqueue(tutorial);
        tutorial.IsQueued = true;
        
        if (!IsTutorialActive) {
            StartNextQueuedTutorial();
        }
    }
	#endregion


    #region Private methods
    protected void StartNextQueuedTutorial(bool stopExisting = true)
    {
        if (tutorialQueue.Count > 0) {
            Tutorial tutorial = tutorialQueue.Dequeue();

            if (tutorial.Begin()) {
                ActiveTutorial = tutorial;
                OnTutorialStart();
            };
        }
    }

    protected virtual void OnTutorialStart(){}

    /// <summary>
    /// Monitor the currently active tutorial.
    /// </summary>
    void UpdateCurrentTutorial()
    {
        if (IsTutorialActive && ActiveTutorial.TickBehaviour()) {
            if (ActiveTutorial.Succeeded) {
                MarkCurrentTutorialComplete();
            }
            else if (!failedTutorialIdsSet.Contains (ActiveTutorial.Data.Id)) {
                failedTutorialIdsSet.Add (ActiveTutorial.Data.Id);
            }

            OnTutorialEnd();

            ActiveTutorial = null;

            OnAppStateChange(CurrentAppState, true);

            StartNextQueuedTutorial();
        }
        else if (!IsTutorialActive && tutorialQueue.Count > 0) {
            StartNextQueuedTutorial();
        }
    }

    public void StopCurrentTutorial(bool reset){
        if (IsTutorialActive) {
            ActiveTutorial.Stop(reset);
        }
    }

    public void MarkCurrentTutorialComplete() {
        if (ActiveTutorial.IsCompleted) {
            // Already completed.  Is unexpected but probably OK.
            return;
        }

        ActiveTutorial.IsCompleted = true;
        UpdateUserTutorialProgress();
        tutorialMap.Remove(ActiveTutorial.Data.Id);
        List<Tutorial> tutorials;
        if (appStateToTutorialsMap.TryGetValue(ActiveTutorial.Data.AppState, out tutorials)) {
            tutorials.Remove(ActiveTutorial);
            if (tutorials.Count == 0) {
                appStateToTutorialsMap.Remove(ActiveTutorial.Data.AppState);
            }
        }

        // Disable tutorial system if there are no more tutorials remaining
        if (appStateToTutorialsMap.Count == 0) {
            IsEnabled = false;
        }
    }

    protected virtual void UpdateUserTutorialProgress() {}

    public void OnAppStateChange(string appState, bool forceChange = false)
    {
        if (CurrentAppState == appState && !forceChange) {
            return;
        }

        CurrentAppState = appState;

        if (!IsEnabled) {
            return;
        }

        if (!CanHandleAppStateChange(appState)) {
            return;
        }

        // No failures when restarting based on a state change
        // UNLESS this is a forced reset when the last tutotial in the queue just failed.
        if (!forceChange) {
            failedTutorialIdsSet.Clear();

            // Pull everything out of the queue if we're changing state
            foreach (Tutorial tutorial in tutorialQueue) {
                tutorial.IsQueued = false;
            }
            if (tutorialQueue.Count > 0) {
                tutorialQueue.Clear();
            }
        }

        HandleAppStateChanged(appState);
    }

    /// <summary>
    /// Handles trigger events where there is no additional AppState change.
    /// This is a way to jam new tutorials into the queue without changing tutorial
    /// criteria so no existing tutorials may advance to "CanFire" status.
    /// </summary>
    public void OnTrigger(string triggerName) {
        HandleTrigger (triggerName);
    }

    protected virtual void HandleTrigger(string triggerName) {
        TutorialTrigger bTrigger = new TutorialTrigger();
        bTrigger.triggerName = triggerName;
        SetTrigger(bTrigger);
    }

    protected virtual void OnTutorialEnd(){}

    protected virtual bool CanHandleAppStateChange(string appState)
    {
        if (string.IsNullOrEmpty(appState)) {
            return false;
        }
        return true;
    }

    protected virtual void HandleAppStateChanged(string newAppState)
    {
        OnTutorialAppStateHandler(newAppState);
        OnTrigger(newAppState);
    }

    protected virtual List<string> GetTutorialProgress () {
        return new List<string>();
    }

    public void SendTutorialEvent(string eventName, string parameter = "")
    {
        if (!IsTutorialActive) {
            return;
        }

        TutorialEvent newEvent;

        newEvent = new TutorialEvent();
        newEvent.name = eventName;
        newEvent.parameter = parameter;
        eventQueue.Enqueue(newEvent);
    }

    protected virtual void OnTutorialEventHandler(string eventName, string parameter)
    {
        if (ActiveTutorial != null) {
            ActiveTutorial.PushEventToBlackboard(eventName, parameter);
        }
    }

    protected virtual void OnTutorialAppStateHandler(string eventName)
    {
        if (ActiveTutorial != null) {
            ActiveTutorial.PushAppStateToBlackboard(eventName);
        }
    }
    #endregion


    #region Tutorial Utilities
    bool BuildMasterTutorialCollection(ITutorialData[] tutorialDataCollection)
    {
        List<string> completedTutorials = GetTutorialProgress();

        // Clear out the maps so that we can setup based on the current tutorial set
        tutorialMap.Clear();
        appStateToTutorialsMap.Clear();

        // Create the tutorial for each enabled GBALevel
        foreach(ITutorialData data in tutorialDataCollection)
        {
            if (!data.IsEnabled) { continue; }
            if (completedTutorials.Contains(data.Id.ToString())) { continue; }

            Tutorial tutorial = CreateTutorialObject(data);
            tutorial.SetData(data);
            tutorial.Init();

            // Store in the map by level id
            // To get tutorial: tutorialMap[level.Id]
            tutorialMap.Add(data.Id, tutorial);

            // Store in the map by app state
            // To get tutorial(s): appStateToTutorialsMap[level.AppState]
            List<Tutorial> tempTutorials;
            if (!appStateToTutorialsMap.TryGetValue(data.AppState, out tempTutorials)) {
                tempTutorials = new List<Tutorial>();
                appStateToTutorialsMap.Add(data.AppState, tempTutorials);
            }

            tempTutorials.Add(tutorial);
        }

        return true;
    }

    protected virtual Tutorial CreateTutorialObject(ITutorialData data) {
        return new Tutorial ();
    }

    public virtual bool IsTutorialCompleted(int tutorialId) {
        return true;
    }
    #endregion
}
