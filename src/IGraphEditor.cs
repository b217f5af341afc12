/// <summary>
/// Graph editor contract whose only member is the parameterless Reset.
/// </summary>
public interface IGraphEditor
{
    void Reset();
}
