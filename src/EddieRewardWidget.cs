/*
 * Fills a character reward panel: it shows the character, the starting level and the experience
 * gained, then animates the experience bar across each level gained. SetEddieReward resets the
 * finished flag and starts the first segment. Each tween's completion handler updates the level
 * label and overhead text, then starts the next segment at half the duration, until the final
 * level is reached. isDone turns true only at the end of that chain.
 */
using Lornetro;
using DG.Tweening;
using UnityEngine;
using TalviNia;
using TalviNia.Tags;

public class EddieRewardWidget : MonoBehaviour {

	[RagTag("CharacterView")]
	private CharacterView characterView;

	[RagTag("Overhead_Label")]
	private UILabel overheadLabel;

	[RagTag("LevelUp_Label")]
	private UILabel levelLabel;

	[RagTag("Character_Progress_Bar")]
	private UIProgressBar expProgressBar;

	[RagTag("Experience_Delta_Label")]
	private UILabel expDeltaLabel;

	private const float EXP_BAR_HEAD = 0;
	private const float EXP_BAR_TAIL = 1;
	private const float EXP_BAR_INITIAL_SPEED = 2;
	private const float EXP_BAR_SPEED_REDUCTION = 2;
	private const string LEVEL_UP_TEXT = "UI_BATTLELEVELUPPOPUP_LEVEL_UP";
	private const string LEVEL_MAX_TEXT = "MAX LEVEL";

	/// <summary>
	/// Reset by SetEddieReward and set again only in the last completion handler, so callers can
	/// poll isDone to wait for the whole animation.
	/// </summary>
	private bool _tweenFinished;
	public bool isDone
	{
		get{
			return _tweenFinished;
		}
	}

	/// <summary>
	/// The percents are bar values on the 0 (head) to 1 (tail) scale, and finalLevel is expected to
	/// be at least initLevel.
	/// </summary>
	public void SetEddieReward(SimCharacterDefinition simCharDef, float initExpPercent, float finalExpPercent, int deltaExp, long initLevel, long finalLevel, bool isMaxed) {
		if(simCharDef != null && characterView != null) {
			CharacterViewModel charModel = new CharacterViewModel(simCharDef);
			characterView.Configure(charModel);
		}

		_tweenFinished = false;
		levelLabel.text = initLevel.ToString();
		expDeltaLabel.text = $"+{deltaExp.ToString()}";
		overheadLabel.text = string.Empty;

		// Prepare progress bar
		float barEnd = ((initLevel < finalLevel)? EXP_BAR_TAIL : finalExpPercent);
		// When a level is gained, the first segment fills to the tail. Otherwise it goes straight
		// to the final percent.
		UpdateProgressBar(initLevel, finalLevel, initExpPercent, barEnd, finalExpPercent, isMaxed, EXP_BAR_INITIAL_SPEED);
	}

	private void UpdateProgressBar(long currentLevel, long finalLevel, float barStart, float barEnd, float barFinal, bool isMaxedOut, float progressSpeed) {
		bool hasNextLevel = currentLevel < finalLevel;

		// The last argument is the tween duration in seconds, so dividing it makes each later
		// level animate faster.
		DOTween.To((tweenValue) =>
		{
			expProgressBar.value = tweenValue;
		}, barStart, barEnd, progressSpeed)
		.OnComplete(() =>
		{
			if (hasNextLevel) {
				//likely levelup (but could be a long way before max level
				levelLabel.text = (currentLevel + 1).ToString();

				//show levelup if there is another level
				bool willLevelUp = currentLevel + 1 < finalLevel;
				// Trace from level 3 to 5, not maxed: the bar fills over 2s, the label shows 4 and
				// the bar fills over 1s, then the label shows 5 and the bar goes to the final
				// percent over 0.5s. If maxed instead, level 5 shows the max text with the bar
				// left full.
				if (willLevelUp || !isMaxedOut) {
					ShowLevelUp();
					barEnd = willLevelUp ? EXP_BAR_TAIL : barFinal;
					UpdateProgressBar(currentLevel + 1, finalLevel, EXP_BAR_HEAD, barEnd, barFinal, isMaxedOut, progressSpeed / EXP_BAR_SPEED_REDUCTION);
				}
				//no more level and maxedOut
				else {
					ShowMaxLevel();
					_tweenFinished = true;							
				}
			}
			//maxed level from happy screen
			else {
				// Reached once no level remains, including when the initial and final levels are
				// equal.
				if(isMaxedOut) {
					ShowMaxLevel();
				}
				_tweenFinished = true;
			}

		});
	}

	private void ShowLevelUp() {
		overheadLabel.text = LocManager.Instance.GetLocString(LEVEL_UP_TEXT);
	}

	private void ShowMaxLevel() {
		overheadLabel.text = LocManager.Instance.GetLocString(LEVEL_MAX_TEXT);
	}
}
