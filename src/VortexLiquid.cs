/*
 * Moves this object between posMin and posMax to show vortex points as a fraction of the current
 * tier's vortex value, tweened with DOTween. A sine vibration whose size follows the projected
 * sacrifice value is added on top. While enabled, and only if a sacrifice manager exists, it
 * listens to sacrifice and screen events. These refresh the actual level, the projection, and a
 * stored preview that is shown on Begin.
 */
using DG.Tweening;
using UnityEngine;

public class VortexLiquid : EventTimedTrigger
{
    [SerializeField]
    [Tooltip("Actual Vortex animation time")]
    private float animationTime = 1f;

    [Tooltip("Liquid up and down animation ease curve")]
    [SerializeField]
    private Ease animationEase = Ease.OutCubic;
    [Tooltip("Actual / projected vortex value liquid vibration speed")]
    [SerializeField]
    private float vibrationSpeed = 0.1f;
    [Tooltip("Liquid position when no vortex points")]
    [SerializeField]
    private Vector3 posMin = new Vector3(0, -2, 0);
    [Tooltip("Liquid position when vortex points is max")]
    [SerializeField]
    private Vector3 posMax = new Vector3(0, 0.3f, 0);

    private int vortexPoints;
    private int vortexValue;
    private int projectedValue;
    private float normalizedValue;
    /// <summary>
    /// -1 means no stored preview; while a preview is stored, UpdateActual does nothing.
    /// </summary>
    private float normalizedValuePlusProjectedValue = -1;
    /// <summary>
    /// -1 makes the next UpdateTween start a tween, since levels computed in UpdateActual are never
    /// negative.
    /// </summary>
    private float prevNormalizedValue = -1;
    private float vibrationAngle;
    private float vibrationRange;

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

    private void Awake()
    {
        UpdateActual();
    }

    private void OnEnable()
    {
        // Resetting both markers makes the first update after enabling tween again, even if the
        // level has not changed.
        prevNormalizedValue = -1;
        normalizedValuePlusProjectedValue = -1;

		// Event hookups and the first read of points and tier happen only when the sacrifice
		// manager exists; OnDisable unhooks under the same check.
		if ( Singleton<SacrificeManager>.Exists )
		{
			Singleton<SacrificeManager>.Instance.OnSacrificeComplete += SacrificeComplete;
			SacrificeScreen.OnSacrificeValueUpdate += UpdateProjected;
			SacrificeScreen.OnStoreValue += StoreValue;
			SacrificeScreen.OnShowStoredValue += ShowStoredValue;
			SacrificeScreen.OnBack += Reset;
			vortexPoints = Singleton<SacrificeManager>.Instance.SacrificeData.vortexPoints;
			vortexValue = Singleton<SacrificeManager>.Instance.GetVortexTier().vortexValue;

			UpdateActual();
		}
    }
    private void OnDisable()
    {
		if ( Singleton<SacrificeManager>.Exists )
		{
			Singleton<SacrificeManager>.Instance.OnSacrificeComplete -= SacrificeComplete;
			SacrificeScreen.OnSacrificeValueUpdate -= UpdateProjected;
			SacrificeScreen.OnStoreValue -= StoreValue;
			SacrificeScreen.OnShowStoredValue -= ShowStoredValue;
			SacrificeScreen.OnBack -= Reset;
		}
    }

    private void UpdateProjected(int value)
    {
        if (projectedValue != value)
        {
            projectedValue = value;
            SetVibrationRange(value);
            UpdateActual();
        }
    }
    private void Reset()
    {
        normalizedValuePlusProjectedValue = -1;
        prevNormalizedValue = -1;
        UpdateProjected(0);
    }
    private void SacrificeComplete()
    {
        vortexPoints = Singleton<SacrificeManager>.Instance.SacrificeData.vortexPoints;
        vortexValue = Singleton<SacrificeManager>.Instance.GetVortexTier().vortexValue;
        SetVibrationRange(0);
    }
    private void UpdateActual()
    {
        if (normalizedValuePlusProjectedValue == -1)
        {
            // For example, 50 points over a tier value of 200 gives 0.25; a tier value of 0 gives
            // 0 instead of dividing.
            float normalizedValue = vortexValue > 0 ? (float)vortexPoints / (float)vortexValue : 0;
            UpdateTween(normalizedValue);
        }
    }
    private void UpdateTween(float normalizedValue)
    {
        if (normalizedValue != prevNormalizedValue)
        {
            // The target is capped at 1, so 300 points over 200 tweens to 1, not 1.5. The tween
            // writes the field that Update reads every frame.
            DOTween.To(() => this.normalizedValue, x => this.normalizedValue = x, normalizedValue > 1 ? 1 : normalizedValue, animationTime).SetEase(animationEase);
            prevNormalizedValue = normalizedValue;
        }
    }
    public void StoreValue()
    {
        SetVibrationRange(0);
        UpdateTween(normalizedValue);
        // Saves the level including projected points for ShowStoredValue, for example (50 + 30) /
        // 200 = 0.4.
        normalizedValuePlusProjectedValue = vortexValue > 0 ? (float)(vortexPoints + projectedValue) / (float)vortexValue : 0;
    }
    public void ShowStoredValue()
    {
        SetVibrationRange(0);
        UpdateTween(normalizedValuePlusProjectedValue);
        normalizedValuePlusProjectedValue = -1;
    }

    private void OnUpdateNormalizedValue()
    {
        this.transform.localPosition = Vector3.Lerp(posMin, posMax, normalizedValue);
    }
    private void SetVibrationRange(int projectedValue)
    {
        float projectedNormalizedValue = vortexValue > 0 ? (float)projectedValue / (float)vortexValue : 0;
        // For example, a projection of 30 over a tier value of 100 tweens the range to 0.3 over
        // half a second.
        DOTween.To(() => vibrationRange, x => vibrationRange = x, projectedNormalizedValue > 1 ? 1 : projectedNormalizedValue, 0.5f).SetEase(Ease.InOutCirc);
    }
    private void Update()
    {
        // The offset swings between 0 and the vibration range, and the angle advances by
        // vibrationSpeed each frame. Vector3.Lerp clamps its factor, so a level plus offset above
        // 1 stays at posMax.
        float halfVibrationRange = (Mathf.Sin(vibrationAngle) + 1) * vibrationRange / 2;
        vibrationAngle += vibrationSpeed;
        this.transform.localPosition = Vector3.Lerp(posMin, posMax, normalizedValue + halfVibrationRange);
    }
}
