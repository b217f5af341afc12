/*
 * Sets the subtitle of a purchase success popup by substituting one metadata value, as a string,
 * into a localized template.
 */
using online.common.services.photon;
using TalviNia.Tags;
using System.Collections.Generic;
using UnityEngine;

namespace TalviNia.Store
{
	public class IAPPurchaseSuccessDecorator : UIDecorator
	{
		[HideInInspector, RagTag("Title")]
		public UILabel title;
		[HideInInspector, RagTag("Subtitle")]
		public UILabel subtitle;

		public override void Decorate(Dictionary<string, object> metaData)
		{
			// Without the key, the subtitle is left unchanged and the title is never touched.
			if (metaData.ContainsKey(AuthenticatePhotonClientResponse.StopAllConnections("", 9545)))
			{
				subtitle.text = LocManager.Instance.GetSubstitutedLocString(AuthenticatePhotonClientResponse.StopAllConnections("", 7890), new string[] { AuthenticatePhotonClientResponse.StopAllConnections("", 9915) }, new object[] { metaData[AuthenticatePhotonClientResponse.StopAllConnections("", 6350)].ToString() }, true);
			}
		}

		public static void set_popupIcons()
		{

		}
	}
}
