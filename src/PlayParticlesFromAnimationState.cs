/*
 * Each frame Update checks whether the parent animator's layer is in stateName and adds the frame
 * time while it is. Once the total passes playDelay it plays the particles with their children.
 * Leaving the state clears both the timer and the fired flag.
 */
using UnityEngine;

// Plays this object's particles once its animator has been in the named state for playDelay seconds.
public class PlayParticlesFromAnimationState : MonoBehaviour
{
  [SerializeField]
  protected string stateName;
  [SerializeField]
  protected int layer;
  [SerializeField]
  protected float playDelay;

  protected float timeInState;
  protected bool fired;
  protected ParticleSystem particles;
  protected Animator animator;

  protected virtual void Awake()
  {
    particles = GetComponent<ParticleSystem>();
    animator = GetComponentInParent<Animator>();
  }

  protected bool GetNewState()
  {
    if (animator == null)
    {
      animator = GetComponentInParent<Animator>();
    }
    // False when there is no animator or stateName is empty, so an unset component never plays
    // anything.
    return animator != null && !string.IsNullOrEmpty(stateName) && animator.GetCurrentAnimatorStateInfo(layer).IsName(stateName);
  }

  public virtual void Update()
  {
    if (GetNewState())
    {
      timeInState += Time.deltaTime;
      if (timeInState > playDelay && !fired)
      {
        if (particles != null)
        {
          particles.Play(true);
        }
        fired = true;
      }
    }
    else
    {
      timeInState = 0.0f;
      fired = false;
    }
  }
}
