/// <summary>
/// Tab positions by declaration order: Challenges 0, Mission 1, Achievement 2.
/// </summary>
public enum TabTypeIndex
{
    Challenges,
    Mission,
    Achievement,
}
