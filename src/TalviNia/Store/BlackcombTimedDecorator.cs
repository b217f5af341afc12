using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Blackcomb timed script, tile active passive to customize artworks for the duration of the bundle
/// </summary>
/// 
namespace TalviNia.Store 
{
	/// <summary>
	/// Functionality <see cref="BlackcombTimedDecorator" /> class. 
	/// </summary>
	public class BlackcombTimedDecorator : MonoBehaviour
	{
		public int hoursToShowUpdatingTimer;

		[HideInInspector]
		public string timerState = TimerState.UNINITIALIZED;
		public DateTime saleStartTime;

		public int saleDurationMinutes;

		private DateTime saleEndTime;

		private TimeSpan countdownTillExpired;

		private TimeSpan timeTillStart;
		private MonoBehaviour timedScript;

		public Action onTimerExpired;
		public Action onTimerReady;
		public Action onTimerStandby;
		public Shader desaturatedShader;

		[Tags.RagTag ("Active Timer")]
		private UILabel activeTimer;
		[Tags.RagTag ("Active Timer State Label")]
		private UILabel activeTimerStateLabel;
		[Tags.RagTag ("Timer Banner")]
		private UITexture timerBanner;
		[Tags.RagTag ("Timer Banner Label")]
		private UILabel timerBannerLabel;
		[Tags.RagTag ("Buy Button")]
		private UIButton buyButton;
		[Tags.RagTag ("Background Button")]
		private UIButton buyButtonBackground;
		[Tags.RagTag ("More Info Button")]
		private UIButton moreInfoButton;

		private const string TIMER_BANNER_COMING_SOON = "Timer_Soon";
		private const string TIMER_BANNER_ACTIVE = "Timer_Active";
		private const string TIMER_BANNER_EXPIRED = "Timer_Expired";

		private const string TIMER_STANDBY = "Timer_State_Standby";
		private const string TIMER_ACTIVE = "Timer_State_Active";

		/// <summary>
		/// Timer state class <see cref="TalviNia.Store.BlackcombTimedDecorator.TimerState"/> class. 
		/// </summary>
		public class TimerState
		{
			public const string UNINITIALIZED = "uninitialized";
			public const string INITIALIZED = "initialized";
			public const string NOT_READY = "not ready";
			public const string AVAILABLE = "available";
			public const string EXPIRED = "expired";
		}

		/// <summary>
		///  Initial decorator method functionality <see cref="Decorate" /> class. 
		/// </summary> 
		/// <param name="metaData"> reward item.</param>
		/// <param name="startTime"> start time.</param>
		/// <param name="duration"> duration in minutes.</param>
		public void Decorate( Dictionary<string, object> metaData, DateTime startTime, double? duration = null)
		{
			timerState = TimerState.INITIALIZED;

			saleStartTime = startTime;
			double durationMinutes = -1;

			if (duration == null) {
				if (metaData != null && metaData.ContainsKey ("durationMinutes")) {
					double.TryParse (metaData ["durationMinutes"].ToString (), out durationMinutes);
					saleEndTime = saleStartTime.AddMinutes (durationMinutes);
				}
			} else {
				saleEndTime = saleStartTime.AddMinutes ((double)duration);
			}

			if (timerBanner != null) {

				timerBanner.gameObject.SetActive (true);
				timerBanner.onRender = OnRenderCallBackColor;

				if (metaData != null && metaData.ContainsKey ("color")) {
					string textureColorString = (metaData ["color"] as string).Replace ("#", string.Empty);
					int colorVal = int.Parse (textureColorString, System.Globalization.NumberStyles.HexNumber);

					byte r, g, b;                        
					r = (byte)((colorVal >> 16) & 0xFF);   // Extract the RR (red) byte                   
					g = (byte)((colorVal >> 8) & 0xFF);   // Extract the GG (green) byte                       
					b = (byte)(colorVal & 0xFF);            // Extract the BB (blue) byte
					timerBanner.color = new Color32 (r, g, b, 255);
				}
			}
			timerState = TimerState.NOT_READY;
			CheckSaleState ();
		}

		/// <summary>
		///  The MonoBehaviour update calls CheckSaleState each frame. 
		/// </summary>
		void Update ()
		{
			CheckSaleState ();
		}

		/// <summary>
		///  Check sale state method functionality <see cref="CheckSaleState" />. 
		/// </summary>
		private void CheckSaleState ()
		{
			if( timerState == TimerState.UNINITIALIZED || timerState == TimerState.INITIALIZED)
			{
				return;
			}

			DateTime utcNow;

			var server = BlackcombOnlineManager.Instance.Client.ServerDateTimeProvider.ProjectedServerTime;
			utcNow = server == null ? DateTime.UtcNow : (DateTime)server;

			countdownTillExpired = saleEndTime.Subtract (utcNow);
			timeTillStart = saleStartTime.Subtract (utcNow);

			if (utcNow < saleStartTime && timerState != TimerState.AVAILABLE) 
			{ 
				timerState = TimerState.NOT_READY;
				SetButtonsState (false, true);
				StandbyStateTile ();

				if (onTimerStandby != null) {
					onTimerStandby ();
				}
			} else if (utcNow > saleEndTime && timerState != TimerState.EXPIRED) 
			{
				timerState = TimerState.EXPIRED;
				SetButtonsState (false, false);
				ExpiredStateTile ();

				if (onTimerExpired != null) {
					onTimerExpired ();
				}
			} else if( timerState != TimerState.AVAILABLE && utcNow <= saleEndTime && utcNow >= saleStartTime)
			{
				timerState = TimerState.AVAILABLE;
				SetButtonsState (true, true);
				ReadyStateTile ();

				if (onTimerReady != null) {
					onTimerReady ();
				}
			}

			if (timerState == TimerState.AVAILABLE) {
				if (countdownTillExpired.TotalHours > hoursToShowUpdatingTimer) {
					activeTimer.text = LocManager.Instance.GetSubstitutedLocString( "TIMER_DAYS", new string[] { "NUMBER" }, new object[] { countdownTillExpired.Days }, true);
				} else {
					activeTimer.text = string.Format ("{0:00}:{1:00}:{2:00}", Math.Floor (countdownTillExpired.TotalHours), countdownTillExpired.Minutes, countdownTillExpired.Seconds);
				}
			} else if (timerState == TimerState.NOT_READY) {
				if (timeTillStart.TotalHours > hoursToShowUpdatingTimer) {
					activeTimer.text = string.Format ("{0} Days!", timeTillStart.Days);
				} else {
					activeTimer.text = string.Format ("{0:00}:{1:00}:{2:00}", Math.Floor (timeTillStart.TotalHours), timeTillStart.Minutes, timeTillStart.Seconds);
				}
			}
		}

		/// <summary>
		///  Button state method functionality <see cref="SetButtonsState" />. 
		/// </summary>
		/// <param name="purchaseButtonState"> the purchase button state.</param>
		/// <param name="moreInfoButtonState"> the more info button state.</param>
		private void SetButtonsState(bool purchaseButtonState, bool moreInfoButtonState)
		{
			if ( buyButton != null ) {
				buyButton.enabled = purchaseButtonState;
			}
			if (buyButtonBackground != null) {
				buyButtonBackground.enabled = purchaseButtonState;
			}
			if( moreInfoButton != null ) {
				moreInfoButton.enabled = moreInfoButtonState;
			}
		}

		/// <summary>
		///  Tile state method functionality <see cref="StandbyStateTile" />. 
		/// </summary>
		private void StandbyStateTile()
		{
			if (timerBannerLabel != null && activeTimer != null)
			{
				timerBannerLabel.text = LocManager.Instance.GetLocString ("GENERIC_COMING_SOON").ToUpper();
				activeTimer.text = string.Empty;
				if ( activeTimerStateLabel != null )
				{
					activeTimerStateLabel.text = LocManager.Instance.GetLocString("TIMER_LABEL_COMINGSOON").ToUpper();
				}
			}
		}

		/// <summary>
		///  Ready state method functionality <see cref="ReadyStateTile" />. 
		/// </summary>
		private void ReadyStateTile()
		{
			if (timerBannerLabel != null)
			{
				timerBannerLabel.text = LocManager.Instance.GetLocString ("GENERIC_LIMITED_TIME").ToUpper();
				if ( activeTimerStateLabel != null )
				{
					activeTimerStateLabel.text = LocManager.Instance.GetLocString("TIMER_LABEL_AVAILABLE").ToUpper();
				}
			}
		}

		/// <summary>
		///  Expired state method functionality <see cref="ExpiredStateTile" />. 
		/// </summary>
		private void ExpiredStateTile()
		{
			if (timerBannerLabel != null && activeTimer != null)
			{
				timerBannerLabel.text = LocManager.Instance.GetLocString ("GENERIC_EXPIRED").ToUpper();
				activeTimer.text = "00:00:00";
				if ( activeTimerStateLabel != null )
				{
					activeTimerStateLabel.text = LocManager.Instance.GetLocString("TIMER_LABEL_EXPIRED").ToUpper();
				}
			}

			UIWidget[] widgets = GetComponentsInChildren<UIWidget> ();
			foreach (var item in widgets)
			{
				ConvertToGreyscale (item);
			}
		}

		/// <summary>
		///  Convert to Greyscale method functionality <see cref="ConvertToGreyscale" />. 
		/// </summary>
		/// <param name="widget"> the image <see cref="UIWidget"/>.</param>
		void ConvertToGreyscale(UIWidget widget)
		{
			float alpha = widget.alpha;
			float avgGrayValue = widget.color.grayscale;
			UnityEngine.Color grey = new UnityEngine.Color (avgGrayValue, avgGrayValue, avgGrayValue, alpha);
			widget.color = grey;

			UITexture widgetTexture = widget as UITexture;
			if (widgetTexture != null) {

				widget.shader = desaturatedShader;
				widget.MarkAsChanged ();
				widget.onRender = OnRenderCallbackGreyscale; 
			}

		}

		/// <summary>
		///  Create the callback on render method functionality <see cref="OnRenderCallbackGreyscale" />. 
		/// </summary>
		/// <param name="textureMaterial"> the material of the image.</param>
		void OnRenderCallbackGreyscale(Material textureMaterial)
		{
			textureMaterial.SetFloat ("_isColor", 0f);
		}

		/// <summary>
		///  Create the callback on render method functionality <see cref="OnRenderCallBackColor" />. 
		/// </summary>
		/// <param name="textureMaterial"> the material of the image.</param>
		void OnRenderCallBackColor(Material textureMaterial)
		{
			textureMaterial.SetFloat ("_isColor", 1f);
		}

		/// <summary>
		///  Pre-calculation method functionality <see cref="PreCalculateSaleState" />. 
		/// </summary>
		/// <param name="metaData"> reward item.</param>
		/// <returns> metaData we have data to pre-calculation.</returns> 
		public string PreCalculateSaleState(Dictionary<string, object> metaData)
		{
			if (metaData == null)
				return string.Empty;
			
			DateTime saleStart = Convert.ToDateTime (metaData ["start"]);

			DateTime saleEnd = saleStart.AddMinutes (Convert.ToInt32 (metaData ["durationMinutes"]));

			if (DateTime.UtcNow < saleStart)
				return "standby";
			else if (DateTime.UtcNow > saleEnd)
				return "expired";
			else
				return "available";
		}

		/// <summary>
		///  Hide Timer and button method functionality <see cref="HideTimer" />. 
		/// </summary>
		public void HideTimer()
		{ 
			if (timerBanner != null) {
				timerBanner.gameObject.SetActive (false);
			}
		}

		/// <summary>
		///  Show Timer and button  method functionality <see cref="ShowTimer" />. 
		/// </summary>
		public void ShowTimer()
		{
			if (timerBanner != null) {
				timerBanner.gameObject.SetActive (true);
			}
		}

		/// <summary>
		///  disable Timer method functionality <see cref="DisableTimer" />. 
		/// </summary>
		public void DisableTimer()
		{ 
			timerState = TimerState.UNINITIALIZED;
		}
	}
}
