/*
 * Blocks the player until the main asset bundle download finishes. OnPush hides the currency
 * overlay if it is shown, displays the progress bars and enters the Downloading status; Update
 * then polls the bundle manager every frame through UpdateStatus. While downloading, it shows file
 * and per-file progress. On failure or missing bundles it builds an error message and shows a
 * retry pop-up. When all bundles are present it touches them and shows the completion view, whose
 * button then closes the popup and restores the overlay, or resets the app if the status is Error.
 */
using UnityEngine;
using Lornetro;
using TalviNia;
using TalviNia.Tags;
using JalleMex;
using System;

public partial class AssetBundlesLoadingPopup : BlackcombScreen
{
	[RagTag("TitleLabel")] private UILabel titleLabel;
	[RagTag("DescLabel")] private UILabel descriptionLabel;
	[RagTag("ProgressLabel")] private UILabel progressLabel;
	[RagTag("Button")] private UIButton button;
	[RagTag("Close_Btn")] private UIButton closeButton;
	[RagTag("Asset Loading")] private GameObject progressbars;
	[RagTag("Loading Current")] private UIProgressBar loadingCurrentProgressbar;
	[RagTag("Loading Total")] private UIProgressBar loadingTotalProgressbar;
	/// <summary>
	/// Records whether OnPush hid the currency overlay, so OnButton shows it again only in that
	/// case.
	/// </summary>
	private bool wasCurrencyOverlayPushed = false;

	/// <summary>
	/// Ensures the download is elevated only once per popup instance.
	/// </summary>
	private bool updatedDownloader = false;
	private string errorMessage = "";

	//----------------------------------------------------------------------
	public override void OnPush()
	{
		base.OnPush();

		// HACK: need to get around the gigantic z-gap for asset bundle store screen!
		if (ScreenManager.Instance.GetScreenOverlay<CurrencyOverlayScreen>() != null)
		{
			wasCurrencyOverlayPushed = true;
			ScreenManager.Instance.HideScreenOverlay<CurrencyOverlayScreen>();
		}

		button.gameObject.SetActive(false);
		closeButton.gameObject.SetActive(false);
		progressbars.SetActive(true);

		titleLabel.text = LocManager.Instance.GetLocString("loc_global_popup_downloading_title");
		descriptionLabel.text = LocManager.Instance.GetLocString("loc_global_popup_downloading_description");
		progressLabel.text = "";

		status = Status.Downloading;
	}

	void Update()
	{
		UpdateStatus();

		// Escape closes the popup only when the status is Done and the screen is on top and not
		// transitioning.
		if(IsOnTop && !IsTransitioning && Input.GetKeyDown(KeyCode.Escape) && status == Status.Done)
		{
			ScreenManager.Instance.PopScreen();
		}
	}

	void UpdateStatus()
	{
		// Only the Downloading status is polled. Any other status stays as it is until the retry
		// callback or a button changes things.
		if (status != Status.Downloading)
			return;

		AssetBundleManager abm = AssetBundleManager.Instance;

		if (abm.IsRunning())
		{
			if (!updatedDownloader)
			{
				AssetBundlePreloader.ElevateMainBundleDownload(); // Elevate now that user has no choice but to wait
				updatedDownloader = true;
			}
			// Its running
			status = Status.Downloading;
			UpdateProgress(abm.progressDoneFiles, abm.progressTotalFiles, abm.progressOneFile);
		}
		else if (abm.DidFail() || (AssetBundlePreloader.WhichBundlesAreMissingFromCache().Count > 0))
		{
            // go check why. Error!
			status = Status.Error;
			// The out-of-space message is chosen when the missing bundles do not fit or the
			// manager reported running out of disk space.
			if (!AssetBundlePreloader.EnoughSpaceForBundles(AssetBundlePreloader.WhichBundlesAreMissingFromCache()) || abm.DidFailOutOfDiskSpace())
			{
				// Out of space
				long dSize = AssetBundlePreloader.GetFreeSpaceNeededForMissingBundles(AssetBundlePreloader.WhichBundlesAreMissingFromCache());
				dSize += (5*dSize)/100; // Add 5 percent, just for kicks.
				double dMB = dSize / 1024f / 1024f;
				// Rounds half up to a whole megabyte. Example: 104857600 bytes needed plus 5% is
				// 110100480 bytes, which is 105.0 MB; the fraction is below 0.5, so it stays 105
				// and is shown as 105.0.
				double dMBCeil = Math.Floor (dMB);
				if (dMB - dMBCeil >= 0.5)
				dMBCeil = dMBCeil+1;
				// The loc string's {0:N1} placeholder becomes {0}, so the number, already
				// formatted with N1, is inserted as plain text.
				string sFormat = LocManager.Instance.GetLocString("loc_global_popup_download_failed_error_needSpace").Replace("{0:N1}", "{0}");
				errorMessage = string.Format(sFormat, string.Format("{0:N1}", dMBCeil));
			}
			else
			{
				// Generic error
				errorMessage = LocManager.Instance.GetLocString("loc_global_popup_download_failed_error_generic");
			}
			Error();
		}
		else
		{
			// finished, all good
			try
			{
				// If an IOException is thrown here, the status is not set to Done and the generic
				// error pop-up is shown instead.
				AssetBundleManager.Instance.TouchBundles(); // Touch the bundles

				status = Status.Done;
				Finish();
			}
			catch (System.IO.IOException)
			{
				errorMessage = LocManager.Instance.GetLocString("loc_global_popup_download_failed_error_generic");
				Error();
			}
		}
	}

	void UpdateProgress(int done, int total, float current)
	{
		// Example: with 3 of 12 files done and the current file at 0.456, the label shows 3/12 and
		// 45%. loadingCurrentProgressbar is set to 0.25 and loadingTotalProgressbar to 0.456.
		progressLabel.text = string.Format("Files: {0}/{1}   Current File Progress: {2}%   {3}", done, total, Mathf.FloorToInt(current*100), LocManager.Instance.GetLocString("loc_global_ios_settings_update"));
		// With a total of zero, the file-ratio bar is left unchanged, which avoids dividing by
		// zero.
		if (total > 0)
			loadingCurrentProgressbar.value = (float)done/(float)total;
		loadingTotalProgressbar.value = current;
	}

	void Finish()
	{
		titleLabel.text = LocManager.Instance.GetLocString("loc_global_popup_downloading_complete_title");
		descriptionLabel.text = LocManager.Instance.GetLocString("loc_global_popup_downloading_complete_description");
		progressLabel.text = LocManager.Instance.GetLocString("loc_global_popup_downloading_complete_progress");

		button.gameObject.SetActive(true);
		closeButton.gameObject.SetActive(true);
		progressbars.SetActive(false);
	}

	void Error()
	{
		// Do the pop-up
		ScreenManager.Instance.PushScreen<GenericPopupOne>().FillTemp(errorMessage, LocManager.Instance.GetLocString("loc_global_popup_OKBtn"), () =>
		{
			// Action for the OK button
			// Not on Wi-Fi, warn before retrying
			if (Application.internetReachability != NetworkReachability.ReachableViaLocalAreaNetwork)
			{
				// Reached for any reachability other than local area network, including no
				// network, so the user confirms before a retry that may run over cellular data.
				ScreenManager.Instance.PushScreen<GenericPopupOne>().Fill("loc_global_popup_retryCellularBtn", "loc_global_popup_cellularWarning", () =>
				{
					// Retry Cellular
					AssetBundlePreloader.BackgroundDownloadMainBundles(true); // Retry download
					// Setting Downloading makes UpdateStatus resume polling the restarted
					// download.
					status = Status.Downloading;
				}, false, false);
			}
			else
			{
				AssetBundlePreloader.BackgroundDownloadMainBundles(true); // Retry download
				status = Status.Downloading;
			}
		}, false, false);
	}

	[RagTagButton("Close_Btn")]
	public void OnCloseButton()
	{
		OnButton();
	}
		
	[RagTagButton("Button")]
	public void OnButton()
	{
		// Ignores presses while the popup object is inactive.
		if (!gameObject.activeSelf)
			return;

		if (status == Status.Error)
		{
			// After an error, the only way out is a full app reset.
			Utility.GameFlowHelpers.ResetApp();
		}
		else
		{
			ScreenManager.Instance.PopScreen();
			if (wasCurrencyOverlayPushed) // HACK: put it back where it belongs!
				ScreenManager.Instance.ShowScreenOverlay<CurrencyOverlayScreen>();
		}
	}
}
