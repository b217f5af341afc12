/*
 * Toggles an evolution-ready indicator for a character or a talisman. itemType selects which
 * parent UI component's configuration event drives the refresh. OnEnable finds that parent with
 * GetComponentInParent and subscribes UpdateLabel to its event. For the info panel and stats panel
 * cases it also refreshes right away from the model they already hold, while the slot and list
 * element cases wait for their next configuration event. OnDisable removes the subscription for
 * the same itemType, using the reference cached on enable. The indicator is shown only when the
 * item is below five stars, is local, has an evolution, is at max level and the inventory holds
 * the recipe's ingredients.
 */
using UnityEngine;

public partial class EvolutionNotificationWidget : MonoBehaviour
{
    UILabel label = null;
    TalismanInfoPanel infoPanel;
    CharacterStatsPanel charPanel;
    TalismanSlot talismanSlot;
    TalismanListElement talismanListElement;
    CharacterListElement characterListElement;

    void OnEnable()
    {
        // The label is looked up once and kept across later enables; if there is no child UILabel,
        // both UpdateLabel overloads return early and leave the indicator untouched.
        if (label == null)
        {
            label = GetComponentInChildren<UILabel>();
        }

        // An itemType that matches no case subscribes to nothing, and OnDisable likewise removes
        // nothing.
        switch (itemType)
        {
            case UpdateSource.TALISMAN_INFO_PANEL:
            {
                infoPanel = GetComponentInParent<TalismanInfoPanel>();
                if (infoPanel != null)
                {
                    infoPanel.OnTalismanConfigured += UpdateLabel;
                    UpdateLabel(infoPanel.TalismanViewModel);
                }
                break;
            }
            case UpdateSource.TALISMAN_SLOT:
            {
                talismanSlot = GetComponentInParent<TalismanSlot>();
                if (talismanSlot != null)
                {
                    // There is no immediate refresh here: the indicator keeps its previous state
                    // until the slot raises its configured event.
                    talismanSlot.pnTalismanSlotConfigured += UpdateLabel;
                }
                break;
            }
            case UpdateSource.TALISMAN_LIST_ELEMENT:
            {
                talismanListElement = GetComponentInParent<TalismanListElement>();
                if (talismanListElement != null)
                {
                    talismanListElement.OnTalismanConfigured += UpdateLabel;
                }
                break;
            }
            case UpdateSource.CHARACTER_LIST_ELEMENT:
            {
                characterListElement = GetComponentInParent<CharacterListElement>();
                if (characterListElement != null)
                {
                    characterListElement.onCharacterConfigured += UpdateLabel;
                }
                break;
            }
            case UpdateSource.CHARACTER_STATS_PANEL:
            {
                charPanel = GetComponentInParent<CharacterStatsPanel>();
                // Returning ends OnEnable early; no code follows the switch, so this behaves like
                // break.
                if (charPanel == null)
                {
                    return;
                }
                charPanel.onCharacterUpdate += UpdateLabel;
                // The model may be null before the panel is configured, in which case the first
                // refresh waits for onCharacterUpdate.
                var model = charPanel.GetPlayerCharacterViewModel();
                if (model != null)
                {
                    UpdateLabel(model);
                }
                break;
            }
        }
    }

    void OnDisable()
    {
        // The removal branch is chosen from the current itemType, so itemType must not change
        // while the widget is enabled, or the handler stays attached to the other component.
        switch (itemType)
        {
            case UpdateSource.TALISMAN_INFO_PANEL:
            {
                if (infoPanel != null)
                {
                    infoPanel.OnTalismanConfigured -= UpdateLabel;
                }
                break;
            }
            case UpdateSource.CHARACTER_STATS_PANEL:
            {
                if (charPanel != null)
                {
                    charPanel.onCharacterUpdate -= UpdateLabel;
                }
                break;
            }
            case UpdateSource.CHARACTER_LIST_ELEMENT:
            {
                if (characterListElement != null)
                {
                    characterListElement.onCharacterConfigured -= UpdateLabel;
                }
                break;
            }
            case UpdateSource.TALISMAN_LIST_ELEMENT:
            {
                if (talismanListElement != null)
                {
                    talismanListElement.OnTalismanConfigured -= UpdateLabel;
                }
                break;
            }
            case UpdateSource.TALISMAN_SLOT:
            {
                if (talismanSlot != null)
                {
                    talismanSlot.pnTalismanSlotConfigured -= UpdateLabel;
                }
                break;
            }
        }
    }

    public void UpdateLabel(PlayerCharacterViewModel viewModel)
    {
        if (label == null)
            return;
              
        // Five stars or more always hides the indicator; e.g. a 4-star, max-level, local character
        // with an evolution and the ingredients shows it, while the same character at 5 stars does
        // not.
        if (viewModel != null && viewModel.StarLevel < 5)
        {
            // All four conditions must hold; && evaluates left to right, so the inventory lookup
            // runs for every non-null model under five stars.
            bool requirementsMet = (
                InventoryTools.HasEvolutionIngredients(viewModel.EvolutionRecipe) &&
                viewModel.isLocal &&
                viewModel.HasEvolution &&
                viewModel.IsMaxLevel
            );

            label.gameObject.SetActive(requirementsMet);
        }   
        else {
            label.gameObject.SetActive(false);
        }
    }

    public void UpdateLabel(PlayerTalismanViewModel viewModel)
    {
        if (label == null)
            return;

        // Applies the same rule as the character overload, to talisman view models.
        if (viewModel != null && viewModel.StarLevel < 5)
        {
            bool requirementsMet = (
                InventoryTools.HasEvolutionIngredients(viewModel.EvolutionRecipe) &&
                viewModel.isLocal &&
                viewModel.HasEvolution &&
                viewModel.IsMaxLevel
            );

            label.gameObject.SetActive(requirementsMet);
        }
        else
        {
            label.gameObject.SetActive(false);
        }
    }
}
