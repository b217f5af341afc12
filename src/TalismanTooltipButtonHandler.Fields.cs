public partial class TalismanTooltipButtonHandler
{
    // Where the tooltip opens from the button.
    public UIWidget.Pivot pivot;
}
