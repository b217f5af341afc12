/*
 * Hides the help content and its background on Start. ShowContent and Close then show or hide both
 * of them together.
 */
using UnityEngine;

public class HelpPanel : MonoBehaviour {
	public GameObject content;
	public GameObject background;
	void Start () {
		content.SafeSetActive(false);
		background.SafeSetActive(false);
	}

	public void ShowContent() {
		content.gameObject.SafeSetActive(true);
		background.SafeSetActive(true);
	}
	public void Close() {
		content.gameObject.SafeSetActive(false);
		background.SafeSetActive(false);
	}
}
