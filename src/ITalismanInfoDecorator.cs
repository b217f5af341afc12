// Fills part of a talisman info panel from the talisman shown.
public interface ITalismanInfoDecorator
{
    void Decorate(PlayerTalismanViewModel viewModel, TalismanStateData stateData);
}
