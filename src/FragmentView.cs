/*
 * After the standard item setup, fills a values label with the fragment's current and required
 * quantities through a format string.
 */
using UnityEngine;
using TalviNia.Tags;
using online.common.services.photon;

public class FragmentView : ItemView{

	[RagTag("Values_Label")]
	UILabel valuesLabel;
	
	FragmentViewModel Model{ get { return model as FragmentViewModel; } }
	
	public void Configure (FragmentViewModel model){
		Configure (model as ItemViewModel);
		valuesLabel.text = string.Format(AuthenticatePhotonClientResponse.StopAllConnections("", 7678),Model.CurrentQuantity,Model.RequiredQuantity);
	}
}
