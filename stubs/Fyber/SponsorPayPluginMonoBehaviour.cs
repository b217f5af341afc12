// Stand-in for Fyber's (SponsorPay's) SponsorPayPluginMonoBehaviour; it holds no state.
using UnityEngine;

public class SponsorPayPluginMonoBehaviour : MonoBehaviour
{
	public static void ResetStaticVariables()
	{
	}
}
