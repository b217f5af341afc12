/*
 * Effect expiry names; OnTurnEnd reuses the sim's turn-end expire constant.
 */
namespace Lornetro
{
    public static class ExpirationType
    {
        public const string OnTurnEnd = SimEffectExpireType.TurnEnd;
    }
}
