/*
 * Shows the outcome of a gift action by switching two pairs of scene objects, a label and a sprite
 * for success and another pair for failure. HideAll turns all four off, and each Toggle method
 * turns one pair on and the other off, so only one outcome is visible after either call.
 */
using UnityEngine;

using online.common.services.gifting;

namespace TalviNia.Gifting
{
    public class GiftItemActionFeedback : MonoBehaviour
    {
        /// <summary>
        /// All four references start null and must be assigned before any method runs, because
        /// every method calls SetActive on all four.
        /// </summary>
        public GameObject labelSuccess = null;
        public GameObject spriteSuccess = null;
        public GameObject labelFailed = null;
	    public GameObject spriteFailed = null;
        
        public void HideAll ()
        {
            labelSuccess.SetActive(false);
            spriteSuccess.SetActive(false);
            labelFailed.SetActive(false);
            spriteFailed.SetActive(false);
        }

   	    public void ToggleSuccess ()
        {
		    labelSuccess.SetActive(true);
		    spriteSuccess.SetActive(true);
		    labelFailed.SetActive(false);
		    spriteFailed.SetActive(false);
        }
    
	    public void ToggleFailure ()
        {
		    labelSuccess.SetActive(false);
		    spriteSuccess.SetActive(false);
		    labelFailed.gameObject.SetActive(true);
		    spriteFailed.gameObject.SetActive(true);
        }
    }
}
