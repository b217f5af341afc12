/*
 * Each time the context's data changes, the character's upgrade data is rebuilt, the match's
 * awarded XP from the loot output is subtracted to find the start, and the fill coroutine
 * restarts. Finish is shared by the coroutine and StopAnimating, so onFinish fires when a fill
 * completes or is cut short.
 */
using System.Collections;
using System.Collections.Generic;
using blackcomb.common.services.loot;
using blackcomb.common;
using Lornetro.UpgradableModel;
using UnityEngine;

// Fills the xp bar of the character of the CharacterInstContext above it, from the xp it had
// before the match to the xp it has now, then calls onFinish.
public class AnimateProgressFromCharacterXp : MonoBehaviour
{
	public UIProgressBar progressBar;

	public float duration = 1f;

	public List<EventDelegate> onFinish = new List<EventDelegate>();

	public bool isAnimating { get; private set; }

	private CharacterInstContext context;

	private float endValue;

	private void Awake()
	{
		context = GetComponentInParent<CharacterInstContext>();
		if (context != null)
		{
			context.DataChanged += OnDataChanged;
		}
	}

	private void OnDestroy()
	{
		if (context != null)
		{
			context.DataChanged -= OnDataChanged;
		}
	}

	private void OnDataChanged()
	{
		if (context.InstanceDTO == null || context.Data == null)
		{
			return;
		}

		PlayerCharacterViewModel model = new PlayerCharacterViewModel(new ItemInstanceWrapper(context.InstanceDTO));
		UpgradeData upgradeData = model.GetUpgradeDataForXp(0);

		LootTableEvaluatorOutput loot = BlackcombOnlineManager.Instance.Client.MatchClient.LootTableOutput;
		// With no loot output or no XP entry the awarded XP counts as zero, so the bar starts
		// where it ends.
		long awardedXp = loot != null && loot.XP != null ? loot.XP.Quantity : 0;

		endValue = upgradeData.isMaxLevel ? 1f : Fraction(upgradeData.currentXp, upgradeData);
		float startValue = upgradeData.isMaxLevel ? 1f : Fraction(upgradeData.currentXp - awardedXp, upgradeData);

		// Cancels any fill already running, so a repeated change restarts from the new values.
		StopAllCoroutines();
		StartCoroutine(Animate(startValue, endValue));
	}

	private static float Fraction(long xp, UpgradeData upgradeData)
	{
		// With level bases 1000 and 1500, xp 1250 gives 0.5; a start below 1000, from XP gained
		// across a level-up, clamps to 0.
		int range = upgradeData.nextLevelBaseXp - upgradeData.currentLevelBaseXp;
		if (range <= 0)
		{
			// A level with no XP range reads as full, which also avoids dividing by zero.
			return 1f;
		}
		return Mathf.Clamp01((xp - upgradeData.currentLevelBaseXp) / (float)range);
	}

	private IEnumerator Animate(float from, float to)
	{
		isAnimating = true;
		float elapsed = 0f;
		while (elapsed < duration)
		{
			elapsed += Time.deltaTime;
			SetValue(Mathf.Lerp(from, to, elapsed / duration));
			yield return null;
		}
		Finish();
	}

	public void StopAnimating()
	{
		// Without this guard, a call after the fill ended would fire onFinish again.
		if (!isAnimating)
		{
			return;
		}
		StopAllCoroutines();
		Finish();
	}

	private void Finish()
	{
		SetValue(endValue);
		isAnimating = false;
		EventDelegate.Execute(onFinish);
	}

	private void SetValue(float value)
	{
		if (progressBar != null)
		{
			progressBar.value = value;
		}
	}
}
