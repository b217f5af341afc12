/*
 * Home-screen widget column that refreshes the player modifiers widget and then asks its UITable
 * to reposition. When starter packs are enabled, it also sets up two starter pack buttons.
 * OnEnable caches the table, SetUp drives a full refresh, and UpdateModifiers can be called on its
 * own when the modifier list changes.
 */
using UnityEngine;
using TalviNia.Tags;
using System.Linq;
using Lornetro;

public class HomeScreenWidgetTable : MonoBehaviour
{

    [SerializeField]
    ModifiersWidget modifiersWidget;

    [SerializeField]
    UIArray modifersArray;

    [SerializeField]
    public StarterPackOfferButton starterPackButton;
    [SerializeField]
    public StarterPackOfferButton legendaryStarterPackBtn;

    UITable table;

    /// <summary>
    /// Set from each button's Setup result during SetUp; they stay false when starter packs are
    /// disabled.
    /// </summary>
    public bool popStarterPack { get; private set; }
    public bool popLegendaryStarterPack { get; private set; }



    /// <summary>
    /// Hides the modifiers widget and caches the table. SetUp relies on this having run, since it
    /// uses table without a null check.
    /// </summary>
    public void OnEnable()
    {
        modifiersWidget.gameObject.SetActive(false);
        table = GetComponent<UITable>();
    }

    public void SetUp()
    {
        UpdateModifiers();
        if (PopUpManager.Instance.IsStarterPackEnabled)
        {
            SetStarterPackWidget();
            SetLegendaryStarterPackWidget();
        }
       
        table.repositionNow = true;
    }

    public void UpdateModifiers()
    {
        // When no ModifierService is registered, the method does nothing, not even a reposition.
        if (BlackcombServiceLocator.IsRegistered<ModifierService>())
        {
            modifiersWidget.Configure(BlackcombServiceLocator.Get<ModifierService>().GetPlayerModifiers());
            // The array is hidden first and reshown only when it has elements, so an empty array
            // stays hidden.
            modifersArray.gameObject.SetActive(false);
            if (modifersArray.elements.Length > 0)
            {
                modifersArray.gameObject.SetActive(true);
            }

            //Modifiers array size can be updated from anywhere by calling this function. By setting up widget table's value true it will reposition when array will update.
            if (table == null)
                table = GetComponent<UITable>();

            table.repositionNow = true;
        }
    }

    private void SetStarterPackWidget()
    {
        popStarterPack = starterPackButton.Setup();
    }
    private void SetLegendaryStarterPackWidget()
    {
        popLegendaryStarterPack = legendaryStarterPackBtn.Setup();
    }

    [RagTagButton("DailyRewardsButton")]
    public void OpenDailyRewards()
    {
        ScreenManager.Instance.PushScreen<CalendarRewardsScreen>();
    }
}
