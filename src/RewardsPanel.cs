/*
 * Lists the PVP period reward divisions from the game data, highlights the one matching the user's
 * current division and counts down to the weekly rewards end date. Enabling subscribes to the user
 * def context's DataChanged and rebuilds the list one frame later. Disabling unsubscribes, drops
 * any pending press and hides the tooltip. Press-and-hold on a reward is tracked across frames: a
 * press records the item and time, LateUpdate shows the tooltip once the hold lasts long enough,
 * and a release or drag cancels it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Lornetro;
using TalviNia.Tags;
using UnityEngine;

public class RewardsPanel : UILoadingPanel
{
    #region Unity UI

    [RagTag("ScrollableList")]
    ScrollableList scrollableList;

    [RagTag("Result Timer")]
    UITimer resultTimer;

    #endregion Unity UI

    #region Private variables

    private List<PvpRewardViewModel> dataList;

    /// <summary>
    /// Cached reference to our user def context.
    /// </summary>
    private UserDefContext context;

    #endregion Private Variables

    #region Editor variables

    /// <summary>
    /// The prefab to use when displaying tooltips.
    /// </summary>
    [SerializeField]
    private Transform smallToolTipPrefab;

    #endregion

    #region Private fields

    private Tooltip tooltip;
    private ItemView pressedElement;
    private float pressTime;

    #endregion Private Fields
    
    #region Monobehaviour Callbacks

    private void Awake()
    {
        // The context comes from a parent and is cached once; OnEnable, OnDisable and the
        // highlight logic all rely on it being found.
        context = GetComponentInParent<UserDefContext>();
    }

    private void OnDisable()
    {
        context.DataChanged -= HandleDataChanged;

        pressedElement = null;
        HideToolTip();
    }

    private void HandleDataChanged()
    {
        // The highlight is recomputed only when both user data and a built list exist. The list is
        // rebuilt if the scrollable list is still uninitialized, for example when data arrives
        // before the delayed Refresh, and is then redrawn.
        if (context.Data != null && dataList != null)
        {
            UpdateHighlight();
        }

        if (!scrollableList.IsInitialized)
        {
            Refresh();
        }

        scrollableList.RefreshList();
    }

    /// <summary>
    /// Updates the highlight based on the user def context's data.
    /// </summary>
    public void UpdateHighlight()
    {
        // Highlights the reward whose id equals the user's division and unhighlights every other
        // one. The match is also marked centered only when its index is at least MinPanelElements.
        // For example, with MinPanelElements of 4 a match at index 2 is highlighted but not
        // centered. This method never resets isCentered to false.
        for (int i = 0; i < dataList.Count; i++)
        {
            if (dataList[i].rewardDef.id == context.Data.division)
            {
                dataList[i].rewardDef.isHighlighted = true;
                if (i >= scrollableList.MinPanelElements)
                {
                    dataList[i].isCentered = true;
                }
            }
            else
            {
                dataList[i].rewardDef.isHighlighted = false;
            }
        }
    }

    private void OnEnable()
    {
        context.DataChanged += HandleDataChanged;
        // Refresh runs one frame after enabling instead of immediately.
        StartCoroutine(Coroutines.DelayOneFrame(() =>
        {
            Refresh();
        }));
    }

    private void Refresh()
    {
        // The view model list is rebuilt from scratch on every refresh, with each entry wired to
        // this panel's press and drag handlers.
        dataList = new List<PvpRewardViewModel>();

        List<SimTunableObject> list = new List<SimTunableObject>(GameLoader.DataManager.GetAllTunableObjectsOfType(SimDataTypes.AsyncPVPPeriodRewardData, 1).Values);

        foreach (SimTunableObject simRewardDef in list)
        {
            AsyncPVPPeriodRewardData rewardDataDef = simRewardDef as AsyncPVPPeriodRewardData;

            RewardDefinition rewardInfo = new RewardDefinition();

            rewardInfo.Initialize(rewardDataDef.divisionName, rewardDataDef.rankReq, rewardDataDef.victoryPointReq,
                rewardDataDef.reward_itemTx_id, rewardDataDef.BG_name, rewardDataDef.Icon_name, rewardDataDef.Roman_name, rewardDataDef.id);

            dataList.Add(new PvpRewardViewModel(rewardInfo, HandleRewardItemPress, HandleRewardItemDrag));
        }

        // Reversed, the entry the data manager returns last is shown first.
        dataList.Reverse();

        if (context.Data != null)
        {
            UpdateHighlight();
        }

        // The old list elements are disposed before the new data is loaded, so refreshing does not
        // stack entries.
        scrollableList.DisposeList(true);
        scrollableList.LoadList(dataList);

        resultTimer.TargetTime = Singleton<APVPMatchManager>.Instance.WeeklyRewardsEndDate;
    }

    #endregion Monobehaviour Callbacks

    #region ItemView Callbacks
    
    private void LateUpdate()
    {
        if (pressedElement != null)
        {
            float elapsedTime = Time.time - pressTime;

            // TapHoldDisplayTime is divided by 100 to get seconds against Time.time; for example,
            // a value of 50 means a hold longer than 0.5 seconds.
            if (elapsedTime > GlobalVars.TapHoldDisplayTime / 100f)
            {
                HandleRewardItemHeld(pressedElement);
            }
        }
    }

    /// <summary>
    /// Any drag cancels the pending hold, so scrolling the list never pops up a tooltip.
    /// </summary>
    private void HandleRewardItemDrag(Vector2 delta, ItemView item)
    {
        pressedElement = null;
        HideToolTip();
    }

    private void HandleRewardItemPress(bool pressed, ItemView item)
    {
        if (pressed)
        {
            pressTime = Time.time;
            pressedElement = item;
        }
        else
        {
            pressedElement = null;
            HideToolTip();
        }
    }

    private void HandleRewardItemHeld(ItemView item)
    {
        if (item.GetModel() != null)
        {
            ShowToolTip(item);
        }
        else
        {
            HideToolTip();
        }
        // Clearing the pressed element makes the tooltip show once per hold instead of being
        // reconfigured on every following LateUpdate.
        pressedElement = null;
    }

    #endregion

    #region Tooltip

    private void ShowToolTip(ItemView itemView)
    {
        ItemViewModel model = itemView.GetModel();
        if (tooltip == null)
        {
            // The tooltip is created on first use, parented to this panel and reused afterwards.
            Transform trans = GameObject.Instantiate(smallToolTipPrefab);
            trans.parent = transform;
            tooltip = trans.GetComponent<Tooltip>();
        }

        // The tooltip is one third as wide as the item's widget; for example, a 150-unit item
        // gives a width of 50. It is anchored bottom-right at the item's position, at this panel's
        // widget depth.
        int width = (int)itemView.GetComponent<UIWidget>().localSize.x / 3;
        int labelPosition = 0;
        UIWidget.Pivot anchor = UIWidget.Pivot.BottomRight;
        Vector3 position = itemView.transform.position;

        tooltip.Configure(model.Name, model.Description, position, anchor, width, labelPosition, null, GetComponent<UIWidget>().depth);
    }

    private void HideToolTip()
    {
        // Closing is skipped when no tooltip exists yet or it is already hidden.
        if (tooltip != null && tooltip.IsVisible)
        {
            tooltip.Close();
        }
    }

    #endregion
}
