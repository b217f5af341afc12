using UnityEngine;
using GARLETOR;

namespace Lornetro
{
	/// <summary>
	/// Toggles the gameobject on and off maintaining a reference count.
	/// </summary>
	public class ObjectSwitch : MonoBehaviour
	{
		int referenceCounter;
		
		/// <summary>
		/// Change enabled state of target in a Referenced-Counted way.
		/// Intended for use with objects that can switch multiple times per tick
		/// such as VFX (e.g. screen goo that fades out only when x goo drops cover the screen).
		/// </summary>
		/// <param name="enable">True to activate the gameobject and increment the reference count.
		/// False to decrement the reference count.  GameObject deactivates when count is 0.</param>
		public void Activate(bool enable)
		{
			if (enable)
			{
				referenceCounter++;
				transform.gameObject.SetActive(true);
			}
			else 
			{
				referenceCounter--;
				if (referenceCounter < 0) 
				{
					referenceCounter = 0;
				}
				
				if (referenceCounter == 0)
				{
					transform.gameObject.SetActive(false);
				}
			}
		}
		
		/// <summary>
		/// Deactivates the gameobject and resets the reference count.
		/// </summary>
		public void ForceDeactivate()
		{
			referenceCounter = 0;
			transform.gameObject.SetActive(false);
		}
	}
}
