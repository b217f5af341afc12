/*
 * Tooltip that fills its ModifierView from the given model, then passes title, content and
 * placement to the base Configure with a null argument and 300.
 */
using UnityEngine;


using Lornetro;
public class ModifierTooltip : Tooltip
{
    [SerializeField]
    UILabel timerLabel;

    [SerializeField]
    ModifierView modifierView;

    ModifierViewModel mModel;

    public void Configure(ModifierViewModel mModel, string title, string content, Vector3 position, UIWidget.Pivot pivot, int offsetX, int offsetY)
    {
        modifierView.Configure(mModel, true);

        base.Configure(title, content, position, pivot, offsetX, offsetY, null, 300);
    }
}
