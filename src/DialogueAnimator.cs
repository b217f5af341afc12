/*
 * Switches a character into dialogue mode and moves it during a dialogue. SetDialogueController
 * swaps in the dialogue animator controller and turns off the particle, VFX and reveal components
 * in the character. ResetAnim and TriggerAnim place the character at positions shifted by
 * dialoguePositionOffset, and MoveTo eases it toward a target.
 */
using UnityEngine;

public class DialogueAnimator : MonoBehaviour {
    public RuntimeAnimatorController dialogueAnimator;
    public Vector3 dialoguePositionOffset;
    public Vector3 dialogueRotationOffset;   // pitch, yaw, roll
    
    public void SetDialogueController() {
        // With no dialogue controller assigned, nothing changes and the particle and VFX
        // components stay enabled.
        if (dialogueAnimator != null) {
            // Handle Animation Change
            Animator c = GetComponent<CharacterAnimator>().animator;
            c.runtimeAnimatorController = dialogueAnimator;

            // Turn off Particles
            var particles = GetComponentsInChildren<PlayParticlesFromAnimationState>();
            var vfx = GetComponentsInChildren<VFX_PreVis>();
            var revealGeo = GetComponent<RevealGeoOnRevive>();

            if (particles != null) {
                for (int i = 0; i < particles.Length; i++) {
                    particles[i].enabled = false;
                }
            }

            if (vfx != null) {
                for (int i = 0; i < vfx.Length; i++) {
                    vfx[i].enabled = false;
                }
            }

            if (revealGeo != null) {
                revealGeo.enabled = false;
            }
        }
    }

    public const string SPEAKER = "Speaker";
    public const string DIM = "Dim";
    public const string DIMMED = "Dimmed";

    // The animator state the character stands in while another one speaks.
    public string DimState { get; set; }

    // Where the character stands while in a dialogue.
    public Transform DialogueLocation {
        get {
            // Transform.Find looks for a direct child of this name, not deeper descendants;
            // without one, the character's own transform is used.
            Transform location = transform.Find("DialogueLocation");
            return location != null ? location : transform;
        }
    }

    public void ResetAnim() {
        // Stops a running MoveTo so it cannot keep pulling the character after the reset; every
        // other coroutine on this component stops too.
        StopAllCoroutines();
        transform.localPosition = dialoguePositionOffset;
        transform.localEulerAngles = dialogueRotationOffset;
    }

    // Plays trigger and moves the character from start to end (offset by dialoguePositionOffset).
    public void TriggerAnim(string trigger, Vector3 start, Vector3 end) {
        CharacterAnimator characterAnimator = GetComponent<CharacterAnimator>();
        if (characterAnimator != null && characterAnimator.animator != null) {
            characterAnimator.animator.SetTrigger(trigger);
        }
        transform.localPosition = start + dialoguePositionOffset;
        StartCoroutine(MoveTo(end + dialoguePositionOffset));
    }

    private System.Collections.IEnumerator MoveTo(Vector3 end) {
        // Each frame covers a fraction of deltaTime × 10 of the remaining distance, about 1/6 at
        // 60 fps. The loop ends by snapping to the target once within 0.1 units, which is a
        // squared distance of 0.01.
        while ((transform.localPosition - end).sqrMagnitude > 0.01f) {
            transform.localPosition = Vector3.Lerp(transform.localPosition, end, Time.deltaTime * 10f);
            yield return null;
        }
        transform.localPosition = end;
    }
}
