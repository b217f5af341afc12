/*
 * Reports every swipe that matches the required direction, sending input progress and angle
 * through OnInput. The tier is fixed at OK when it begins, so direction affects only the reports,
 * not the grade.
 */
using UnityEngine;
using Lornetro;

public class InteractionSwipeRapidSuccessive : AbstractInteraction {
    #region Private Data

    float lastAngle = 0f;

    #endregion

    #region Public Interaction Interface

    public override InteractionType Type { get { return InteractionType.lgcy_SWIPE_RAPID_SUCCESSIVE; } }

    public InteractionDataSwipeRapidSuccessive Data { get { return base.Data as InteractionDataSwipeRapidSuccessive; } }

    #endregion

    #region Monobehaviour Methods

    protected override void Update() {
        base.Update();

        if (!IsPlaying || !IsInputTime)
            return;
    }



    #endregion

    #region Interaction Methods

    public override void Begin() {
        base.Begin();

        // Reset on every Begin; nothing else in this class changes it.
        ScoreTier = InteractionResultType.OK;
    }

    public override void Finish() {
        base.Finish();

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
        // For example, −45 becomes 315.
        if (lastAngle < 0f) lastAngle += 360f;

        EvaluateInput();
    }

    protected override void EvaluateInput() {
        if (IsAngleInLimit(lastAngle, Data.direction)) {
            if (OnInput != null) {
                FlashScreen();
                // The payload holds progress as a percent of the input window, then the angle; at
                // 1 s into a 4 s window that is 25.
                OnInput(InteractionResultType.INVALID, new float[] { 100f * ElapsedInputTime / Data.inputTimeLength, lastAngle });
            }
        }
    }
    #endregion
}
