/*
 * Kinds of tuning data as ints; io2Def is the only one.
 */
namespace Lornetro
{
    public static class TuneDataType
    {
        public const int io2Def = 1;
    }
}
