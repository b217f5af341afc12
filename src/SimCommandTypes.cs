public enum SimCommandTypes
{
    ChooseAction = 0,
    ResultInteraction = 1,
    // A revive is sent as the game stands over, so it is one of the commands that tick the sim as they are inserted
    // (CommandPreprocessor); a target selection goes with the action chosen.
    Revive = 2,
    QuitGame = 3,
    SwapMainAgent = 4,
    AutoPlay = 5,
    SelectTargetAutoplay = 6,
    TimeShift = 7,
    SelectTarget = 8,
    CreateAgent = 9,
    ClearAgents = 10,
    NextWave = 11,
}
