/*
 * Drives the dialog panel shown during battle dialogs: it creates the speaker's portrait once,
 * adds the portrait's tween to the show and hide animations, fills in the name and text for each
 * line, and plays those animations. Init must run before Configure, because Configure uses the
 * portrait that Init creates. IsBusy stays true while a tweened show or hide is playing.
 */
using TalviNia.Tags;
using System.Collections;
using UnityEngine;

/// <summary>
/// Handles animation and configuration for the dialog panel opened during battle dialogs.
/// </summary>
public class BattleDialogBox : MonoBehaviour
{
    /// <summary>
    /// The channels are written on a 0 to 255 scale and divided by 255, because Color takes values
    /// from 0 to 1; for example, 56 / 255 is about 0.22.
    /// </summary>
    private static readonly Color ENEMY_COLOR = new Color(255.0f / 255.0f, 56.0f / 255.0f, 8.0f / 255.0f);
    private static readonly Color PLAYER_COLOR = new Color(0.0f / 255.0f, 166.0f / 255.0f, 255.0f / 255.0f);

    [RagTag("DialogLabel")]
    UILabel dialogLabel;
    [RagTag("CharacterNameLabel")]
    UILabel characterName;

    [SerializeField]
    GameObject characterViewPrefab;
    [SerializeField]
    GameObject characterViewContainer;

    public CompoundTween ShowDialogTween;
    public CompoundTween HideDialogTween;

    CharacterView characterView;

    /// <summary>
    /// Only PlayTween sets this, so an instant Show or Hide never marks the box as busy.
    /// </summary>
    public bool IsBusy { get; private set; }

    // Use this for initialization
    public void Init()
    {
        //Only need to init on creation the first time
        if (characterView == null)
        {
            // The null check above makes this happen once, so calling Init again neither adds a
            // second portrait nor adds the tween segments twice.
            characterView = NGUITools.AddChild(characterViewContainer, characterViewPrefab).GetComponent<CharacterView>();
            //We dont want to show any stats of the character only the sprite
            characterView.displayName = false;
            characterView.displayDescription = false;
            characterView.displayLevel = false;
            characterView.displayStars = false;
            characterView.displayQuantity = false;
            characterView.displaySprite = true;
            characterView.displayClassIcon = false;

            //Configure tweens
            UITweener tweener = characterView.GetComponent<UITweener>();
            // If the portrait has no tweener, the show and hide animations are left unchanged and
            // the portrait does not animate with the box.
            if (tweener != null)
            {
                //Configure show tweener
                if (ShowDialogTween != null)
                {
                    CompoundTween.Segment segment = new CompoundTween.Segment();
                    segment.tweens = new UITweener[] { tweener };
                    // Plays the portrait tween forward, so the portrait comes in with the box.
                    segment.reverseTweens = false;

                    ShowDialogTween.segments.Add(segment);
                }
                //Configure hide tweener
                if (HideDialogTween != null)
                {
                    CompoundTween.Segment segment = new CompoundTween.Segment();
                    segment.tweens = new UITweener[] { tweener };
                    // The same tweener plays in reverse here, so hiding undoes the show animation.
                    segment.reverseTweens = true;

                    HideDialogTween.segments.Add(segment);
                }
            }
        }
    }

    public void Configure(CharacterViewModel viewModel, string dialogText, Dialog.ActorType actorType)
    {
        // With a null model the portrait is hidden and the name label is not changed, so it still
        // shows the previous speaker's name unless SetCharacterName is called.
        if (viewModel != null)
        {
            characterView.gameObject.SetActive(true);
            characterView.Configure(viewModel);
            characterName.text = viewModel.Name;
        }
        else
        {
            characterView.gameObject.SetActive(false);
        }

        //Text redering
        dialogLabel.text = dialogText;

        //Color the name label
        switch (actorType)
        {
            // NPC lines share the player colour, and any actor type not listed also falls back to
            // it; only ENEMY gets the red-orange colour.
            case Dialog.ActorType.NPC:
            case Dialog.ActorType.PLAYER:
                SetLabelColor(PLAYER_COLOR);
                break;
            case Dialog.ActorType.ENEMY:
                SetLabelColor(ENEMY_COLOR);
                break;
            default:
                SetLabelColor(PLAYER_COLOR);
                break;
        }
    }

    public void SetCharacterName(string charName)
    {
        characterName.text = charName;
    }

    public void SetLabelColor(Color labelColor)
    {
        characterName.color = labelColor;
    }

    public void Show()
    {
        //Cancel other tweens if any
        StopAllCoroutines();

        gameObject.SetActive(true);
    }

    public void Hide()
    {
        //Cancel other tweens if any
        StopAllCoroutines();

        gameObject.SetActive(false);
    }

    public void ShowWithTween()
    {
        // StartCoroutine cannot run on an inactive object, so the tween is skipped if the box is
        // hidden, and IsBusy does not change.
        if (isActiveAndEnabled)
        {
            //Cancel other tweens if any
            StopAllCoroutines();

            StartCoroutine(PlayTween(ShowDialogTween));
        }
    }

    public void HideWithTween()
    {
        if (isActiveAndEnabled)
        {
            //Cancel other tweens if any
            StopAllCoroutines();

            StartCoroutine(PlayTween(HideDialogTween));
        }
    }

    /// <summary>
    /// When a tween is stopped by StopAllCoroutines, the code after the wait never runs, so IsBusy
    /// can stay true until another tween finishes.
    /// </summary>
    IEnumerator PlayTween(CompoundTween tweener)
    {
        if (tweener != null)
        {
            IsBusy = true;
            tweener.ResetToBeginning();
            tweener.PlayForward();

            // Waits for the tween's full duration before clearing IsBusy, so callers can poll
            // IsBusy to know when the animation is done.
            yield return new WaitForSeconds(tweener.duration);

            IsBusy = false;
        }
    }
}
