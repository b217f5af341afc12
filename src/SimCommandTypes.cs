public enum SimCommandTypes
{
    ChooseAction = 0,
    ResultInteraction = 1,
    SelectTarget = 2,
    QuitGame = 3,
    SwapMainAgent = 4,
    AutoPlay = 5,
    SelectTargetAutoplay = 6,
    TimeShift = 7,
    Revive = 8,
    CreateAgent = 9,
    ClearAgents = 10,
    NextWave = 11,
}
