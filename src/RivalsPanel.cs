/*
 * Fills its scrollable list at Start with TEST_NUMBER new, empty rival view models, clearing any
 * existing list elements first. Each element uses the prefab named by PREFAB_NAME.
 */
using System.Collections.Generic;
using TalviNia.Tags;
using UnityEngine;

public class RivalsPanel : MonoBehaviour
{
    #region Unity UI

    [RagTag("ScrollableList")]
    ScrollableList scrollableList;

    public string PREFAB_NAME;
    private List<PvpRivalViewModel> testData = new List<PvpRivalViewModel>();
    public int TEST_NUMBER = 10;

    #endregion Unity UI

    #region Monobehaviour Callbacks

    private void Start()
    {
        for (int i = 0; i < TEST_NUMBER; i++)
        {
            testData.Add(new PvpRivalViewModel());
        }
        scrollableList.DisposeList(true);
        scrollableList.LoadList(testData, PREFAB_NAME);
    }



    #endregion Monobehaviour Callbacks

}
