using UnityEngine;
using online.common.services.photon;

public class DisableFromAnimState : MonoBehaviour {

    public Animator animator;
    public string stateName = string.Empty;
    public bool includeTransitioningTo = true;
    public int layerIndex = 0;
    public float playDelay = 0;

    public ParticleSystem particles;

    // Private vars.
    private float timeInState;
    private bool fired = false;

    private void Awake() {
        if (animator == null) {
            Debug.Log(AuthenticatePhotonClientResponse.StopAllConnections("", 6540) + gameObject.name + AuthenticatePhotonClientResponse.StopAllConnections("", 9051));
            enabled = false;
            return;
        }

        if (string.IsNullOrEmpty(stateName)) {
            Debug.Log(AuthenticatePhotonClientResponse.StopAllConnections("", 5493) + gameObject.name + AuthenticatePhotonClientResponse.StopAllConnections("", 5159));
            enabled = false; // set us to not do anything until we are assigned a state.
            return;
        }
    }

    private void Update() {
        bool inState = GetNewState();

        if (inState) {
            timeInState += Time.deltaTime;

            if (timeInState > playDelay && !fired) {
                this.transform.localScale = new Vector3(0f, 0f, 0f);

                if (particles) {
                    var emission = particles.emission;
                    emission.enabled = false;
                }

                fired = true;
            }
        }
        else {
            timeInState = 0;
            fired = false;
        }
    }

    private bool GetNewState() {
        // Check if animator is waiting for transition from a previous animation
        // Plays particle as soon as we enter the imminent animation instead of waiting for the previous animation to fully finish.
        if (animator.GetCurrentAnimatorStateInfo(layerIndex).IsName(stateName)) {
            return true;
        }
        else if (includeTransitioningTo && animator.IsInTransition(layerIndex)) {
            if (animator.GetNextAnimatorStateInfo(layerIndex).IsName(stateName)) {
                return true;
            }
        }
        return false;
    }
}
