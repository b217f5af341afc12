// The static data of one tutorial, as the tutorial manager reads it.
public interface ITutorialData
{
    int Id { get; }
    bool IsEnabled { get; }
    string Name { get; }
    string AppState { get; }
    string TriggerName { get; }
    string BehaviourName { get; }
}
