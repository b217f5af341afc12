/*
 * Mirrors this component's enabled state onto the speedlines object. Awake hides it, and when the
 * component starts enabled, the OnEnable that follows shows it again.
 */
using UnityEngine;

public class speedlineVisibility : MonoBehaviour
{
    public GameObject speedlines;
        
	void Awake()
    {
        if (speedlines != null)
        {
            speedlines.SetActive(false);
        }
	}

    void OnEnable()
    {
        if (speedlines != null)
        {
            speedlines.SetActive(true);
        }
    }

    void OnDisable()
    {
        if (speedlines != null)
        {
            speedlines.SetActive(false);
        }
    }
}
