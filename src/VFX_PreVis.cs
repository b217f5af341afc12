using UnityEngine;

public class VFX_PreVis : MonoBehaviour {
    public Animator animator;
    public string stateName = string.Empty;
    public bool includeTransitioningTo = true;
    public int layerIndex = 0;
    public float playDelay = 0;
    public float fadeSpeed = 0.1f;

    private float timeInState;
    public GameObject obj;
    private bool fired = false;

    public float fadeDelayTimer = 0;
    public float timeRemaining = 0;

    private void Awake() {
        if (animator == null) {
            enabled = false;
            return;
        }

        if (string.IsNullOrEmpty(stateName)) {
            enabled = false; // set us to not do anything until we are assigned a state.
            return;
        }

        if (obj != null) {
            obj.gameObject.SetActive(false);
        }
    }

    private void Update() {
        bool inState = GetNewState();

        if (inState) {
            timeInState += Time.deltaTime;

            if (timeInState > playDelay && !fired) {

                if (obj != null) {
                    obj.gameObject.SetActive(true);                    
                }

                timeRemaining = fadeDelayTimer;

                fired = true;
            }
        }
        else {
            timeInState = 0;
            fired = false;
        }

        timeRemaining -= Time.deltaTime;
        if(timeRemaining <= 0) {
            if (obj != null) {
                obj.gameObject.SetActive(false);
            }
        }
    }
    
    private bool GetNewState() {
        // Check if animator is waiting for transition from a previous animation
        // Plays particle as soon as we enter the imminent animation instead of waiting for the previous animation to fully finish.
        if (animator.GetCurrentAnimatorStateInfo(layerIndex).IsName(stateName)) {
            return true;
        }
        else if ( includeTransitioningTo && animator.IsInTransition(layerIndex) ) {
            if (animator.GetNextAnimatorStateInfo(layerIndex).IsName(stateName)) {
                return true;
            }
        }
        return false;
    }
}
