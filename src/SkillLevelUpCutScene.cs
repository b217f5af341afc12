/*
 * Shows one level-up card for each changed ability. The sequence walks the model's dictionary and,
 * for each entry, rewinds the content tween, shows the stored value plus one as the level,
 * configures the ability view and plays the tween. ConfigureCutScene adds a finish callback that
 * sets the skip flag half a second after the tween ends, and a click also sets that flag.
 */
using System.Collections;
using System.Collections.Generic;
using Lornetro;
using TalviNia;
using Tags = TalviNia.Tags;
using UnityEngine;

public class SkillLevelUpCutScene : CutScene
{
    [Tags.RagTag("Background_Sprite")]
    GameObject bgSprite;

    [Tags.RagTag("Content")]
    CompoundTween tween;

    [Tags.RagTag("Level_Label")]
    UILabel levelLabel;

    [SerializeField]
    AbilityView abilityView;

    bool shouldSkipCurrent;

    SkillLevelUpCutSceneModel CsModel
    {
        get
        {
            return data as SkillLevelUpCutSceneModel;
        }
    }

    public override void ConfigureCutScene()
    {
        
        // Each call adds one more callback, so configuring twice starts two WaitForSkip coroutines
        // per finish.
        tween.AddOnFinished(new EventDelegate(
            () =>
            {
                StartCoroutine(WaitForSkip());
            }
            ));

        base.ConfigureCutScene();


    }

    public override IEnumerator CutSceneSequence()
    {
        foreach (var abilityPairs in CsModel.abilityChanges)
        {
            // An entry holding 2 is displayed as level 3.
            var level = abilityPairs.Value + 1;
            var abilityModel = abilityPairs.Key;
            yield return StartCoroutine(DisplaySkill(abilityModel, level));
        }
    }

    IEnumerator DisplaySkill(AbilityViewModel abilityModel, int level)
    {
        tween.ResetToBeginning();
        levelLabel.text = level.ToString();
        abilityView.Configure(abilityModel);
        tween.PlayForward();
        // DisplaySkill yields a single frame, so the loop moves to the next entry one frame after
        // starting each tween.
        yield return null;
    }



    IEnumerator WaitForSkip()
    {
        yield return new WaitForSeconds(.5f);
        shouldSkipCurrent = true;
    }

    public void OnClick()
    {
        shouldSkipCurrent = true;
    }

    public class SkillLevelUpCutSceneModel
    {
        public Dictionary<AbilityViewModel, int> abilityChanges;

        public SkillLevelUpCutSceneModel(Dictionary<AbilityViewModel, int> abilityDeltas)
        {
            abilityChanges = abilityDeltas;
        }
    }
}
