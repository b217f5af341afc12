/*
 * Pairs a referee update record, a wave-ended flag and a round counter, with an event payload.
 */
namespace Lornetro
{
    public class SimMatchRefereeUpdateLog
    {
        public bool waveEnded;
        public int roundCounter;
    }
    
    public class RefereeUpdateEventPayload : EventPayload
    {
        public SimMatchRefereeUpdateLog log;
    }
}
