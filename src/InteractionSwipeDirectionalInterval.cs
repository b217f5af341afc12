/*
 * Grades a fixed sequence of directional swipes, with one time block per required direction and a
 * delay gap between blocks. Init derives the whole input window from the block count, block length
 * and delay. Start creates one result block per direction. Each swipe's angle is normalised, and
 * EvaluateInput maps elapsed time to a block. It skips swipes in a gap or in an already used
 * block, and grades the rest by direction and timing. Finish averages the block tiers into
 * ScoreTier.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Lornetro;

public class InteractionSwipeDirectionalInterval : AbstractInteraction {

    #region Private Data

    float lastAngle = 0f;

    /// <summary>
    /// One entry per direction, indexed by swipe number; a block never swiped keeps the tier
    /// InputBlockResult starts with.
    /// </summary>
    private List<InputBlockResult> blocks = null;

    #endregion

    #region Public Interaction Interface

    public override InteractionType Type { get { return InteractionType.lgcy_SWIPE_DIRECTIONAL_INTERVAL; } }

    public InteractionDataSwipeDirectionalInterval Data { get { return base.Data as InteractionDataSwipeDirectionalInterval; } }

    #endregion

    #region Monobehaviour Methods

    private void Start() {
        blocks = new List<InputBlockResult>(Data.directions.Count);
        for (int i = 0; i < Data.directions.Count; i++) {
            blocks.Add(new InputBlockResult());
        }
    }

    #endregion

    #region Interaction Methods

    public override void Init(InteractionData data) {
        InteractionDataSwipeDirectionalInterval idata = data as InteractionDataSwipeDirectionalInterval;
        // The last block needs no trailing delay: 3 directions, 1 s blocks and a 0.5 s delay give
        // 3 × 1.5 − 0.5 = 4 s. The length is written into data before base.Init receives it.
        data.inputTimeLength = (idata.directions.Count * (idata.inputBlockLength + idata.repetitionDelay)) - idata.repetitionDelay;
        base.Init(data);
    }


    public override void Begin() {
        base.Begin();
    }

    public override void Finish() {
        base.Finish();

        ScoreTier = DetermineResult();

        if (OnFinish != null)
            OnFinish();
    }



    #endregion

    #region Input Evaluation
    public override void OnSwipeOrDragEnd(Gesture gesture) {
        if (!IsPlaying || !IsInputTime)
            return;

        // Angle from -180 ~ 180. Convert to 0 ~ 360
        lastAngle = gesture.GetSwipeOrDragAngle();
        // For example, −90 becomes 270.
        if (lastAngle < 0f) lastAngle += 360f;

        EvaluateInput();
    }

    protected override void EvaluateInput() {
        // Time elapsed modulo total length to quantify elapsed input time
        // To account for repetition delay

        float quantElapsedInputTime =
            ElapsedInputTime % (Data.inputBlockLength + Data.repetitionDelay);

        // If input happened during repetition delay, ignore
        if (quantElapsedInputTime > Data.inputBlockLength) {
            // With 1 s blocks and a 0.5 s delay, a swipe at 1.2 s is in the gap and dropped. A
            // swipe at 2.2 s has 0.7 s into its period and lands in block floor(2.2 / 1.5) = 1.
            return;
        }

        // Calculate which swipe it is
        int swipeNo = Mathf.FloorToInt(ElapsedInputTime / (Data.inputBlockLength + Data.repetitionDelay));
        // Keeps the index in range if elapsed time reaches or passes the end of the last block.
        if (swipeNo >= blocks.Count) swipeNo = blocks.Count - 1;

        InputBlockResult block = blocks[swipeNo];

        // Only count the first press
        if (block.hasClicked)
            return;

        // The block is marked used before the direction check, so a wrong swipe cannot be retried
        // in the same block.
        block.hasClicked = true;

        if (IsAngleInLimit(lastAngle, Data.directions[swipeNo])) {
            block.scoreTier = InteractionManager.EvaluateTapBlock(
                Data.scoreTier,
                quantElapsedInputTime,
                Data.inputBlockLength);
        } else {
            // A wrong direction gets a flat OK instead of a timing grade.
            block.scoreTier = InteractionResultType.OK;
        }

        if (OnInput != null) {
            FlashScreen();
            // The payload holds the block index, the percent of the block elapsed and the swipe
            // angle.
            OnInput(block.scoreTier, new float[] { swipeNo, 100f * quantElapsedInputTime / Data.inputBlockLength, lastAngle });
        }
    }

    private InteractionResultType DetermineResult() {
        int result = 0;
        for (int i = 0; i < blocks.Count; i++) {
            result += (int)blocks[i].scoreTier;
        }

        // This is a floored average of the tier values; tiers worth 2, 1 and 1 average to 4 / 3
        // and floor to 1.
        result = Mathf.FloorToInt(1f * result / blocks.Count);

        return (InteractionResultType)result;
    }
    #endregion
}
