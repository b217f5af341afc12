// The moments of an interaction at which its effects fire.
public enum FXTriggerEvent
{
    ON_ENTER_ANTIC,
    ON_REACH_OK,
    ON_REACH_GOOD,
    ON_REACH_PERFECT,
}
