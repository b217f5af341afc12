/*
 * Gathers every PlayParticlesWithAudio under this object. Whenever the Animator's layer 8 is in a
 * named state, it puts each one's geometry back in its starting state. hasReset flips back to
 * false on the frame after a reset, so while that state lasts the reset runs on every other frame.
 */
using System.Collections.Generic;
using online.common.services.photon;
using TalviNia;
using UnityEngine;

[RequireComponent(typeof(CharacterAnimator))]
public class RevealGeoOnRevive : MonoBehaviour
{

    private Animator animator;

    [SerializeField]
    private List<PlayParticlesWithAudio> playRevealList;
    
    private const int deathLayer = 8; 
 
    private bool hasReset;

    void Awake()
    {
        animator = GetComponent<Animator>();
        
        // Any list set in the inspector is replaced by the components found here, inactive
        // children included.
        playRevealList = new List<PlayParticlesWithAudio>();

        PlayParticlesWithAudio[] allPlayParticlesWithAudios = GetComponentsInChildren<PlayParticlesWithAudio>(true);
        
        foreach (var playParticle in allPlayParticlesWithAudios)
        {
            playRevealList.Add(playParticle);
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (!hasReset)
        {
            if (animator != null)
            {
                // Checks the current state on animator layer 8 against a name returned by
                // StopAllConnections.
                if (animator.GetCurrentAnimatorStateInfo(deathLayer).IsName(AuthenticatePhotonClientResponse.StopAllConnections("", 5942)))
                {
                    foreach (var playParticle in playRevealList)
                    {
                        playParticle.SetInitialGeoState();
                    }

                    hasReset = true;
                }
            }
        }
        
        else
        {
            hasReset = false;
        }
    }
}
