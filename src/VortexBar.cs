/*
 * Shows vortex progress as an actual bar followed by a projected bar, each a filling sprite with a
 * spinner, fed by SacrificeManager data and SacrificeScreen events. The actual fill is
 * vortexPoints / vortexValue, and the projected fill is the pending sacrifice value over the same
 * vortexValue. The projected sprite is rotated to start where the actual fill ends. StoreValue
 * saves the combined fill in normalizedValuePlusProjectedValue, and while that is not -1,
 * UpdateActual does nothing. ShowStoredValue, also called from Begin, animates the actual bar to
 * the saved fill, empties the projection and clears the saved value; End reruns UpdateActual.
 */
using UnityEngine;
using DG.Tweening;
using Lornetro;

public class VortexBar : EventTimedTrigger {

    [SerializeField]
    [Tooltip("Actual Vortex Sprite animation time")]
    private float animationTime = 1;
    [SerializeField]
    [Tooltip("Actual Vortex Sprite animation ease curve")]
    private Ease animationEase = Ease.OutCubic;

    [SerializeField]
    [Tooltip("Projected Vortex animation time")]
    private float projectedAnimationTime = 1;
    [SerializeField]
    [Tooltip("Projected Vortex animation ease curve")]
    private Ease projectedAnimationEase = Ease.OutCubic;

    [SerializeField]
    private UILabel label;

    [SerializeField]
    private UISprite sprite;
    [SerializeField]
    private Transform spinner;

    [SerializeField]
    private UISprite projectedSprite;
    [SerializeField]
    private Transform projectedSpinner;

    [SerializeField]
    [Tooltip("Animation to show if we have maximum projected vortex value")]
    private GameObject maximumValueAnimation;

    int vortexPoints = 0;
    int vortexValue = 0;

    int projectedValue = 0;
    /// <summary>
    /// -1 means no combined value is saved and live updates are allowed.
    /// </summary>
    float normalizedValuePlusProjectedValue = -1;

    /// <summary>
    /// -1 makes the next comparison in UpdateActual differ from any real fill, forcing a redraw.
    /// </summary>
    float prevNormalizedValue = -1;
    float prevNomralizedProjectedValue = -1;

    public override void Begin()
    {
        ShowStoredValue();
        base.Begin();
    }

    public override void End()
    {
        UpdateActual();
        base.End();
    }

    void Reset()
    {
        normalizedValuePlusProjectedValue = -1;
        prevNormalizedValue = -1;
        prevNomralizedProjectedValue = -1;
        // This only redraws if a nonzero projection was showing, because UpdateProjected ignores
        // an unchanged value.
        UpdateProjected(0);
    }

    void Awake()
    {
        // Starts both sprites animating toward empty before any data arrives.
        UpdateBar(0);
        UpdateProjectedBar(0,0);
    }

    void OnEnable()
    {
        // The values are cleared on every enable so that the UpdateActual below redraws, even if
        // the fills have not changed since the last disable.
        prevNormalizedValue = -1;
        prevNomralizedProjectedValue = -1;
        normalizedValuePlusProjectedValue = -1;

        if (Singleton<SacrificeManager>.Exists)
        {
            Singleton<SacrificeManager>.Instance.OnSacrificeComplete += SacrificeComplete;
            SacrificeScreen.OnSacrificeValueUpdate += UpdateProjected;
            SacrificeScreen.OnStoreValue += StoreValue;
            SacrificeScreen.OnShowStoredValue += ShowStoredValue;
            SacrificeScreen.OnBack += Reset;

            vortexPoints = Singleton<SacrificeManager>.Instance.SacrificeData.vortexPoints;
            vortexValue = Singleton<SacrificeManager>.Instance.GetVortexTier().vortexValue;
            UpdateActual();
            UpdateLabel();
        }
    }

    void OnDisable()
    {
        if (Singleton<SacrificeManager>.Exists)
        {
            Singleton<SacrificeManager>.Instance.OnSacrificeComplete -= SacrificeComplete;
            SacrificeScreen.OnSacrificeValueUpdate -= UpdateProjected;
            SacrificeScreen.OnStoreValue -= StoreValue;
            SacrificeScreen.OnShowStoredValue -= ShowStoredValue;
            SacrificeScreen.OnBack -= Reset;
        }
    }

    /// <summary>
    /// This only refreshes the cached numbers; the bar is redrawn later, from ShowStoredValue or
    /// the next UpdateActual.
    /// </summary>
    void SacrificeComplete()
    {
        vortexPoints = Singleton<SacrificeManager>.Instance.SacrificeData.vortexPoints;
        vortexValue = Singleton<SacrificeManager>.Instance.GetVortexTier().vortexValue;
    }

    private void UpdateProjected(int value)
    {
        if (projectedValue != value)
        {
            projectedValue = value;
            UpdateActual();
        }
    }

    private void UpdateActual()
    {
        if (normalizedValuePlusProjectedValue == -1)
        {
            // A vortexValue of 0 or less yields 0 instead of a division by zero.
            float normalizedValue = vortexValue > 0 ? (float)vortexPoints / vortexValue : 0;
            float normalizedProjectedValue = vortexValue > 0 ? (float)projectedValue / vortexValue : 0;
            
            if(normalizedValue != prevNormalizedValue)
            {            
                UpdateBar(normalizedValue);
            }

            if (normalizedValue != prevNormalizedValue || normalizedProjectedValue != prevNomralizedProjectedValue)
            {
                if(maximumValueAnimation != null)
                {
                    // Example: 30 points, a vortexValue of 100 and a projection of 80 give 0.3 and
                    // 0.8; their sum of 1.1 turns the maximum animation on.
                    maximumValueAnimation.SetActive(normalizedValue+normalizedProjectedValue >= 1);
                }
                UpdateProjectedBar(normalizedProjectedValue, normalizedValue);
                prevNormalizedValue = normalizedValue;
                prevNomralizedProjectedValue = normalizedProjectedValue;
            }
        }
    }

    public void StoreValue()
    {
        // With the same numbers, (30+80)/100 stores 1.1, which ShowStoredValue later tweens the
        // actual bar to.
        normalizedValuePlusProjectedValue = vortexValue > 0 ? (float)(vortexPoints + projectedValue) / vortexValue : 0;
    }

    public void ShowStoredValue()
    {
        UpdateBar(normalizedValuePlusProjectedValue);
        UpdateProjectedBar(0, normalizedValuePlusProjectedValue);

        normalizedValuePlusProjectedValue = -1;

        UpdateLabel();
    }

    private void UpdateBar(float normalizedValue)
    {
        DOTween.To(() => sprite.fillAmount, x => sprite.fillAmount = x, normalizedValue, animationTime)
            .SetEase(animationEase).OnUpdate(OnUpdateBar);
    }

    private void OnUpdateBar()
    {
        // The spinner tracks the tweened fill on every frame, and the projected sprite is rotated
        // to the same angle so its fill starts where the actual fill ends.
        float angle = sprite.fillAmount*360;
        Vector3 localEulerAngles = spinner.localEulerAngles;
        localEulerAngles.y = angle;
        spinner.localEulerAngles = localEulerAngles;

        localEulerAngles = projectedSprite.transform.localEulerAngles;
        localEulerAngles.y = angle;
        projectedSprite.transform.localEulerAngles = localEulerAngles;

        // The projected spinner depends on the projected sprite's rotation, which just changed, so
        // it is recomputed here as well.
        OnUpdateProjectedBar();
    }

    private void UpdateProjectedBar(float normalizedValue, float normalizedValueFrom)
    {
        DOTween.To(() =>projectedSprite.fillAmount, x => projectedSprite.fillAmount = x, normalizedValue, projectedAnimationTime)
            .SetEase(projectedAnimationEase).OnUpdate(OnUpdateProjectedBar);
    }

    private void OnUpdateProjectedBar()
    {
        Vector3 localEulerAngles = projectedSpinner.localEulerAngles;
        // Example: an actual fill of 0.3 puts the projected sprite at 108 degrees, and a projected
        // fill of 0.5 adds 180, placing the spinner at 288.
        localEulerAngles.y = projectedSprite.transform.localEulerAngles.y + projectedSprite.fillAmount * 360;
        projectedSpinner.localEulerAngles = localEulerAngles;
    }

    private void UpdateLabel()
    {
        // Each refresh leaves the label empty.
        label.text = string.Empty;
    }
}
