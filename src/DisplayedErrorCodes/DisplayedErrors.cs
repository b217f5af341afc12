using UnityEngine;

namespace DisplayedErrorCodes
{
    public class DisplayedErrors
    {
        public DisplayedErrors(string prefix)
        {
        }

        public static void ResetStaticVariables()
        {
        }

        public string GetString(DEC code)
        {
            return $"DEC{code}";
        }
    }
}
