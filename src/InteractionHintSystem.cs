/*
 * Decides whether to show a hint for each interaction, using per-type counters stored in
 * PlayerPrefs as JSON. Start loads the counters and turns hints on. OnInteractionStart picks a
 * show type from the counters; when a hint is chosen, it subscribes to the perfect-reach event and
 * has the gameplay screen's hint instance set up and shown. OnInteractionReachPerfect taps the
 * finger for hints set to tap at that moment. OnInteractionFinish unsubscribes, hides the hint and
 * updates the counts, which stay in memory until SaveProgress writes them back.
 */
using System;
using System.Collections.Generic;
using Lornetro;
using common.x.tinyjson;
using common.x.tinyjson.types;
using TalviNia;
using UnityEngine;

public partial class InteractionHintSystem : MonoBehaviour
{
    /// <summary>
    /// PlayerPrefs key that holds the JSON-serialized progress dictionary.
    /// </summary>
    public const string PLAYER_PREF_PROGRESS = "interactionHintProgress";

    /// <summary>
    /// failureCount counts consecutive results other than GOOD or PERFECT and resets on either of
    /// those. executionCount counts every finished interaction of the type.
    /// </summary>
    class InteractionTypeProgress
    {
        public int failureCount;
        public int executionCount;
    }

    [SerializeField]
    public InteractionHintData[] hintData;
    
    // instance of the hint. will be null if hint is disabled
    InteractionHintInstance currentHintInstance;
    InteractionTypeProgress currentTypeProgress;
    InteractionHintData currentHintData;
    /// <summary>
    /// Keyed by the int value of InteractionType. LoadProgress creates it in Start, which must run
    /// before GetTypeProgress reads it.
    /// </summary>
    Dictionary<int, InteractionTypeProgress> progressByType;

    public bool IsEnabledOverride { get; set; }

    void Start()
    {
        LoadProgress();
        // Hints are enabled only after progress loads. Until then, the handlers return early or
        // only hide the hint.
        IsEnabledOverride = true;
    }

    public void OnInteractionStart(AbstractInteraction interaction)
    {
        if (!IsEnabledOverride)
        {
            return;
        }

        currentTypeProgress = GetTypeProgress(interaction.Type);

        currentShowType = DetermineShowType();
        if (currentShowType != ShowType.None)
        {
            // Subscribed only when a hint is shown, which matches the guarded unsubscribe in
            // OnInteractionFinish.
            interaction.OnReachPerfectEvent += OnInteractionReachPerfect;
            ShowHint(currentShowType, interaction.Type);
        }
    }

    public void OnInteractionFinish(AbstractInteraction interaction)
    {
        try
        {
            if (!IsEnabledOverride)
            {
                // When hints are switched off, any hint still showing is hidden and the counters
                // are left unchanged.
                if(currentHintInstance != null && currentHintInstance.enabled)
                {
                    BlackcombServiceLocator.Get<GameplayScreen>().HideInteractionHint();
                }
                return;
            }

            if (currentShowType != ShowType.None)
            {
                interaction.OnReachPerfectEvent -= OnInteractionReachPerfect;
                BlackcombServiceLocator.Get<GameplayScreen>().HideInteractionHint();
            }

            InteractionResultType result = InteractionResultType.PERFECT;

            // A result of -1 with no input counts as OK, which is a failure below. Any other value
            // is cast directly to InteractionResultType.
            if (interaction.Result == -1 && !interaction.WasAnyInput)
            {
                result = InteractionResultType.OK;
            }
            else
            {
                result = (InteractionResultType)interaction.Result;
            }

            // Example: results OK, LATE, GOOD give failureCount 1, 2, then 0, while executionCount
            // rises to 3.
            if (result == InteractionResultType.PERFECT ||
                result == InteractionResultType.GOOD)
            {
                currentTypeProgress.failureCount = 0;

            }
            else
            {
                currentTypeProgress.failureCount++;
            }
            currentTypeProgress.executionCount++;
        }
        catch (Exception e)
        {
            // Rethrown with the original exception's text in the message rather than as an inner
            // exception.
            throw new InvalidOperationException(string.Format("Interaction hint finish failed: {0}", e.ToString()));
        }
    }

    public void OnInteractionReachPerfect()
    {
        if (!IsEnabledOverride)
        {
            return;
        }

        // slightly tap the button after its reached perfect area
        // only tap when hint is set to tap on reaching perfect
        if(currentHintData.fingerEvent == InteractionHintData.FingerTapEvent.OnReachPerfect)
        {
            currentHintInstance.Tap();
        }
    }

    public ShowType DetermineShowType()
    {
        // Checks run in this order. Until executionCount reaches InteractionHintInitialCount, the
        // hint is always full. After that, failures at or above InteractionHintCountToShowFull
        // give full and failures at or above InteractionHintCountToShow give partial. Example with
        // limits 3, 3, 1: a fifth execution with 1 failure is Partial, with 3 failures is Full,
        // and with 0 failures is None.
        if (currentTypeProgress.executionCount < GlobalVars.InteractionHintInitialCount)
        {
            return ShowType.Full;
        }
        else if (currentTypeProgress.failureCount >= GlobalVars.InteractionHintCountToShowFull)
        {
            return ShowType.Full;
        }
        else if (currentTypeProgress.failureCount >= GlobalVars.InteractionHintCountToShow)
        {
            return ShowType.Partial;
        }

        return ShowType.None;
    }

    public void ShowHint(ShowType showType, InteractionType interactionType)
    {
        // get hint instance from the gameplay screen
        currentHintInstance = BlackcombServiceLocator.Get<GameplayScreen>().interactionHintInstance;
        // get data of the current interaction
        currentHintData = GetHintData(interactionType);
        // setup instance with data
        currentHintInstance.Setup(showType, currentHintData);
        // show hint
        BlackcombServiceLocator.Get<GameplayScreen>().ShowInteractionHint();
    }


    public void SaveProgress()
    {
        // Dumped without type hints, so loading rebuilds the dictionary from its declared key and
        // value types.
        string dumped = common.x.tinyjson.JSON.Dump(progressByType, EncodeOptions.NoTypeHints);
        PlayerPrefs.SetString(PLAYER_PREF_PROGRESS, dumped);
    }

    public void LoadProgress()
    {
        string dumped = PlayerPrefs.GetString(PLAYER_PREF_PROGRESS);

        // PlayerPrefs.GetString returns an empty string for a missing key, and that starts a fresh
        // empty dictionary.
        if (string.IsNullOrEmpty(dumped))
        {
            progressByType = new Dictionary<int, InteractionTypeProgress>();
        }
        else
        {
            Variant v = JSON.Load(dumped);
            JSON.MakeInto(v, out progressByType);
        }
    }

    void CompilerHint_DoNotCall()
    {
        JSON.DecodeDictionary<int, InteractionTypeProgress>(null);
    }

    InteractionTypeProgress GetTypeProgress(InteractionType interactionType)
    {
        InteractionTypeProgress progress = null;
        // The first lookup of a type creates and stores zeroed counters. The returned object is
        // therefore the one held in the dictionary, so later increments are saved with it.
        if (!progressByType.TryGetValue((int)interactionType, out progress))
        {
            progress = new InteractionTypeProgress();
            progressByType.Add((int)interactionType, progress);
        }
        return progress;
    }

    InteractionHintData GetHintData(InteractionType interactionType)
    {
        // Linear search in which the first matching entry wins. If no entry matches, it logs an
        // error and returns null.
        for(int i = 0; i < hintData.Length; i++)
        {
            if(hintData[i].interactionType == interactionType)
            {
                return hintData[i];
            }
        }

        GARLETORDebug.LogError("no hint data for interaction type " + interactionType);
        return null;
    }
}
