/*
 * Looks up the VFXEventListener list stored under a tag in the sibling VisualObject's
 * vfxEventListenerByName, then turns every listener in it on or off; a tag with no entry does
 * nothing.
 */
using UnityEngine;
using System.Collections.Generic;
using GARLETOR;

public class CharacterAnimEventReceiver : MonoBehaviour {
	private VisualObject myVisualObject;

	void Start () {
		// Cached once in Start, so Start must have run before StartEffect or StopEffect is called,
		// because both read this reference.
		myVisualObject = gameObject.GetComponent<VisualObject>();
	}

	public void StartEffect(string tag) {
		List<VFXEventListener> eventListeners = null;
		myVisualObject.vfxEventListenerByName.TryGetValue(tag, out eventListeners);
		if (eventListeners != null)
		{
			for (int i = 0; i < eventListeners.Count; ++i)
			{
				eventListeners[i].TurnOn();
			}
		}

	}
		public void StopEffect(string tag) {

				List<VFXEventListener> eventListeners = null;
				myVisualObject.vfxEventListenerByName.TryGetValue(tag, out eventListeners);
				if (eventListeners != null)
				{
						for (int i = 0; i < eventListeners.Count; ++i)
						{
								eventListeners[i].TurnOff();
						}
				}



		}
}
