/*
 * Gives buff conditions short names by aliasing SimBaseStatUtils constants, so both names hold the
 * same string and always match.
 */
namespace Lornetro
{
    // The conditions a buff may put on an agent.
    public static class SimPlayerAgentBuffTypes
    {
        /// <summary>
        /// Barrier and BarrierDefence are two separate conditions, each with its own constant.
        /// </summary>
        public const string Barrier = SimBaseStatUtils.CONDITION_STATUS__CONDITION_STATUS_BARRIER;
        public const string BarrierDefence = SimBaseStatUtils.CONDITION_STATUS__CONDITION_STATUS_BARRIER_DEFENCE;
        public const string Shield = SimBaseStatUtils.CONDITION_STATUS__CONDITION_STATUS_SHIELD;
        public const string Invincible = SimBaseStatUtils.CONDITION_STATUS__CONDITION_STATUS_INVINCIBLE;
        public const string Unkillable = SimBaseStatUtils.CONDITION_STATUS__CONDITION_STATUS_UNKILLABLE;
        public const string Resurrect = SimBaseStatUtils.CONDITION_STATUS__CONDITION_STATUS_RESURRECT;
        /// <summary>
        /// Cleanse and ExpireDebuffs are conditions too; StringManager lists the conditions that
        /// stop a cleanse working.
        /// </summary>
        public const string Cleanse = SimBaseStatUtils.CONDITION_STATUS__CONDITION_STATUS_CLEANSE;
        public const string ExpireDebuffs = SimBaseStatUtils.CONDITION_STATUS__CONDITION_STATUS_EXPIRE_DEBUFFS;
    }
}
