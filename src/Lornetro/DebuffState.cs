/*
 * Debuff state names; STUN reuses the stat utilities' stun constant.
 */
namespace Lornetro
{
    public static class DebuffState
    {
        public const string STUN = SimBaseStatUtils.CONDITION_STATUS_DEBUFF__CONDITION_STATUS_STUN;
        public const string STUN_REAR = "StunRear";
    }
}
