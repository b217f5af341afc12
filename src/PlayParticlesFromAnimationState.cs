using UnityEngine;

public class PlayParticlesFromAnimationState : MonoBehaviour
{
  [SerializeField]
  protected Animator animator;
  [SerializeField]
  protected string stateName;
  [SerializeField]
  protected int layerIndex;
  [SerializeField]
  protected float playDelay;

  protected ParticleSystem particles;
  protected float timeInState;
  protected bool fired;

  protected virtual void Awake()
  {
    particles = GetComponent<ParticleSystem>();
    if (animator == null)
    {
      animator = GetComponentInParent<Animator>();
    }
  }

  protected bool GetNewState()
  {
    if (animator == null || string.IsNullOrEmpty(stateName))
    {
      return false;
    }
    return animator.GetCurrentAnimatorStateInfo(layerIndex).IsName(stateName);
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
