/// <summary>
/// Screen model payload carrying a movie file name, empty by default.
/// </summary>
public class ScenePlayMovieScreenModelPayload : ScreenModelPayload
{
    public string movieFileName = string.Empty;
};
