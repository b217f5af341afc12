using online.common.services.relation;

namespace online.common.services.relation
{
    /// <summary>
    /// This constant class holds constants relate to relation invitations
    /// </summary>
    public static class RelationInvitationConsts
    {
        /// <summary>
        /// The tag value that is used for all relation invitations. Each relation type is associated with a tag key that
        /// identify the relation type. The relation type Id is found using the relation type tag key.
        /// </summary>
        public const string TagValue = "relation";
    }
}
