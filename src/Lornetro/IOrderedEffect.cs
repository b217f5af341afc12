namespace Lornetro
{
    // Effects run by group, then by their index within the group.
    public interface IOrderedEffect
    {
    }
}
