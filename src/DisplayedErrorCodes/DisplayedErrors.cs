/*
 * Formats a DEC value as the text "DEC" followed by the value; both constructors ignore their
 * arguments and the static reset does nothing.
 */
using UnityEngine;

namespace DisplayedErrorCodes
{
    public class DisplayedErrors
    {
        public const string TUPL0 = "TUPL0";

        public DisplayedErrors(string prefix)
        {
        }

        public DisplayedErrors(System.Type codesType)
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
