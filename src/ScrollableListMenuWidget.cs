/*
 * A slide-out sort menu. A TweenPosition on the same object moves the panel 177 units along x, and
 * OnToggleMenu plays it forward or in reverse based on IsDisplayingScrollMenu, which flips each
 * time the tween finishes. Configure fills the serialized SortingButton array from sorting
 * parameters and hides spare buttons, and each button click raises OnParameterChange.
 * OnAnimationStart fires when a toggle begins, and OnAnimationEnd fires at end of frame after the
 * tween finishes.
 */
using TalviNia.Tags;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ScrollableListMenuWidget : MonoBehaviour
{
    public delegate void OnChangeHandler();

    /// <summary>
    /// Both Action events start with an empty delegate so they can be invoked without a null check.
    /// OnParameterChange has no default, so OnButtonClick checks it.
    /// </summary>
    public event Action OnAnimationStart = delegate
    {
    };

    public event Action OnAnimationEnd = delegate
    {
    };

    public event OnChangeHandler OnParameterChange;

    /// <summary>
    /// Reads a button Value of 0 as not sorting; any nonzero Value makes this true.
    /// </summary>
    public bool IsSortActive
    {
        get
        {
            for (int i = 0; i < sortingButtons.Length; i++)
            {
                if (sortingButtons[i].Value != 0)
                {
                    return true;
                }
            }
            return false;
        }
    }
    public bool IsDisplayingScrollMenu { get; private set; }

    [RagTag("SortPanelGrid")] private UIGrid sortBtnContainer;
    [SerializeField] private SortingButton[] sortingButtons;
        
    private TweenPosition menuContentTween;
    [SerializeField] private Transform btn;

    public PlayAudioSource expandPanelAudio;
    public PlayAudioSource closePanelAudio;

    private ISellScreen screen;

    private IList sorterParameters;
    private string poolName;

    #region Unity Mono API

    /// <summary>
    /// Awake adds the end-of-animation callback; Start, which runs after every Awake, adds the flag
    /// toggle and sets the positions.
    /// </summary>
    private void Awake()
    {
        menuContentTween = GetComponent<TweenPosition>();
        menuContentTween.onFinished.Add(new EventDelegate(() =>
        {
            LocalOnAnimationEnd();
        }));
    }

    private void Start()
    {
        // The tween ends are taken from localPosition at Start, so moving the widget later does
        // not update them. For example, x = -200 opens the menu at x = -23.
        menuContentTween.from = new Vector3(transform.localPosition.x, transform.localPosition.y, transform.localPosition.z);
        menuContentTween.to = new Vector3(transform.localPosition.x + 177, transform.localPosition.y, transform.localPosition.z);

        menuContentTween.AddOnFinished(() =>
        {
            // Flips on each finished run, forward or reverse, so the flag shows the state after
            // the last completed animation.
            IsDisplayingScrollMenu = !IsDisplayingScrollMenu;
        });
    }

    #endregion Unity Mono API

    /// <summary>
    /// Buttons past the number of parameters are hidden, and parameters past the button count are
    /// ignored. Each button starts at state 0, which IsSortActive reads as not sorting.
    /// </summary>
    public void Configure<T>(SortingParameter<T>[] sortingParameters)
    {
        for (int i = 0; i < sortingButtons.Length; i++)
        {
            if (i < sortingParameters.Length)
            {
                sortingButtons[i].gameObject.SetActive(true);
                sortingButtons[i].Configure(sortingParameters[i].displayName, sortingParameters[i].sortingValue, default(int),
                    OnButtonClick);
            }
            else
            {
                sortingButtons[i].gameObject.SetActive(false);
            }
        }

        sortBtnContainer.enabled = true;
    }

    /// <summary>
    /// Buttons follow the dictionary's enumeration order, and each entry's state is passed as an
    /// int. sortingStates must not hold more entries than sortingButtons has slots.
    /// </summary>
    public void Configure<T>(Dictionary<SortingParameter<T>, SortingDefinitions.SortingButtonState> sortingStates)
    {
        int indexCounter = 0;
        foreach (KeyValuePair<SortingParameter<T>, SortingDefinitions.SortingButtonState> keyValuePair in sortingStates)
        {
            sortingButtons[indexCounter].gameObject.SafeSetActive(true);
            sortingButtons[indexCounter].Configure(keyValuePair.Key.displayName, keyValuePair.Key.sortingValue,
                (int) keyValuePair.Value, OnButtonClick);
            indexCounter++;
        }

        for (; indexCounter < sortingButtons.Length; indexCounter++)
        {
            sortingButtons[indexCounter].gameObject.SetActive(false);
        }

        sortBtnContainer.enabled = true;
    }

    /// <summary>
    /// Returns the state of the first button with a matching SortingValue, or DISABLED when no
    /// button matches.
    /// </summary>
    public SortingDefinitions.SortingButtonState GetState(int sortingType)
    {
        for (int i = 0; i < sortingButtons.Length; i++)
        {
            if (sortingButtons[i].SortingValue == sortingType)
            {
                return (SortingDefinitions.SortingButtonState) sortingButtons[i].Value;
            }
        }

        return SortingDefinitions.SortingButtonState.DISABLED;
    }

    [RagTagButton("ScrollableListMenuToggleButton")]
    public void OnToggleMenu()
    {
        OnAnimationStart();
        if (IsDisplayingScrollMenu)
        {
            if(closePanelAudio != null)
            {
                closePanelAudio.TriggerAudio();
            }
            menuContentTween.PlayReverse();
        }
        else
        {
            if(expandPanelAudio != null)
            {
                expandPanelAudio.TriggerAudio();
            }
            menuContentTween.PlayForward();
        }
        
    }

    private void LocalOnAnimationEnd()
    {
        StartCoroutine(AnimationEndCoroutine());
    }

    /// <summary>
    /// Waits until end of frame, after the tween's finish callbacks, before raising OnAnimationEnd.
    /// </summary>
    private IEnumerator AnimationEndCoroutine()
    {
        WaitForEndOfFrame coroutine = new WaitForEndOfFrame();

        yield return coroutine;

        OnAnimationEnd();
    }

    public void OnButtonClick()
    {
        if (OnParameterChange != null)
        {
            OnParameterChange();
        }
    }
}
