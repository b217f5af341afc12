/*
 * Fills a UIArray with one generated object per ModifierViewModel, configuring each object's
 * ModifierSlot from its model.
 */
using System.Collections.Generic;
using UnityEngine;

public class ModifiersWidget : MonoBehaviour
{
    [SerializeField]
    UIArray modifierGenerator;

    public void Configure(List<ModifierViewModel> modifierModels)
    {
        modifierGenerator.Generate(modifierModels, ConfigureModifier);
    }

    void ConfigureModifier(ModifierViewModel mModel, GameObject obj)
    {
        obj.GetComponent<ModifierSlot>().Configure(mModel);
    }
}
