using UnityEngine;

public class DialogueAnimator : MonoBehaviour {
    public RuntimeAnimatorController dialogueAnimator;
    public Vector3 dialoguePositionOffset;
    public Vector3 dialogueRotationOffset;   // pitch, yaw, roll
    
    public void SetDialogueController() {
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
}
