/// <summary>
/// Holds one string constant, AF_CONTENT_ID, whose value is fb_content_id.
/// </summary>
public static class FacebookConstants {
    public const string AF_CONTENT_ID = "fb_content_id";
}
