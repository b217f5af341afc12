/*
 * Shows one stat's name with its current and upgraded values and plays an upgrade animation. Awake
 * hooks the CompoundTween's finish event so the VFX object is hidden when the tween completes.
 * Animate slides the row in from an offset and, when the two values differ, copies the upgraded
 * value over the current one while the tween and VFX play.
 */
using UnityEngine;
using TalviNia.Tags;

public class UpgradeStatsDetail : MonoBehaviour {
    [RagTag( "Stat_Label" )]   private UILabel statLabel;
    [RagTag( "Stat_Current_Value" )]   private UILabel statCurrentValue;
    [RagTag( "Stat_Upgraded_Value" )]   private UILabel statUpgradedValue;
    [SerializeField] private GameObject vfxTrigger;

    private CompoundTween compoundTween;
    [SerializeField]
	private TweenPosition tweenPosition;
	public Vector2 positionShift;

    private void Awake()
    {
        // The CompoundTween must be on the same GameObject.
        compoundTween = gameObject.GetComponent<CompoundTween>();

        compoundTween.onFinished.Add(
            new EventDelegate(
                () => vfxTrigger.SetActive(false)
            )
        );

    }

    public void Configure( string statLabel, string currentValue, string upgradedValue ) {
        this.statLabel.text = statLabel;
        this.statCurrentValue.text = currentValue;
        this.statUpgradedValue.text = upgradedValue;

        //When there is no need for upgrading, keep the stats white
        if ( statCurrentValue.text.CompareTo( statUpgradedValue.text ) == 0 ) {
            this.statUpgradedValue.color = Color.white;
        }
    }

	public void Animate()
	{
		tweenPosition.to = new Vector3(transform.localPosition.x, transform.localPosition.y, transform.localPosition.z);
		// The tween starts positionShift behind the current local position, for example local (10,
		// 4) with shift (5, 0) tweens from (5, 4) to (10, 4).
		tweenPosition.from = new Vector3(transform.localPosition.x - positionShift.x, transform.localPosition.y - positionShift.y, transform.localPosition.z);

        if (statCurrentValue.text.CompareTo(statUpgradedValue.text) != 0)
        {
            compoundTween.ResetToBeginning();
            // After this the two values match, so a second call does not replay the animation.
            statCurrentValue.text = statUpgradedValue.text;

            vfxTrigger.SetActive(true);
            compoundTween.PlayForward ();
        }
	}
}
