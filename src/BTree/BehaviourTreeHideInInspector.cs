using System;

namespace BTree
{
    /// <summary>
    /// Marks a node field that holds run-time state: the editor codecs leave it out.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public class BehaviourTreeHideInInspector : Attribute
    {
    }
}
