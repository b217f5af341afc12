/*
 * Reuses the base class's state detection to switch toggleGeometry on or off instead of playing
 * particles. Once the watched state has been held past playDelay, the object is set to
 * toggleEnable a single time. Leaving the state resets the timer and flag, so the next entry fires
 * again.
 */
using Lornetro;
using UnityEngine;
using UnityEngine.Serialization;

public class DisableFromState : PlayParticlesFromAnimationState
{
  [FormerlySerializedAs("disableGeometry")][SerializeField]
  private GameObject toggleGeometry;
  [SerializeField]
  private bool toggleEnable;

  private void ToggleGeometryState()
  {
    if (toggleGeometry!=null)
    {
      toggleGeometry.SetActive(toggleEnable);
    }
  }

  override public void Update()
  {
    bool newFiring = GetNewState();
    if (newFiring == true)
    {
      timeInState+= Time.deltaTime;
      if (timeInState > playDelay && fired == false)
      {
        UpdateSpecifics();
        fired = true;
      }
    }
    else
    {
      timeInState = 0.0f; //reset firing time
      fired = false;
    }      
  }

  private void UpdateSpecifics()
  {
    ToggleGeometryState();
  }

}
