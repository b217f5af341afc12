/// <summary>
/// The static data of a tutorial: what triggers it and which behaviour tree it runs.
/// </summary>
public interface ITutorialData
{
    int Id { get; }

    bool IsEnabled { get; }

    string Name { get; }

    string AppState { get; }

    string TriggerName { get; }

    string BehaviourName { get; }
}
