namespace GARLETOR
{
    /// <summary>
    /// The kind of value a type holds, as ReflectionCache parses it from text.
    /// </summary>
    public enum PrimitiveType
    {
        None,
        Bool,
        Char,
        Byte,
        SByte,
        Short,
        UShort,
        Int,
        UInt,
        Long,
        ULong,
        Float,
        Double,
        Decimal,
        String,
        Enum
    }
}
