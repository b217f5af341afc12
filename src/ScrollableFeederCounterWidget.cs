/*
 * Maps a UISlider position onto a whole count between a minimum and a maximum, with left and right
 * buttons stepping the slider by one count and an optional cap on how far it may move. Configure
 * sets the range, the slider steps and the start position, then runs OnValueChange. OnValueChange
 * turns the slider value into the count, updates the label and buttons and raises OnValueChanged.
 * OnLevelChanged can freeze the upper limit at the current slider position, and Reset or ClearItem
 * empty the widget and destroy its sprite.
 */
using UnityEngine;
using Lornetro;

using TalviNia;
using TalviNia.Tags;

public class ScrollableFeederCounterWidget : MonoBehaviour
{
    #region EVENTS
    /// <summary>
    /// Starts with an empty handler so OnValueChange can raise it with no subscribers; it receives
    /// the clamped count.
    /// </summary>
    public event System.Action<long>                    OnValueChanged      = (long currentValue) => { };
    #endregion

    #region PROPERTIES

    #region Tags
    [RagTag(RagTags.Ingredient_Label)]
    private UILabel                                     nameLabel           = null;
    [RagTag(RagTags.Ingredient_Count_Label)]
    private UILabel                                     countLabel          = null;
    [RagTag(RagTags.Left_Btn)]
    private UIButton                                    leftButton          = null;
    [RagTag(RagTags.Right_Btn)]
    private UIButton                                    rightButton         = null;
    [RagTag(RagTags.Item_BG_Sprite)]
    private Transform                                   spriteContainer     = null;
    #endregion

    // Control Variables
    private long                                        currentValue        = 0L;
    private long                                        minValue            = 0L;
    private long                                        maxValue            = 0L;
    /// <summary>
    /// Upper limit on slider.value, where float.MinValue means no limit; only OnLevelChanged sets
    /// it, and Configure clears it.
    /// </summary>
    private float                                       sliderLocalMaxValue = float.MinValue;

    private bool                                        canAdd              = false;

    /// <summary>
    /// Sprite object handed in through SetSprite; this widget destroys it when a new sprite arrives
    /// or the item is cleared.
    /// </summary>
    private GameObject                                  spriteGo            = null;
    UISlider                                            slider              = null;

    #endregion

    private void Awake()
    {
        slider                                          = GetComponent<UISlider>();

    }

    /// <summary>
    /// Example: min 0, max 4 and current 1 give 5 slider steps and a slider value of 0.25, which
    /// OnValueChange turns back into a count of 1.
    /// </summary>
    public void Configure(string ingredientName, long max, long min, long definedCurrentValue, UIBasicSprite sprite = null)
    {
        nameLabel.gameObject.SetActive(true);
        countLabel.gameObject.SetActive(true);
        nameLabel.text                                  = ingredientName;
        maxValue                                        = max;
        minValue                                        = min;
        sliderLocalMaxValue                             = float.MinValue;
        slider.numberOfSteps                            = (int)(max - min) + 1;
        // Equal bounds would divide by zero, so the slider is put at 0 and the count becomes min.
        if (max != min)
        {
            slider.value                                = (definedCurrentValue - min) / (float)(max - min);
        }
        else
        {
            slider.value                                = 0.0f;
        }        
        SetSprite(sprite);
        OnValueChange();
    }

    public void SetSprite(UIBasicSprite sprite)
    {
        // A null sprite keeps the current one.
        if (sprite == null) return;

        if (spriteGo != null)
        {
            GameObject.Destroy(spriteGo);
        }

        spriteGo                                        = sprite.gameObject;
        // Reparented under the background container at its origin with unit scale; depth 4 sets
        // its NGUI draw order.
        sprite.transform.parent                         = spriteContainer;
        sprite.transform.localPosition                  = Vector3.zero;
        sprite.transform.localScale                     = Vector3.one;
        sprite.depth                                    = 4;

    }

    public void OnValueChange()
    {
        // Above an active cap, the slider is pulled back to the cap and the method returns without
        // recomputing the count or raising OnValueChanged.
        if(slider.value > sliderLocalMaxValue && sliderLocalMaxValue > float.MinValue)
        {
            slider.value                                = sliderLocalMaxValue;
            return;
        }

        // Example: slider 0.6 with min 2 and max 7 gives 2 + round(3.0) = 5.
        currentValue                                    = minValue + Mathf.RoundToInt(slider.value * (maxValue - minValue));

        if (countLabel != null)
        {
            countLabel.text                             = string.Format(TalviNia.STR.X3, currentValue);
        }

        

        // The clamp keeps the count inside the configured range before the buttons and the event
        // use it.
        if (currentValue > maxValue)
        {
            currentValue                                = maxValue;
        }

        if (currentValue < minValue)
        {
            currentValue                                = minValue;
        }

        // The right button is off at the maximum and the left button is off at the minimum; with
        // equal bounds both end up disabled.
        if (currentValue == maxValue)
        {
            if (rightButton != null)
            {
                rightButton.isEnabled                   = false;
            }
        }
        else
        {
            if (rightButton != null)
            {
                rightButton.isEnabled                   = true;
            }
        }

        if (currentValue == minValue)
        {
            if (leftButton != null)
            {
                leftButton.isEnabled                    = false;
            }
        }
        else
        {
            if (leftButton != null)
            {
                leftButton.isEnabled                    = true;
            }
        }

        // Make Draggable
        slider.thumb.gameObject.GetComponent<Collider>().enabled = true;
        

        OnValueChanged(currentValue);
    }

    /// <summary>
    /// Empties the widget: slider to 0, range and count to 0, both buttons and thumb dragging
    /// disabled, and the labels and sprite cleared.
    /// </summary>
    public void Reset()
    {
        if (slider.value > 0)
        {
            slider.value                                = 0;
        }

        maxValue                                        = 0L;
        minValue                                        = 0L;
        currentValue                                    = 0L;

        if (leftButton != null)
        {
            leftButton.isEnabled                        = false;
        }

        if (rightButton != null)
        {
            rightButton.isEnabled                       = false;
        }

        if(!leftButton.isEnabled && !rightButton.isEnabled)
        {
            slider.thumb.gameObject.GetComponent<Collider>().enabled = false;
        }

        ClearItem();

    }

    public void ClearItem()
    {
        nameLabel.gameObject.SetActive(false);
        countLabel.gameObject.SetActive(false);
        // Destroys the sprite object taken in through SetSprite.
        GameObject.Destroy(spriteGo);
    }

    public void EnableFeeder(bool enableFeeder)
    {
        ToggleAdding(enableFeeder);

        ToggleRemoving(enableFeeder);

        // Make Draggable
        slider.thumb.gameObject.GetComponent<Collider>().enabled = enableFeeder;
    }

    public void ToggleAdding(bool canAdd)
    {
        rightButton.isEnabled                           = canAdd;
    }

    public void ToggleRemoving(bool canRemove)
    {
        leftButton.isEnabled                            = canRemove;
    }

    /// <summary>
    /// When the level is maxed, adding is disabled and the current slider position becomes the cap
    /// unless the cap is already higher. A later call that is not maxed re-enables adding but does
    /// not lift the cap.
    /// </summary>
    public void OnLevelChanged(bool isLevelMaxed)
    {
        ToggleAdding(!isLevelMaxed);

        if (isLevelMaxed && sliderLocalMaxValue < slider.value)
        {
            sliderLocalMaxValue                         = slider.value;
        }
    }

    [RagTagButton(RagTags.Right_Btn)]
    public void OnAdd()
    {
        // Moves the slider one step up; example: count 1 with min 0 and max 4 gives (1 + 1 - 0) /
        // 4 = 0.5. Only the slider moves here, and currentValue changes when OnValueChange next
        // runs.
        slider.value                                    = (currentValue + 1f - minValue) / (maxValue - minValue);
    }

    [RagTagButton(RagTags.Left_Btn)]
    public void OnSubstract()
    {
        // At or below the minimum, only the left button is disabled. Otherwise the slider moves
        // one step down; for example, count 2 with range 0 to 4 gives 0.25.
        if (currentValue <= minValue)
        {
            leftButton.isEnabled                        = false;
        }
        else
        {
            slider.value                                = (currentValue - 1f - minValue) / (maxValue - minValue);
        }
    }
}
