namespace Lornetro
{
    /// <summary>
    /// Values of SimQuestDefinition.eventType for the game modes outside BlackcombQuestDefEventType's range.
    /// </summary>
    public static class SimQuestEventTypes
    {
        public const int Skirmish = 7;
        public const int CoopTrial = 8;
        public const int ArcadeEvent = 9;
    }
}
