namespace DisplayedErrorScreens
{
    // The error popups: each names the loc keys of its title, text and button
    // ("<name>_TITLE", "<name>_DESC", "<name>_BUTTON").
    public enum DES
    {
        GP1RETRY1,
    }
}
