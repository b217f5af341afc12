/*
 * Sets a store entry's title from titleLocKey and shows the description label only when the
 * metadata contains a given key.
 */
using Lornetro;
using online.common.services.photon;
using TalviNia.Tags;
using System.Collections.Generic;
using UnityEngine;

namespace TalviNia.Store
{
	public class DescriptionWithItemNameDecorator : UIDecorator
	{
		[HideInInspector, RagTag("Title")]
		public UILabel title;
		[HideInInspector, RagTag("Description")]
		public UILabel description;
		public string titleLocKey = string.Empty;
		public string descLocKey = string.Empty;

		public override void Decorate(Dictionary<string, object> metaData)
		{
			title.text = LocManager.Instance.GetLocString(titleLocKey);

			if (description != null)
			{
				description.gameObject.SetActive(metaData.ContainsKey(AuthenticatePhotonClientResponse.StopAllConnections("", 7023)));
				// The description text is localized from a metadata value and is set only when
				// descLocKey is non-empty; otherwise the label keeps its previous text.
				if (metaData.ContainsKey(AuthenticatePhotonClientResponse.StopAllConnections("", 7311)) && !string.IsNullOrEmpty(descLocKey))
				{
					description.text = LocManager.Instance.GetLocString(metaData[AuthenticatePhotonClientResponse.StopAllConnections("", 8151)].ToString());
				}
			}
		}
	}
}
