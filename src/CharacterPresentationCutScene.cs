/*
 * Presents a character with a star rating and a drop effect. ConfigureCutScene turns on one star
 * object per star level and hides the container. CutSceneSequence shows the container, replays the
 * content fade and pulses a common or rare effect trigger for one frame. It then plays optional
 * audio, waits for the fade to finish and lingers. Awake hooks the tween's finish callback to
 * tweenDone, which the sequence polls and then clears.
 */
using System.Collections;
using Lornetro;
using TalviNia;
using Tags = TalviNia.Tags;
using UnityEngine;

public class CharacterPresentationCutScene : CutScene
{
    public PlayAudioSource displayCutsceneAudio;

    [Tags.RagTag("Stars_Panel")]
    UIGrid starsPanel;

    [SerializeField]
    GameObject[] stars;

    [Tags.RagTag("Content")]
    TweenAlpha tween;

    [Tags.RagTag("Container")]
    GameObject container;

    [Tags.RagTag("3StarDropVFXTrigger")]
    GameObject commonTrigger;
    [Tags.RagTag("4StarDropVFXTrigger")]
    GameObject rareTrigger;

    bool tweenDone;

    public float delayBeforeLeavingCutScene = 2;

    void Awake()   
    {
        Reset();

        // The callback is added once here, so this flag is the only link between the tween and
        // each run of CutSceneSequence.
        tween.AddOnFinished(
           new EventDelegate(
            delegate()
            {
                tweenDone = true;
            }
        ));
    }

    public override void ConfigureCutScene()
    {
        var model = data as CharacterPresentationCutSceneModel;

        // When data is not this model, nothing changes: the stars and container keep their
        // previous state.
        if (model == null)
        {
            return;
        }

        // With five stars and StarLevel 3, stars 0 to 2 are shown and 3 to 4 hidden; a level at or
        // above the array length shows all of them, and zero hides all.
        for (var i = 0; i < stars.Length; i++)
        {
            if (i < model.characterModel.StarLevel)
                stars[i].SetActive(true);
            else
                stars[i].SetActive(false);
        }


        starsPanel.enabled = true;

        // The container stays hidden until CutSceneSequence shows it.
        container.SetActive(false);
    }

    public override IEnumerator CutSceneSequence()
    {
        container.SetActive(true);
        // Rewinding before playing restarts the fade on every run.
        tween.ResetToBeginning();
        tween.PlayForward();

        // There is no null check here, so data must already be this model.
        var model = data as CharacterPresentationCutSceneModel;



        // Levels up to 3 pick the common trigger; 4 and above pick the rare one.
        if (model.characterModel.StarLevel < 4)
        {

            commonTrigger.SetActive(true);
        }
        else
        {

            rareTrigger.SetActive(true);
        }

        // Each trigger is active for a single frame and then both are turned off, so the next run
        // can fire it again.
        yield return null;

        commonTrigger.SetActive(false);
        rareTrigger.SetActive(false);

        if (displayCutsceneAudio != null)
        {
            displayCutsceneAudio.TriggerAudio();
        }

        while (!tweenDone)
        {
            yield return null;
        }

        // Clearing the flag makes the next run wait for a new finish.
        tweenDone = false;

        yield return new WaitForSeconds(delayBeforeLeavingCutScene);
    }

    [ContextMenu("ResetAnimation")]
    public override void Reset()
    {
        if (IsSpawned)
        {
            base.Reset();
        }
    }

    public class CharacterPresentationCutSceneModel
    {
        public string title;
        public string subtitle;
        public CharacterViewModel characterModel;

        public CharacterPresentationCutSceneModel(string title, string subtitle, CharacterViewModel characterModel)
        {
            this.title = title;
            this.subtitle = subtitle;
            this.characterModel = characterModel;
        }
    }
}
