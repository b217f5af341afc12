/// <summary>
/// Integer id source with Reset, Next to take one and Notify to report one.
/// </summary>
public interface IUniqueIdSet
{
    void Reset();

    int Next();

    void Notify(int uniqueId);
}
