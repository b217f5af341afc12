// The clauses a character swap rule counts towards its target.
public static class SwapTriggerClause
{
    public const string HITS = "HITS";
    public const string DAMAGE = "DAMAGE";
    public const string TURN = "TURN";
    public const string ROUNDS = "ROUNDS";
}
