/*
 * Data carrier deriving from ScreenModelPayload, with string constants for screen and transition
 * values and public fields that serializers can fill.
 */
using System;
using System.Xml.Serialization;
public class HomeScreenModelPayload : ScreenModelPayload
{
  public class Screen
  {
    public const String PVP_DEFENSE =    "pvpScreen_Defense";
    public const String TIMERIFT =       "timeRift";
    public const String PVP_DEFAULT =    "pvpScreen_Default";
    public const String BRAVE_NEW_WORLD = "braveNewWorld";
    public const String SECRET_LOCATIONS = "secretLocationDungeon";
  }
  
  public class HomeScreenTransitionType
  {
    public const String Home = "none";
  }

  public String movie = String.Empty;
  public bool 
    animate;
  public String 
    transitionTo = String.Empty;
  /// <summary>
  /// Nullable, so an absent id stays null rather than zero.
  /// </summary>
  public int? 
    openWorldId,
    openQuestId;
}
