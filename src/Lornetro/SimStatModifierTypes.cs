/*
 * Stat modifier affinity names; AFFINITY_NONE holds the string "None".
 */
namespace Lornetro
{
    public static class SimStatModifierTypes
    {
        public const string AFFINITY_NONE = "None";
    }
}
