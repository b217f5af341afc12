/*
 * Effect category names as strings; Generic is mixed case, while BUFF and DEBUFF are uppercase.
 */
namespace Lornetro
{
    public static class SimEffectCategory
    {
        public const string Generic = "Generic";
        public const string BUFF = "BUFF";
        public const string DEBUFF = "DEBUFF";
    }
}
