using System;

namespace GARLETOR
{
    /// <summary>
    /// Base of the serialisable value wrappers (fixed-point numbers, vectors) that are copied by value.
    /// </summary>
    [Serializable]
    public abstract class CopyableType
    {
    }
}
