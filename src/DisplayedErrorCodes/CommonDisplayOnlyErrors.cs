namespace DisplayedErrorCodes
{
    // Error codes shown with a popup and nothing else (the prefixes of DisplayedErrors).
    public static class CommonDisplayOnlyErrors
    {
        public static class DEO
        {
            public const string G0008 = "G0008";
            public const string G0009 = "G0009";
        }
    }
}
