/// <summary>
/// What the evolve panel evolves.
/// </summary>
public enum EvolveType
{
    CHARACTER,
    TALISMAN,
}
