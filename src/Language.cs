using System.Collections.Generic;

// The fixed names the battle cameras use: Unity tags, animator parameters and asset names, by key.
public static class Language
{
    private static readonly Dictionary<string, string> names = new Dictionary<string, string>
    {
        { "MAIN_CAMERA_TAG", "MainCamera" },
        { "ACTIVE_CAMERA_TAG", "MainCamera" },
        { "INACTIVE_CAMERA_TAG", "Untagged" },
        { "END_CAM_TRIGGER", "EndCam" },
        { "MAIN_ANIM_TRIGGER", "MainAnim" },
        { "PUSH_IN_TRIGGER", "PushIn" },
        { "ATTACK_CAM_TRIGGER", "AttackCam" },
        { "TRANSITION_TRIGGER", "Transition" },
        { "TRANSITION_ARG_NAME", "TransitionTarget" },
        { "WAVE_ANIM", "WaveAnim" },
        { "ANIM_CAM", "AnimCam" },
        { "ANIM_X_PARAM", "x" },
        { "ANIM_Y_PARAM", "y" },
        { "ANIM_Z_PARAM", "z" },
        { "ANIM_W_PARAM", "w" },
        { "MAIN_CAM_STATE", "MainCamState" },
        { "EVENT_TARGET_ID_NAME", "EventTargetId" },
        { "RETURN_STATE_START", "ReturnStateStart" },
        { "START_IDLE_STATE", "StartIdleState" },
        { "BOSS_INTRO_CONTROLLER", "BossIntro" },
        { "OPHELIA_CHARACTER", "Ophelia" },
    };

    public static string Get(string key)
    {
        string name;
        return names.TryGetValue(key, out name) ? name : key;
    }
}
