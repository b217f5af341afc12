/*
 * Shows a title and subtitle. ConfigureCutScene copies the model's strings into the labels.
 * CutSceneSequence triggers the optional start audio and schedules the optional end audio at a
 * fraction of the tween's duration. It then replays the CompoundTween and waits on Time.time until
 * that duration has passed.
 */
using UnityEngine;
using System.Collections;
using TalviNia;
using Tags = TalviNia.Tags;

public class TitleSubtitleCutScene : CutScene
{
    [Tags.RagTag("Text_Container")]
    Transform textContainer;

    [Tags.RagTag("Title_Label")]
    UILabel titleLabel;

    [Tags.RagTag("Subtitle_Label")]
    UILabel subtitleLabel;

    public PlayAudioSource audioSourceScript;
    public PlayAudioSource audioSourceEndScript;

    public float audioEndPlayMoment = 1.0f;

    CompoundTween titleCutsceneTween;

    void Awake()
    {
        // The tween must be fetched before Reset, because Reset rewinds it.
        titleCutsceneTween = GetComponent<CompoundTween>();

        Reset();

    }

    public override void ConfigureCutScene()
    {
        var model = data as TitleSubtitleCutSceneModel;

        // When data is not this model, the labels keep whatever text they already had.
        if (model == null)
        {
            return;
        }

        titleLabel.text = model.title;
        subtitleLabel.text = model.subtitle;

    }

    public override IEnumerator CutSceneSequence()
    {
        bool finalized = false;

        if (audioSourceScript != null)
        {
            audioSourceScript.TriggerAudio();
        }
            
        if (audioSourceEndScript != null)
        {
            // With a duration of 2 and a moment of 0.5, the end sound starts after 1 second; the
            // default of 1.0 lines it up with the tween's end.
            audioSourceEndScript.delay = titleCutsceneTween.duration * audioEndPlayMoment;
            audioSourceEndScript.TriggerAudio();
        }
        titleCutsceneTween.ResetToBeginning();
        titleCutsceneTween.PlayForward();

        // Elapsed time is measured in scaled Time.time, and the loop yields at least one frame
        // even when the duration is zero.
        float startTime = Time.time;

        while (!finalized)
        {
            if (Time.time - startTime >= titleCutsceneTween.duration)
            {
                finalized = true;
            }
            yield return null;
        }
    }

    [ContextMenu("TestAnimation")]
    public void TestAnimation()
    {
        // Fills the cut scene with placeholder text, then configures and plays it from the editor
        // context menu.
        var model = new TitleSubtitleCutSceneModel("Mock Title", "Mock Subtitle");
        this.data = model;
        ConfigureCutScene();
        StartCoroutine(CutSceneSequence());
    }

    [ContextMenu("ResetAnimation")]
    public override void Reset() 
    {
        titleLabel.text = string.Empty;
        subtitleLabel.text = string.Empty;

        titleCutsceneTween.ResetToBeginning();

        // The base reset only runs once the object is spawned; before that, only the labels and
        // tween are cleared.
        if (IsSpawned)
        {
            base.Reset();
        }
    }

    public class TitleSubtitleCutSceneModel
    {
        public string title;
        public string subtitle;

        public TitleSubtitleCutSceneModel(string title, string subtitle)
        {
            this.title = title;
            this.subtitle = subtitle;
        }
    }
}
