using UnityEngine;

/// <summary>
/// Triggers the specified particle system to play on its Particle System Component
/// when the specified screen is on top of the screen navigator stack AND will
/// abort the particles when another screen pushes it off the stack.
/// 
/// Done so that off-screen or screens otherwise below the masking of black panels
/// don't advertise extra particles.
/// </summary>
[RequireComponent(typeof(ParticleSystemControls))]
[RequireComponent(typeof(ParticleSystem))]
public class PlayParticlesIfScreenOnTop : MonoBehaviour
{
    /// <summary>
    /// Unfortunately there is no direct reference to access the screens outside of the
    /// screen navigator -- which is very restricted to enum values.
    /// 
    /// In order to avoid hardcoding, the screen names are listed here.
    /// </summary>
    private static class Screen
    {
        public const string HomeScreen = "HomeScreen";
    }

    [StringDropDown(typeof(Screen))]
    [SerializeField]
    private string screenType;

    private ParticleSystem pSystem;
    private ParticleSystemControls controls;

    void Awake()
    {
        pSystem = GetComponent<ParticleSystem>();
        controls = GetComponent<ParticleSystemControls>();
    }

    void LateUpdate()
    {
        if (ScreenManager.Instance.GetTopScreen().GetType().ToString() == screenType)
        {
            if (!pSystem.isEmitting)
                pSystem.Play();
        }
        else
        {
            if (pSystem.isEmitting)
            {
                pSystem.Stop();
                controls.KillAllParticles();
            }
        }
    }
}
