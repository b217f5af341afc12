/*
 * Runs a single-tap interaction. It registers the tap effects and timed PERFECT, GOOD and OK
 * markers. It accepts the first touch in the input window, scores it from the elapsed input time,
 * and reports the tier and timing to the OnInput listener. Begin resets the reach flags and
 * defaults the tier to LATE, so a window that ends without a tap keeps LATE when Finish runs.
 */
using System;
using UnityEngine;
using Lornetro;
using TutorialEventAction = TutorialEvents;
using online.common.services.photon;

public class InteractionTapSingle : AbstractInteraction
{
    public override InteractionType Type
    {
        get
        {
            return InteractionType.TAP_SINGLE;
        }
    }

    public InteractionDataTapSingle Data
    {
        get
        {
            return base.Data as InteractionDataTapSingle;
        }
    }

    bool hasInput = false;

    #region Unity Functions

    void Start()
    {
        animator.OnEnterAntic += OnEnterAntic;
        animator.OnEnterInput += OnEnterInput;
    }

    void OnDestroy()
    {
        animator.OnEnterAntic -= OnEnterAntic;
        animator.OnEnterInput -= OnEnterInput;
    }

    #endregion


    #region implemented abstract members of AbstractInteraction

    protected override void RegisterVFXs()
    {
        if (Data != null)
        {
            RegisterFX(Data.tapVFX);
            RegisterFX(Data.tapSFX);
        }
    }

    protected override void RegisterTimeEvents() 
    {
        base.RegisterTimeEvents();
        float perfectTime = 0f;
        // Each marker time is the anticipation length plus that tier's offset inside the input
        // window; for example, 1.0 s anticipation and a PERFECT offset of 0.4 s gives 1.4 s.
        perfectTime = GetTimeOffsetResultTap(Data, InteractionResultType.PERFECT);
        RegisterTimeEvent(perfectTime, OnReachPerfectHandler);
        float goodTime = GetTimeOffsetResultTap(Data, InteractionResultType.GOOD);
        RegisterTimeEvent(goodTime, OnReachGoodHandler);
        float okTime = GetTimeOffsetResultTap(Data, InteractionResultType.OK);
        RegisterTimeEvent(okTime, OnReachOkHandler);

    }

    void OnEnterAntic()
    {
    }

    void OnEnterInput()
    {

    }

    public override void Begin()
    {
        base.Begin();
        DidReachPerfect = false;
        DidReachGood = false;
        DidReachOk = false;

        ScoreTier = InteractionResultType.LATE;
    }

    public override void Finish()
    {
        base.Finish();

        if (OnFinish != null)
        {
            OnFinish();
        }
    }

    public override void OnTouch(Gesture gesture)
    {
        // Touches outside the input window are ignored, and so is any touch after the first
        // accepted tap.
        if (!IsInputTime || hasInput)
            return;

        // A touch on an object tagged with the spawn-coin RPC name is ignored and does not use up
        // the single tap.
        if (gesture.pickObject != null && gesture.pickObject.CompareTag(RpcServiceName.SPAWN_COIN))
            return;

        hasInput = true;

        EvaluateInput();
        if (OnInput != null)
        {
            BlackcombServiceLocator.Get<BlackcombTutorialManager>().SendTutorialEvent(TutorialEventAction.TAP, string.Empty);
            // The payload is the percent of the input window elapsed, then the raw elapsed
            // seconds; 0.3 s into a 1.2 s window gives {25, 0.3}. The tutorial event is only sent
            // when a listener exists.
            OnInput(ScoreTier, new float[] { 100f * ElapsedInputTime / InputTimeLength, ElapsedInputTime});
        }

    }

    protected override void EvaluateInput()
    {

        FlashScreen();
        ScoreTier = InteractionManager.EvaluateTapBlock(Data.scoreTier, ElapsedInputTime, InputTimeLength);

    }


    #endregion


    #region implemented abstract members of AbstractInteraction

    protected override bool GetVFXTimeOffset(InteractionFX vfx, ref float time)
    {
        // An offset resolved by the base is kept. Otherwise the effect's trigger event is mapped
        // to a result tier and timed like the markers.
        if (base.GetVFXTimeOffset(vfx, ref time))
            return true;

        InteractionResultType triggerEvent = InteractionFX.GetResultType(vfx.triggerEvent);

        time = GetTimeOffsetResultTap(Data, triggerEvent);

        return true;
    }

    private float GetTimeOffsetResultTap(InteractionDataTapSingle data, InteractionResultType result)
    {
        return data.anticipationTimeLength + data.scoreTier.GetResultTimeOffset(result, data.inputTimeLength);
    }

    #endregion	

}
