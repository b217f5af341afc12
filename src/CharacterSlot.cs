/*
 * A UI slot that shows either a placeholder sprite or a pooled character view for an assigned
 * PlayerCharacterViewModel. Assigning a non-null Model spawns a view element from the "Ui" pool,
 * configures it and raises OnSlotConfigure. Assigning null goes through Reset, which despawns the
 * view and raises OnSlotReset. IsDisplayingChar records whether the slot currently holds a spawned
 * view, and it also drives the sfx trigger's active state. Pressing the slot while a character is
 * shown plays the slot's own audio and pushes a CharacterInfoPopup for the model.
 */
using System;
using UnityEngine;
using Lornetro;


public class CharacterSlot: MonoBehaviour {

    [SerializeField]
    GameObject eddieSprite;
    [SerializeField]
    GameObject sfxTrigger;
    [SerializeField]
    GameObject onPressAudioSource;  // Not CharacterView's, but this slot's own audio source
    [SerializeField]
    GameObject shardSprite;
    [SerializeField]
    GameObject valueKicker;

    /// <summary>
    /// Pooled view owned by this slot between ConfigureCharacterView and ResetSlot; only valid
    /// while IsDisplayingChar is true.
    /// </summary>
    Transform charView;

    private bool isDisplayingChar;
    public bool IsDisplayingChar {
        get {
            return isDisplayingChar;

        } private set {
            isDisplayingChar = value;
            if (!isDisplayingChar) {
                sfxTrigger.SafeSetActive(true);
            }

            // After both steps, the trigger ends up active exactly when a character is displayed.
            sfxTrigger.SafeSetActive(isDisplayingChar);
        }
    }

    public event Action<PlayerCharacterViewModel> OnSlotReset;
    public event Action<PlayerCharacterViewModel> OnSlotConfigure;

    private PlayerCharacterViewModel model;
    public PlayerCharacterViewModel Model {
        get {
            return model;
        } set {
            // The kicker is hidden first, so on a null assignment it reappears only if ResetSlot
            // chooses to show it.
            valueKicker.SetActive(false);
            if (value == null) {
                // The model field is still the old value here, so OnSlotReset receives the model
                // that was being displayed, not null.
                Reset();
            } else {
                shardSprite.SetActive(value.HasSkillShards);
                ConfigureCharacterView(value);
                valueKicker.SetActive(true);
                if (OnSlotConfigure != null) {
                    OnSlotConfigure(value);
                }
            }

            // Assigned last, after the reset or configure path has finished with the previous
            // value.
            model = value;
        }
    }

    public void ResetKicker() {
        valueKicker.SetActive(false);
    }

    public void OnPressSlot() {

        // Presses on an empty slot do nothing.
        if (IsDisplayingChar) {
            // play onPressAudio
            if (onPressAudioSource != null && AudioManager.Exists) {
                AudioManager.Instance.PlaySound(onPressAudioSource, this.transform);
            }
            

            ScreenManager.Instance.PushScreen<CharacterInfoPopup>().Configure(Model);
        }
    }

    public void Initialize() {
        eddieSprite.SetActive(true);
        valueKicker.SetActive(false);
        shardSprite.SetActive(false);
    }

    public void Reset() {
        ResetSlot(true);
    }

    /// <summary>
    /// Does nothing unless a view is displayed, so repeated resets are harmless and never despawn
    /// twice.
    /// </summary>
    public void ResetSlot(bool showKickers) {
        if (IsDisplayingChar) {
            PathologicalGames.PoolManager.Pools["Ui"].Despawn(charView);
            eddieSprite.SetActive(true);

            // The kicker comes back only when showKickers is set and no sacrifice is running.
            // Reset always passes true.
            if (!SacrificeManager.Instance.IsSacrificeInProgress && showKickers) {
                valueKicker.SetActive(true);
            }

            shardSprite.SetActive(false);

            IsDisplayingChar = false;

            // The event is skipped when no model was ever assigned, even though a view was
            // despawned.
            if (OnSlotReset != null && model != null) {
                OnSlotReset(model);
            }
        }
    }

    /// <summary>
    /// The display flags select level, stars, sprite and class icon and turn off the text and cost
    /// fields. They are assigned before Configure(model) is called.
    /// </summary>
    private void ConfigureCharacterView(PlayerCharacterViewModel model) {
        eddieSprite.SetActive(false);

        charView = PathologicalGames.PoolManager.Pools["Ui"].Spawn("boB_ViewElement_Character", this.transform);

        charView.localScale = new Vector3(0.75f, 0.75f);
        charView.localPosition = new Vector3(-40, 43);
        CharacterView charViewComponent = charView.GetComponent<CharacterView>();
        charViewComponent.displayName = false;
        charViewComponent.displayDescription = false;
        charViewComponent.displayLevel = true;
        charViewComponent.displayStars = true;
        charViewComponent.displayQuantity = false;
        charViewComponent.displaySprite = true;
        charViewComponent.displayClassIcon = true;
        charViewComponent.displayCost = false;

        charViewComponent.Configure(model);

        // Set only after spawning succeeds, which lets ResetSlot later despawn charView.
        IsDisplayingChar = true;
    }
}
