/*
 * Base for pressable view elements that add a prefab child on Awake and detect a tap-and-hold. A
 * press records the time, a drag cancels the press, and Update fires OnPressAction plus optional
 * audio once the hold passes a threshold.
 */
using UnityEngine;

public abstract class ViewElement : MonoBehaviour {
	bool isBeingPressed;
	float pressTime;

	[SerializeField] protected GameObject viewPrefab;
	protected GameObject modelView;

	PlayAudioSource playAudioSourceComp;

	void Awake() {
		playAudioSourceComp = GetComponent<PlayAudioSource>();
		modelView = NGUITools.AddChild(gameObject, viewPrefab);
	}

    public bool clickBlockedOverride
    {
        get;
        set;
    }

	public abstract void OnPressAction();

	public virtual void OnPress(bool press) {
	    // Presses are ignored while the prefab child is inactive.
	    if (!modelView.gameObject.activeSelf)
	    {
	        return;
	    }

	    // clickBlockedOverride stops a press from starting a hold.
	    if (press && !clickBlockedOverride)
	    {
            pressTime = Time.time;
            isBeingPressed = true;
        }
	}

	public virtual void OnDrag(Vector2 delta) {
		isBeingPressed = false;
	}

	void Update() {
		if(isBeingPressed) {
			float holdTime = Time.time - pressTime;

			// The global setting is divided by 100 to get seconds, so a value of 50 means a 0.5
			// second hold.
			if (holdTime > Lornetro.GlobalVars.TapHoldDisplayTime / 100f) {
				OnPressAction();
				if(playAudioSourceComp != null) {
					playAudioSourceComp.TriggerAudio();
				}
				// Clearing the flag fires the action once per press rather than every frame.
				isBeingPressed = false;
			}
		}
	}
}
