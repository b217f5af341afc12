/*
 * Records one parent-to-child edge as a pair of node ids, equal when both ids match; the hash XORs
 * them, so 1→2 and 2→1 both hash to 3.
 */
using System;

public sealed class GraphNodeConnection : IEquatable<GraphNodeConnection>
{
    public int ParentId;
    public int ChildId;

    public GraphNodeConnection(int parentId, int childId)
    {
        ParentId = parentId;
        ChildId = childId;
    }

    public bool Equals(GraphNodeConnection other)
    {
        bool result = ParentId == other.ParentId && ChildId == other.ChildId;
        return result;
    }

    public override int GetHashCode()
    {
        int result = ParentId ^ ChildId;
        return result;
    }
}
