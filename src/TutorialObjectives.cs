using online.common.services.photon;

// The parameters of the tutorial's agent events: "<agent id><separator><action, interaction or effect id>",
// split by TutorialWaitForEventNode on the same separator.
public static class TutorialObjectives
{
    private static readonly char Separator = AuthenticatePhotonClientResponse.StopAllConnections("k.4D049D61C341D3386D9A8A789A828520.513", 9595)[0];

    public static readonly string ACTION_INVOKED = "{0}" + Separator + "{1}";
    public static readonly string OBJECT_INVOKED = "{0}" + Separator + "{1}";
    public static readonly string EFFECT_INVOKED = "{0}" + Separator + "{1}";
}
