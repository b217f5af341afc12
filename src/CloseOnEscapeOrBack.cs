/*
 * On each frame where Escape is pressed, this runs the configured onESC delegates. When the list
 * is empty, it pops the top screen from ScreenManager instead.
 */
using UnityEngine;

using System.Collections.Generic;

public class CloseOnEscapeOrBack : MonoBehaviour {	
	public List<EventDelegate> onESC = new List<EventDelegate>();

    void Update () {
        if (Input.GetKeyDown(KeyCode.Escape)) {
            if (onESC.Count > 0) {
                EventDelegate.Execute(onESC);
            } else {
                ScreenManager.Instance.PopScreen();
            }
        }
    }
}
