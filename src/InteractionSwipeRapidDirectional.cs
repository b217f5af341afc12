using UnityEngine;
using Lornetro;

public class InteractionSwipeRapidDirectional : AbstractInteraction {
    #region Private Data
    float score = 0f;
    float lastAngle = 0f;
    #endregion

    #region Public Interaction Interface
    public override InteractionType Type { get { return InteractionType.lgcy_SWIPE_RAPID_DIRECTIONAL; } }

    public InteractionDataSwipeRapidDirectional Data { get { return base.Data as InteractionDataSwipeRapidDirectional; } }


    #endregion

    #region Monobehaviour Methods

    protected override void Update() {
        using (TalviNia.Benchmark.Start()) {
        base.Update();

        if (!IsPlaying || !IsInputTime)
            return;

        // Decay the score every frame and clamp it at 0
        score -= Time.deltaTime * Data.decayRate;
        if (score < 0f) score = 0f;

        if (OnInput != null)
            OnInput(InteractionResultType.INVALID, score);
        }
    }

    #endregion

    #region Interaction Methods
    public override void Begin() {
        base.Begin();
    }

    public override void Finish() {
        base.Finish();

        ScoreTier = InteractionManager.EvaluateTapBlock(Data.scoreTier, score, 100f);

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
        if (lastAngle < 0f) lastAngle += 360f;

        EvaluateInput();
    }

    protected override void EvaluateInput() {
        // Set of possible gestures:
        // up, down, left, right, upLeft, upRight, downLeft, downRight

        // Calculate if the input is in the direction the interaction demands
        if (IsAngleInLimit(lastAngle, Data.direction)) {
            FlashScreen();

            // Retrieve the score this click has
            score += Data.powerupRate;

            // Clamp to 100%
            if (score > 100f) score = 100f;
        }
    }
    #endregion
}
