/*
 * Replaces the label text with the SacrificeManager's loot reward description for each sacrifice
 * value SacrificeScreen broadcasts. The label keeps its old text until the first broadcast after
 * enable.
 */
using Lornetro;
using TalviNia;
using TalviNia.Tags;
using UnityEngine;

[RequireComponent(typeof(UILabel))]
public class SetProjectedRewardsLabel : MonoBehaviour
{
    private UILabel label;

    void OnEnable()
    {
        label = GetComponent<UILabel>();
        SacrificeScreen.OnSacrificeValueUpdate += OnDataChanged;
    }

    void OnDisable()
    {
        SacrificeScreen.OnSacrificeValueUpdate -= OnDataChanged;
    }

    private void OnDataChanged(int value)
    {
        label.text = Singleton<SacrificeManager>.Instance.GetLootRewardDescription(value);
    }
}
