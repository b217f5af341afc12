/*
 * Drives a sacrifice meter made of a filling sprite, a rotating spinner and a row of torches from
 * the sacrifice value that SacrificeScreen broadcasts. Each new value becomes a 0..1 position
 * spread across the tiers from SacrificeManager. DOTween then animates it into the sprite fill,
 * the spinner angle and a tweened tier index that switches torches on. Sounds play on rises and
 * falls, except while a sacrifice is in progress or when the change comes from Reset. Reset pushes
 * the value back to 0 after a sacrifice completes or the screen is left.
 */
using UnityEngine;
using DG.Tweening;
using Lornetro;

public class SacrificeWheel : MonoBehaviour {

    [SerializeField]
    [Tooltip("Sprite animation ease curve")]
    private Ease animationEase = Ease.OutCubic;
    [SerializeField]
    [Tooltip("Sprite animation time")]
    private float animationTime = 1;
    [SerializeField]
    [Tooltip("Sprite to show sacrafice value using fillamount")]
    private UISprite sprite;
    [SerializeField]
    private Transform spinner;
    [SerializeField]
    private GameObject[] torches;
    [SerializeField]
    private GameObject positiveSFXAudioSource;
    [SerializeField]
    private GameObject negativeSFXAudioSource;

    /// <summary>
    /// Integer being tweened toward the current tier; each torch with an index below it is lit.
    /// </summary>
    int tweenedTierIndex = 0;
    float prevNormalizedValue = 0;
    int sacrificeValue = 0;
    /// <summary>
    /// One-shot flag set by Reset to silence sounds; it is cleared at the end of
    /// SacrificeValueUpdated whether or not the value changed.
    /// </summary>
    bool isReset = false;

    private void SacrificeValueUpdated(int value)
    {
        if (sacrificeValue != value)
        {
            if (!Singleton<SacrificeManager>.Instance.IsSacrificeInProgress && !isReset)
            {
                if (value > sacrificeValue && Singleton<AudioManager>.Exists && positiveSFXAudioSource != null)
                {
                    Singleton<AudioManager>.Instance.PlaySound(positiveSFXAudioSource, transform);
                }
                if (value < sacrificeValue && Singleton<AudioManager>.Exists && negativeSFXAudioSource != null)
                {
                    Singleton<AudioManager>.Instance.PlaySound(negativeSFXAudioSource, transform);
                }
            }

            sacrificeValue = value;
            float normalizedValue = GetSacrificeNormalizedValue(value, out int tierIndex);
            // The visuals are only retweened when the normalized position moves, which can stay
            // equal even when the raw value changes.
            if (prevNormalizedValue != normalizedValue)
            {           
                UpdateSacrificeMeterSprite(normalizedValue);
                UpdateSacrificeSpinner(normalizedValue);
                UpdateTorches(tierIndex);
                prevNormalizedValue = normalizedValue;
            }
        }
        isReset = false;
    }

    void Awake()
    {
        sprite.fillAmount = 0;
        UpdateTorches(0);
    }

    void OnEnable()
    {
        // Subscriptions are made only if SacrificeManager exists at enable time, and OnDisable
        // removes them under the same check.
        if (Singleton<SacrificeManager>.Exists)
        {
            SacrificeScreen.OnSacrificeValueUpdate += SacrificeValueUpdated;
            Singleton<SacrificeManager>.Instance.OnSacrificeComplete += Reset;
            SacrificeScreen.OnBack += Reset;
        }
    }

    void OnDisable()
    {
        if (Singleton<SacrificeManager>.Exists)
        {
            SacrificeScreen.OnSacrificeValueUpdate -= SacrificeValueUpdated;
            Singleton<SacrificeManager>.Instance.OnSacrificeComplete -= Reset;
            SacrificeScreen.OnBack -= Reset;
        }
    }

    private float GetSacrificeNormalizedValue(int sacrificeValue, out int tierIndex)
    {
        tierIndex = 0;
        var nextTier = 0;
        var prevTierSacraficeValue = 0;
        SimSacrificeTierDefinition prevTier = null;
        SimSacrificeTierDefinition nextSacrificeTier = Singleton<SacrificeManager>.Instance.GetSacrificeTierFor(sacrificeValue, out prevTier, out tierIndex, out nextTier);
        // Each tier gets an equal share of 1/(nextTier+1) of the meter, and the base is the share
        // of completed tiers.
        float normalizedValue = tierIndex / (nextTier + 1f);

        prevTierSacraficeValue = prevTier == null ? 0 : prevTier.sacrificeValue;

        // Sets the fraction within the current tier; tiers with equal values give an offset of 0,
        // which is raised to 1 to avoid dividing by zero.
        var offset = nextSacrificeTier.sacrificeValue - prevTierSacraficeValue;
        if (offset == 0)
            offset = 1;
        //normalized value should range between tiers
        normalizedValue += (float)(sacrificeValue - prevTierSacraficeValue) / (float)offset / (nextTier + 1f);
        return normalizedValue;
    }

    private void UpdateSacrificeMeterSprite(float normalizedValue)
    {
        DOTween.To(() => sprite.fillAmount, x => sprite.fillAmount = x, normalizedValue, animationTime)
            .SetEase(animationEase);
    }

    private void UpdateSacrificeSpinner(float normalizedValue)
    {
        Vector3 prevValue = spinner.eulerAngles;
        // Stops a full meter at 356.4 degrees, because 360 is the same orientation as 0.
        if (normalizedValue >= 1)
        {
            normalizedValue = 0.99f;
        }
        spinner.DOLocalRotate(new Vector3(prevValue.x, normalizedValue * 360, prevValue.z), animationTime, RotateMode.FastBeyond360)
            .SetEase(animationEase);
    }

    private void UpdateTorches(int tierIndex)
    {
        // The tier index is tweened like a number, so torches light or go out one by one through
        // OnTierUpdate instead of all at once.
        DOTween.To(() => tweenedTierIndex, x => tweenedTierIndex = x, tierIndex, animationTime)
            .SetEase(animationEase).OnUpdate(OnTierUpdate);       
    }

    private void OnTierUpdate()
    {
        for (int i = 0, intCount = torches.Length; i < intCount; i++)
        {
            var torch = torches[i];
            // A tweened index of 2 lights torches 0 and 1 and turns off the rest.
            var shouldBeActive = (i < tweenedTierIndex);
            if (torch.activeSelf != shouldBeActive)
            {
                torch.SetActive(shouldBeActive);
            }
        }
    }

    void Reset()
    {
        // The flag is set before the call so that dropping to 0 makes no negative sound.
        isReset = true;
        SacrificeValueUpdated(0);
    }

    public static void OnQuit()
    {
    }
}
