/*
 * Builds the help screen's list from localized text. Start creates one header and body pair for
 * each help element and hands the list to the UIArray that Awake found, which creates one row per
 * pair and configures it.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Auto-generates items for the help screen and displays them.
/// </summary>
public class HelpItems : MonoBehaviour {
    private const string UI_HELP_HEADER = "HELP_SCREEN_{0}_TITLE";
    private const string UI_HELP_CONTENT = "HELP_SCREEN_{0}_DESC";

    private UIArray helpItemsArray;

    /// <summary>
    /// Unity's Awake method.
    /// </summary>
    private void Awake() {
        this.helpItemsArray = this.GetComponent<UIArray>();
    }
    /// <summary>
    /// Unity's start method.
    /// </summary>
    private void Start() {
        List<HelpItemModel> itemsModel = new List<HelpItemModel>();
        // The keys start at 1, so when i is 0 the keys are HELP_SCREEN_1_TITLE and
        // HELP_SCREEN_1_DESC.
        for (int i = 0; i < Lornetro.GlobalVars.NumHelpElements; i++) {
            itemsModel.Add(
                new HelpItemModel {
                    header = TalviNia.LocManager.Instance.GetLocString(string.Format(UI_HELP_HEADER, i + 1)),
                    content = TalviNia.LocManager.Instance.GetLocString(string.Format(UI_HELP_CONTENT, i + 1))
                }
            );
        }
        // The callback runs for each row that is generated and expects a HelpItem component on it.
        this.helpItemsArray.Generate(
            itemsModel,
            (itemModel, ui) =>
            {
                ui.GetComponent<HelpItem>().Configure(itemModel);
            }
        );

    }

}
