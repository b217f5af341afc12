/*
 * Declares a payload type that adds nothing to ScreenModelPayload, and a class holding two
 * constant action names, one for claiming and one for converting.
 */
using Lornetro.Events;
using online.client.services.itemtx;
using online.common.services.itemtx;
using online.common.services.photon;
using TalviNia;
using TalviNia.Tags;
using Lornetro;

public class FragmentInventoryScreenPayload: ScreenModelPayload
{

}

public class FragmentAction
{
	public const string FragmentActionClaim = "FragmentActionClaim";
	public const string FragmentActionConvert = "FragmentActionConvert";

}
