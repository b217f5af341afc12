/*
 * Runs a tap interaction that is split into repetitionCount equal input blocks with
 * repetitionDelay gaps between them. Init derives the total input length from these values before
 * base setup, and Start creates one result per block. RegisterTimeEvents then schedules PERFECT,
 * GOOD and OK markers inside every block. During input, Update advances currentBlockIndex from
 * elapsed time and shows a kicker for any block that passed untapped, while OnTouch scores at most
 * one tap per block and per press. Finish closes the last block and averages all block tiers into
 * the final ScoreTier.
 */
using System.Collections.Generic;
using UnityEngine;
using Lornetro;
using TutorialEventAction = TutorialEvents;
using TalviNia;

public class InteractionTapSuccessiveFixed : AbstractInteraction
{

    /// <summary>
    /// Holds one result per repetition, filled by EvaluateInput, or by Finish for the last block.
    /// Earlier blocks that pass untapped keep their default tier.
    /// </summary>
    private List<InputBlockResult> blocks;
    private int currentBlockIndex;
    /// <summary>
    /// Set on touch and cleared on touch-up, so a held finger scores only once.
    /// </summary>
    private bool isDown;
    private VFXInfo callToActionVFX = null;
    /// <summary>
    /// Each tap effect is spawned on the first tap of its tier and reactivated on later taps.
    /// </summary>
    private Transform onTapVFX_OK = null;
    private Transform onTapVFX_GOOD = null;
    private Transform onTapVFX_PERFECT = null;
    private GameplayScreen gameplayScreen = null;
    /// <summary>
    /// Makes the successive-tap sound play at most once per block.
    /// </summary>
    private bool blockAudioPlayed;

    public override InteractionType Type
    {
        get
        {
            return InteractionType.TAP_SUCCESSIVE_FIXED;
        }
    }

    public InteractionDataTapSuccessiveFixed Data
    {
        get
        {
            return base.Data as InteractionDataTapSuccessiveFixed;
        }
    }

    private bool PlayKickerAudio
    {
        get
        {
            // True only on the final block, so kicker audio plays only with that block's kicker.
            return currentBlockIndex >= blocks.Count - 1 ;
        }
    }


    #region Unity Functions

    void Start()
    {
        // One fresh result per repetition; the list size sets the valid range of
        // currentBlockIndex.
        blocks = new List<InputBlockResult>(Data.repetitionCount);

        for (int i = 0 ; i < Data.repetitionCount ; ++i)
        {
            blocks.Add(new InputBlockResult());
        }

        AddAnimationListeners();

        gameplayScreen = GameplayServiceLocatorHelper.Get<GameplayScreen>();
        blockAudioPlayed =  false;

    }

    private void AddAnimationListeners()
    {
        animator.OnEnterAntic += OnEnterAntic;
        animator.OnEnterInput += OnEnterInput;
    }

    private void RemoveAnimationListeners()
    {
        animator.OnEnterAntic -= OnEnterAntic;
        animator.OnEnterInput -= OnEnterInput;
    }

	#endregion


	#region AbstractInteraction implementation

    protected override void RegisterVFXs()
    {
        RegisterFX(Data.callToActionVFX);
    }

    protected override void RegisterTimeEvents() 
    {

        base.RegisterTimeEvents();

        for (int i = 0; i < Data.repetitionCount; i++)
        {
            float timeOffsetUntilBlock = 0f; // time since begin until the start of this block
            float timeOffsetResultFromBlockStart = 0f; // time since the block start when result should appear
            float timeOffsetTotal = 0f; // total time offset since begin

            // Block i starts at anticipation plus i times (block length + delay). With 1 s
            // anticipation, 0.5 s blocks and 0.25 s delays, block 2 starts at 2.5 s, and each
            // tier's in-block offset is added to that.
            timeOffsetUntilBlock = Data.anticipationTimeLength;
            timeOffsetUntilBlock += CalculateBlockTimeOffset(i);

            // PERFECT
            timeOffsetResultFromBlockStart = Data.scoreTier.GetResultTimeOffset(InteractionResultType.PERFECT, Data.inputBlockLength);
            timeOffsetTotal = timeOffsetUntilBlock + timeOffsetResultFromBlockStart;
            RegisterTimeEvent(timeOffsetTotal, OnReachPerfectHandler);

            // GOOD
            timeOffsetResultFromBlockStart = Data.scoreTier.GetResultTimeOffset(InteractionResultType.GOOD, Data.inputBlockLength);
            timeOffsetTotal = timeOffsetUntilBlock + timeOffsetResultFromBlockStart;
            RegisterTimeEvent(timeOffsetTotal, OnReachGoodHandler);

            // OK
            timeOffsetResultFromBlockStart = Data.scoreTier.GetResultTimeOffset(InteractionResultType.OK, Data.inputBlockLength);
            timeOffsetTotal = timeOffsetUntilBlock + timeOffsetResultFromBlockStart;
            RegisterTimeEvent(timeOffsetTotal, OnReachOkHandler);

        }
    }

    void OnEnterAntic()
    {
        // Stretches the rest of the anticipation animation to fit anticipationTimeLength.
        animator.AdjustSpeedForRestOfAnim(Data.anticipationTimeLength,true);
    }

    void OnEnterInput()
    {
        // Fits the input animation to the whole derived input length, which covers all blocks and
        // gaps.
        animator.AdjustSpeedByLength( Data.inputTimeLength,true);

    }

    public override void Init(InteractionData data)
    {
        InteractionDataTapSuccessiveFixed tsfData = data as InteractionDataTapSuccessiveFixed;
        // Data must be the successive-fixed type. The total has no trailing gap: 3 blocks of 0.5 s
        // with 0.25 s delays gives 3 × 0.75 − 0.25 = 2.0 s. It is set before base.Init so the base
        // sees the derived length.
        data.inputTimeLength = tsfData.repetitionCount * (tsfData.inputBlockLength + tsfData.repetitionDelay) - tsfData.repetitionDelay;

        base.Init(data);
    }

    public override void Begin()
    {
        base.Begin();
    }

    public override void Finish()
    {
        base.Finish();

        // Calculate result for last block
        InputBlockResult lastBlock = blocks[currentBlockIndex];

        // Update never moves past the last block, so it is closed here. If untapped, it is
        // evaluated at zero elapsed time and the kicker shows LATE.
        if (!lastBlock.hasClicked)
        {
            lastBlock.hasClicked = true;
            lastBlock.scoreTier = InteractionManager.EvaluateTapBlock(Data.scoreTier, 0, Data.inputBlockLength);

            if (!IsAutoResult&&!IsReplay)
            {
                // The condition on the agent's sim object only forces a PERFECT kicker; the stored
                // tier is unaffected.
                if(Agent.GetSimObject().HasCondition("ebooved"))
                    {
                        ShowKicker(InteractionResultType.PERFECT, PlayKickerAudio);
                }
                else
                {
                    ShowKicker(InteractionResultType.LATE, PlayKickerAudio);
                }
                
            }
        }

        // Averages every block's tier, so it must come after the last block is closed above.
        ScoreTier = DetermineResult();

        if (OnFinish != null)
        {
            OnFinish();
        }

    }

	void OnDestroy()
	{
        RemoveAnimationListeners();
	}
	#endregion

    protected override void Update()
    {
        using (Benchmark.Start("InteractionTapSuccessiveFixed.Update"))
        {
            base.Update();

            if (!IsPlaying || !IsInputTime)
                return;

            // The index is clamped so time past the final block stays on it; 1.6 s with 0.5 s
            // blocks and 0.25 s gaps gives floor(1.6 / 0.75) = 2.
            int newBlockIndex = Mathf.Clamp(Mathf.FloorToInt(ElapsedInputTime / (Data.inputBlockLength + Data.repetitionDelay)), 0, blocks.Count - 1);


            if (!blockAudioPlayed)
            {
                // Position inside the current block period; values above inputBlockLength fall in
                // the gap.
                float blockElapsedTime = ElapsedInputTime % (Data.inputBlockLength + Data.repetitionDelay);
                InteractionResultType op = InteractionManager.EvaluateTapBlock(Data.scoreTier, blockElapsedTime , Data.inputBlockLength);
                if(op == InteractionResultType.PERFECT)
                {
                    // Fires the first frame the in-block time evaluates as PERFECT; the flag
                    // prevents repeats until the block changes.
                    Agent.PlaySuccessiveTapSFX(currentBlockIndex);
                    blockAudioPlayed = true;
                }

            }

            if (newBlockIndex != currentBlockIndex)
            {
                // Calculate result for previous block
                InputBlockResult prevBlock = blocks[currentBlockIndex];

                
                // A passed, untapped block only gets a kicker here; its hasClicked and tier are
                // left unchanged.
                if(!prevBlock.hasClicked && !IsAutoResult && !IsReplay)
                {
                    if(Agent.GetSimObject().HasCondition("ebooved"))
                    {
                        ShowKicker(InteractionResultType.PERFECT, PlayKickerAudio);
                    }
                    else
                    {
                        ShowKicker(InteractionResultType.LATE, PlayKickerAudio);
                    }
                }

                currentBlockIndex = newBlockIndex;
                // Re-arms the per-block sound for the new block.
                blockAudioPlayed = false;
            }
        }
    }

    public override void OnTouch(Gesture gesture)
    {

        // isDown blocks repeated scoring while a finger stays down; OnTouchUp clears it.
        if (!IsInputTime || !IsPlaying || isDown)
            return;

        isDown = true;

        EvaluateInput();


    }

    public override void OnTouchUp(Gesture gesture)
    {
        isDown = false;

    }


    #region AbstractInteraction implementation

    protected override void EvaluateInput()
    {
        using (Benchmark.Start("InteractionTapSuccessiveFixed.EvaluateInput"))
        {
            float blockElapsedTime = ElapsedInputTime % (Data.inputBlockLength + Data.repetitionDelay);

            // A tap in the gap between blocks is ignored and does not use up the block.
            if (blockElapsedTime > Data.inputBlockLength)
                return;

            // We were already input time and player took too long  to input before the last block
            if (currentBlockIndex >= blocks.Count)
                currentBlockIndex = blocks.Count - 1;

            // Only the block's first tap is scored; later taps in the same block are ignored.
            InputBlockResult result = blocks[currentBlockIndex];
            if (!result.hasClicked)
            {
                result.hasClicked = true;
                result.scoreTier = InteractionManager.EvaluateTapBlock(Data.scoreTier, blockElapsedTime, Data.inputBlockLength);
                if (!IsAutoResult&&!IsReplay)
                {
                    // With this condition on the agent's sim object, the kicker shows PERFECT, but
                    // the stored tier still comes from the tap timing.
                    if(Agent.GetSimObject().HasCondition("ebooved"))
                    {
                        ShowKicker(InteractionResultType.PERFECT, PlayKickerAudio);
                    }
                    else
                    {
                        ShowKicker(result.scoreTier, PlayKickerAudio);
                    }
                }


                if (OnInput != null)
                {
                    // The flash, tutorial event, tap effects and OnInput call all happen only when
                    // an OnInput listener exists.
                    FlashScreen();
                    BlackcombServiceLocator.Get<BlackcombTutorialManager>().SendTutorialEvent(TutorialEventAction.TAP, string.Empty);

                    switch (result.scoreTier)
                    {
                        case InteractionResultType.OK:
                        case InteractionResultType.LATE:
                            // LATE shares the OK effect. Each effect is spawned once, only for the
                            // local player and only if the data supplies it.
                            if (onTapVFX_OK == null)
                            {
                                if (Data.onTapVFX_OK != null && IsLocalPlayer)
                                {
                                    onTapVFX_OK = GameplayServiceLocatorHelper.Get<VFXManager>().SpawnVFX(Data.onTapVFX_OK.prefab, this.Agent, Data.onTapVFX_OK.joint);
                                }
                            }
                            else if (onTapVFX_OK != null)
                            {
                                onTapVFX_OK.gameObject.SetActive(true);
                            }
                            break;

                        case InteractionResultType.GOOD:
                            if (onTapVFX_GOOD == null)
                            {
                                if (Data.onTapVFX_GOOD != null && IsLocalPlayer)
                                {
                                    onTapVFX_GOOD = GameplayServiceLocatorHelper.Get<VFXManager>().SpawnVFX(Data.onTapVFX_GOOD.prefab, this.Agent, Data.onTapVFX_GOOD.joint);
                                }
                            }
                            else if (onTapVFX_GOOD != null)
                            {
                                onTapVFX_GOOD.gameObject.SetActive(true);
                            }
                            break;

                        case InteractionResultType.PERFECT:
                            if (onTapVFX_PERFECT == null)
                            {
                                if (Data.onTapVFX_PERFECT != null && IsLocalPlayer)
                                {
                                    onTapVFX_PERFECT = GameplayServiceLocatorHelper.Get<VFXManager>().SpawnVFX(Data.onTapVFX_PERFECT.prefab, this.Agent, Data.onTapVFX_PERFECT.joint);
                                }
                            }
                            else if (onTapVFX_PERFECT != null)
                            {
                                onTapVFX_PERFECT.gameObject.SetActive(true);
                            }
                            break;
                    }


                    // The payload is the block index, then the percent of the block elapsed; 0.2 s
                    // into block 1 with 0.5 s blocks gives {1, 40}.
                    OnInput(result.scoreTier, new float[] { currentBlockIndex, 100f * blockElapsedTime / Data.inputBlockLength});
                }
            }
        }
    }

    public float CalculateBlockTimeOffset(int blockIndex)
    {
        // Start of a block relative to input start; index 2 with 0.5 s blocks and 0.25 s delays
        // gives 1.5 s.
        return blockIndex * (Data.inputBlockLength + Data.repetitionDelay);
    }

    private InteractionResultType DetermineResult()
    {
        // Takes the integer mean of the tier enum values, rounded down; tiers valued 3, 2 and 2
        // give floor(7 / 3) = 2.
        int score = 0;
        for (int i = 0; i < blocks.Count; ++i)
        {
            score += (int)blocks[i].scoreTier;
        }

        score = Mathf.FloorToInt((float)score / (float)blocks.Count);
        return (InteractionResultType)score;
    }

    private void ShowKicker(InteractionResultType interactionResult, bool playaudio)
    {
        // Clears kickers still on screen so only the newest result shows.
        gameplayScreen.DespawnKickers();
        gameplayScreen.ShowInteractionResultKicker(Agent,interactionResult,playaudio);
    }


    #endregion

    protected override void RegisterFX(InteractionFX fx)
    {
        // Uses the effect's own triggerOffset as its delay in the driver.
        fxDriver.Register(fx, fx.triggerOffset);
    }
}
