/// <summary>
/// The game events that tutorials wait for (pushed to the active tutorial's blackboard by name).
/// </summary>
public enum TutorialEvents
{
    NONE,
    TAP,
    INTRO_START,
    SCREEN_INITIALIZE,
    SCREEN_PUSH,
    SCREEN_POP,
    FE_HOME_START,
    FE_DIALOGUE_START,
    FE_DIALOGUE_END,
    FE_SELECT_NAME_START,
    FE_SELECT_NAME_END,
    STORY_COMPLETE,
    BATTLE_START,
    BATTLE_DIALOGUE_START,
    BATTLE_DIALOGUE_END,
    TURN_START,
    PLAYER_MENU_OPENED,
    PLAYER_MENU_CHANGED,
    PLAYER_MENU_CLOSED,
    CLICK_OUTSIDE_CREATE_CIRCLE_MENU,
    ACTION_SELECT,
    SPECIAL_SELECT,
    INTERACTION_INVOKE,
    EFFECT_INVOKE,
    AGENT_TURN_COMPLETE,
    AGENT_DIE,
    GAME_END,
    GAME_END_SERVER_RESPONSE,
    OnReachOK,
    OnReachGood,
    OnReachPerfect,
    OnInteractionFinished
}
