/*
 * Runs a rapid-tap interaction in which each fresh press during the input window reports how far
 * through the window it landed. Begin spawns the local player's active VFX and subscribes to the
 * animator's antic and input events. Finish unsubscribes, expires that VFX and raises OnFinish.
 * OnTouch evaluates a press only if the finger was lifted since the last one. EvaluateInput spawns
 * the tap VFX on the first reported tap and replays its particles on later taps.
 */
using System;
using UnityEngine;
using Lornetro;

public class InteractionRapidTapSuccessive : AbstractInteraction {

    #region Private Data

    /// <summary>
    /// Set by OnTouch and cleared by OnTouchUp, so a held finger counts as a single tap.
    /// </summary>
    private bool isDown = false;

    private Transform activeVfx = null;
    private Transform tapVfx = null;
    /// <summary>
    /// Cached from tapVfx when it spawns; stays null if the prefab has no ParticleSystem, and then
    /// later taps play nothing.
    /// </summary>
    private ParticleSystem tapParticles = null;

    #endregion

    #region Public Interaction Interface

    public override InteractionType Type { get { return InteractionType.lgcy_RAPID_TAP_SUCCESSIVE; } }

    public InteractionDataRapidTapSuccessive Data { get { return base.Data as InteractionDataRapidTapSuccessive; } }

    #endregion

    #region Monobehaviour Methods

    protected override void Update() {
        base.Update();

        if (!IsPlaying || !IsInputTime )
            return;
    }



    #endregion

    #region Interaction Methods

    public override void Begin() {
        base.Begin();

        // Local player has vfxs
        if (Data.activeVFX.prefab != null && IsLocalPlayer )
            activeVfx = GameplayServiceLocatorHelper.Get<VFXManager>().SpawnVFX(Data.activeVFX.prefab, Agent, Data.activeVFX.joint, true, null);

        AddListeners();
    }

    public override void Finish() {
        base.Finish();

        RemoveListeners();

        // Expire active vfx if any
        if (activeVfx != null)
            GameplayServiceLocatorHelper.Get<VFXManager>().ExpireVFX(activeVfx);

        if (OnFinish != null)
            OnFinish();
    }

    private void OnDestroy() {
        // Unsubscribing a handler that was never added is harmless for C# events, so this is fine
        // even if Begin never ran.
        RemoveListeners();
    }



    #endregion


    #region Antic Input Alteration

    private void AddListeners() {
        animator.OnEnterAntic += OnEnterAntic;
        animator.OnEnterInput += OnEnterInput;
    }

    private void RemoveListeners() {
        animator.OnEnterAntic -= OnEnterAntic;
        animator.OnEnterInput -= OnEnterInput;
    }

    private void OnEnterAntic() {

    }

    private void OnEnterInput() {

    }

    #endregion

    #region Input Evaluation
    public override void OnTouch(Gesture gesture) {
        if (isDown || !IsPlaying || !IsInputTime)
            return;

        isDown = true;

        EvaluateInput();
    }

    public override void OnTouchUp(Gesture gesture) {
        isDown = false;
    }

    protected override void EvaluateInput() {
        using (TalviNia.Benchmark.Start()) {
        WasAnyInput = true;
        // WasAnyInput is set for every evaluated tap, but VFX work and the progress report happen
        // only while OnInput has a subscriber.
        if (OnInput != null) {

            // Spawn the tap vfx once
            // With particle system attached
            if (tapVfx == null) {
                // If the prefab is missing or the player is not local, tapVfx stays null and this
                // check runs again on each tap.
                if (Data.tapVFX.prefab != null && IsLocalPlayer) {
                    tapVfx = GameplayServiceLocatorHelper.Get<VFXManager>().SpawnVFX(Data.tapVFX.prefab, Agent, Data.tapVFX.joint, false, null);
                    tapParticles = tapVfx.GetComponent<ParticleSystem>();
                }
            } else if (tapParticles != null) {
                // Every time there is an input, restart the tap particle
                tapParticles.Play();
            }

            // The tier is INVALID because this reports progress, not a grade; for example, 1.5 s
            // elapsed of a 3 s window reports 50.
            OnInput(InteractionResultType.INVALID, 100f * ElapsedInputTime / Data.inputTimeLength);
        }

        
        }
    }
    #endregion
}
