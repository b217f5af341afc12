/*
 * NONE is -1 and the rest count up from Main at 0, so Custom06 is 23. A member put in before the
 * end shifts every later number and so what those numbers select.
 */
namespace Lornetro
{
    // The battle cameras; animation events name them by number.
    public enum CameraTypes
    {
        NONE = -1,
        Main = 0,
        Melee,
        Range,
        Special_Main,
        Special_Buff_01,
        Special_Buff_02_Boss,
        ActivationSpecial,
        Intro_allies_01,
        Intro_allies_02,
        Intro_enemies_01,
        Boss_Intro_01,
        Boss_Death_01,
        Victory_allies,
        Victory_enemies,
        Victory_tie,
        APVP_Intro_01,
        APVP_Intro_02,
        APVP_Intro_Mayan_01,
        Custom01,
        Custom02,
        Custom03,
        Custom04,
        Custom05,
        Custom06,
    }
}
