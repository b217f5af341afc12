using System;
using System.Collections.Generic;
using UnityEngine;
using Lornetro;

public class InteractionRoulette : AbstractInteraction {
    #region Helper Classes
    private class ResultStruc {
        public int index;
        public int weight;
    }
    #endregion

    #region Private Data
    int result = 0;

    private bool hasInput = false;

    private float pointerSpeed = 0f;
    private float pointerPercent = 0f;
    #endregion


    #region Public Interaction Interface
    public override InteractionType Type { get { return InteractionType.lgcy_ROULETTE; } }

    public InteractionDataRoulette Data { get { return base.Data as InteractionDataRoulette; } }

    public override int Result { get { return result; } }

    #endregion

    #region Monobehaviour Methods
    private void Start() {
        // Calculate pointer speed from the loop time
        pointerSpeed = 1f / Data.loopTime;
    }

    private void OnDestroy() {

    }
    #endregion

    #region Helper Methods
    protected override void RegisterVFXs() {
        
    }
    #endregion

    #region Interaction Methods
    public override void Begin() {
        base.Begin();
        result = 0;
    }

    public override void Finish() {
        base.Finish();

        EasyTouch.On_TouchDown -= OnTouch;

        if (OnFinish != null)
            OnFinish();
    }

    protected override void Update() {
        using (TalviNia.Benchmark.Start()) {
        base.Update();

        if (!IsInputTime)
            return;

        // Move the pointer
        pointerPercent += 100f * pointerSpeed * Time.deltaTime;

        // Loop the pointer
        if (pointerPercent > 100f)
            pointerPercent = 0f;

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

        Finish();
    }


    protected override void EvaluateInput() {
        FlashScreen();

        // Evaluate result
        result = EvaluateResult(pointerPercent);
    }

    /// <summary>
    /// Determine the result based on order from shortest to longest
    /// </summary>
    private int EvaluateResultSorted(float pointerPercent) {
        using (TalviNia.Benchmark.Start()) {

        // List of our results from shortest to longest
        List<ResultStruc> resStruc = new List<ResultStruc>(Data.scoreTier.results.Count);

        // Total weight
        int totalWeight = 0;

        for (int i = 0; i < Data.scoreTier.results.Count; i++) {
            resStruc.Add(new ResultStruc() { index = i, weight = Data.scoreTier.results[i] });
            totalWeight += Data.scoreTier.results[i];
        }
        // Sort to shortest
        resStruc.Sort((ResultStruc a, ResultStruc b) => {
            return a.weight.CompareTo(b.weight);
        });

        // Pointer position
        float pointerPos = totalWeight * pointerPercent / 100f;

        // Current sum
        int currWeight = 0;

        for (int i = 0; i < resStruc.Count; i++) {
            currWeight += resStruc[i].weight;
            // Pointer position is within the total weight so far
            if (currWeight >= pointerPos) {
                return resStruc[i].index;
            }
        }
        }

        return 0;
    }

    /// <summary>
    /// Evaluate the result based on the order from the agent model
    /// </summary>
    private int EvaluateResult(float pointerPercent) {
        // Total weight
        int totalWeight = 0;

        for (int i = 0; i < Data.scoreTier.results.Count; i++) {
            totalWeight += Data.scoreTier.results[i];
        }

        // Pointer position
        float pointerPos = totalWeight * pointerPercent / 100f;

        // Current sum
        int currWeight = 0;

        for (int i = 0; i < Data.scoreTier.results.Count - 1; i++) {
            currWeight += Data.scoreTier.results[i];
            // Pointer position is smaller than the total weight so far
            if (pointerPos < currWeight ) {
                return i;
            }
        }

        // If not satisfied any of the weight constraints, 
        // it must be the last result
        return Data.scoreTier.results.Count - 1;
    }
    #endregion
}
