namespace online.common.services.relation
{
    /// <summary>
    /// Names the relation (friends) client is switched by: the Leanplum variable that says "true" when
    /// the game's own friend requests are on.
    /// </summary>
    public static class RelationClientConstants
    {
        public const string TYPE_BC_REQUEST = "TYPE_BC_REQUEST";
    }
}
