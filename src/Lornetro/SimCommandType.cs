namespace Lornetro
{
    // The commands a command log holds, by the numbers SimCommandTypes gives them.
    public enum SimCommandType : ushort
    {
        ChooseAction = (ushort)SimCommandTypes.ChooseAction,
        ResultInteraction = (ushort)SimCommandTypes.ResultInteraction,
        SelectTarget = (ushort)SimCommandTypes.SelectTarget,
        AutoPlaySelectTarget = (ushort)SimCommandTypes.SelectTargetAutoplay,
        SwapAgent = (ushort)SimCommandTypes.SwapMainAgent,
        Autoplay = (ushort)SimCommandTypes.AutoPlay,
        QuitGame = (ushort)SimCommandTypes.QuitGame,
    }
}
