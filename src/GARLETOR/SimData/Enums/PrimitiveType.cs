namespace GARLETOR.SimData.Enums
{
    public enum PrimitiveType
    {
        None,
        String,
        Bool,
        Int,
        Long,
        UInt,
        ULong,
        Float,
        Double,
        Enum,
        Array,
    }
}
