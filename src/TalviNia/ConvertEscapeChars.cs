namespace TalviNia
{
    /// <summary>
    /// Data cells keep JSON and text with their commas, quotes and brackets written as escapes; this turns them back.
    /// </summary>
    public static class ConvertEscapeChars
    {
        public static string Substitute(string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                return text;
            }
            return text
                .Replace("&comma;", ",")
                .Replace("&quot;", "\"")
                .Replace("&apos;", "'")
                .Replace("&lt;", "<")
                .Replace("&gt;", ">")
                .Replace("&amp;", "&");
        }
    }
}
