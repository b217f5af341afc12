/*
 * Default resource sequence numbers. Values 1 to 4 match SequenceIds, and APVPTICKET and APVPCOIN
 * add 5 and 6.
 */
namespace blackcomb.common.services.inventory
{
    public static class DefaultResourceSequence
    {
        public const long STAMINA       = 1L;
        public const long GOLD          = 2L;
        public const long PREMIUM       = 3L;
        public const long SOCIAL        = 4L;
        public const long APVPTICKET    = 5L;
        public const long APVPCOIN      = 6L;

    }
}
