/*
 * Overlay screen that holds a progress bar, a description label and a container reference, with no
 * behavior of its own.
 */
using UnityEngine;
using TalviNia;
using TalviNia.Tags;

public class AssetLoadingOverlayScreen : UIScreen
{
	[RagTag("ProgressBar")]                  private UIProgressBar progressBar;
	[RagTag("Description_Label")]            private UILabel descriptionLabel;
	[SerializeField]                private GameObject container; 

}
