/*
 * Sweeps a pointer back and forth between 0 and 100 percent, and grades the single tap that stops
 * it. Start derives the base speed from loopTime. While input time lasts, Update moves and bounces
 * the pointer and reports its position through OnInput every frame. OnTouch takes the first tap
 * only, scores the position as 2, 1 or 0, then finishes.
 */
using System;
using UnityEngine;
using Lornetro;

public class InteractionRouletteBar : AbstractInteraction {

    #region Private Data
    int result = 0;

    /// <summary>
    /// Set by the first accepted tap; every later tap is ignored.
    /// </summary>
    private bool hasInput = false;

    /// <summary>
    /// Base speed in sweeps per second: a loopTime of 2 gives 0.5, i.e. 50 percent per second
    /// before ease.
    /// </summary>
    private float pointerSpeed = 0f;
    private float pointerPercent = 0f;
    private int direction = 1;
    #endregion


    #region Public Interaction Interface
    public override InteractionType Type { get { return InteractionType.lgcy_ROULETTE_BAR; } }

    public InteractionDataRouletteBar Data { get { return base.Data as InteractionDataRouletteBar; } }

    public override int Result { get { return result; } }

    #endregion

    #region Monobehaviour Methods
    private void Start() {
        // Calculate pointer speed from the loop time
        pointerSpeed = 1f / Data.loopTime;
    }

    private void OnDestroy() {
        EasyTouch.On_TouchDown -= OnTouch;
    }
    #endregion

    #region Helper Methods
    protected override void RegisterVFXs() {
        
    }
    #endregion

    #region Interaction Methods
    public override void Begin() {
        base.Begin();
        // Nothing in this class changes ScoreTier after this; the graded outcome is carried by
        // Result.
        ScoreTier = InteractionResultType.OK;
        result = 0;
        direction = 1;
    }

    public override void Finish() {
        base.Finish();

        if (OnFinish != null)
            OnFinish();
    }

    protected override void Update() {
        using (TalviNia.Benchmark.Start()) {
        base.Update();

        // Outside input time the pointer freezes. Inside it, ease adds speed in proportion to
        // position: with base 50 and ease 1, the pointer at 60 percent moves at 110 percent per
        // second.
        if (!IsInputTime)
            return;

        // Move the pointer
        pointerPercent += (100f * pointerSpeed + pointerPercent * Data.ease) * Time.deltaTime * direction;

        // Flip direction
        if (direction == 1 && pointerPercent > 100f) {
            // Snapping to the end keeps the pointer within 0 to 100 before it reverses.
            direction = -1;
            pointerPercent = 100;
        }
        else if (direction == -1 && pointerPercent < 0f) {
            direction = 1;
            pointerPercent = 0;
        }

        if (OnInput != null)
            OnInput(InteractionResultType.INVALID, pointerPercent);
        }
    }
    #endregion
    #region Input Evaluation
    public override void OnTouch(Gesture gesture) {
        if (!IsInputTime || hasInput)
            return;

        hasInput = true;

        EvaluateInput();

        // The result is evaluated before Finish, so OnFinish listeners see the final Result.
        Finish();
    }


    protected override void EvaluateInput() {
        FlashScreen();

        // Evaluate result
        result = EvaluateResult(pointerPercent);
    }

    /// <summary>
    /// Evaluate the result based on the perfect and good ranges
    /// </summary>
    private int EvaluateResult(float pointerPercent) {
        

        // Both ranges are inclusive and checked perfect first, so an overlap scores 2; with
        // perfect 45–55 and good 30–70, a pointer at 60 scores 1.
        if (pointerPercent >= Data.scoreTier.perfect.x && pointerPercent <= Data.scoreTier.perfect.y) {
            return 2;
        }

        if (pointerPercent >= Data.scoreTier.good.x && pointerPercent <= Data.scoreTier.good.y) {
            return 1;
        }

        // Outside both ranges, it must be the lowest result
        return 0;
    }
    #endregion
}
