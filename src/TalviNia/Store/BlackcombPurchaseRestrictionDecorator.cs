/*
 * Greys out a store item and disables its buttons once its purchases this period have reached the
 * per-period maximum, and shows a countdown to the next reset. Decorate caches the PurchaseItem
 * from the metadata and, for restricted items, loads the shared default shader and runs
 * CheckSaleState. Update then repeats CheckSaleState every frame, so the timer text is refreshed
 * and the item returns to the available state once the countdown ends. SetRestrictedState sets the
 * banner tween, desaturation, button state, restrictionState, the timer text and the start/end
 * callbacks, and it calls itself once when the countdown has already run out.
 */
using System;
using System.Collections.Generic;
using TalviNia.Tags;
using online.common.services.photon;
using JsonFx;
using UnityEngine;

namespace TalviNia.Store {

	/// <summary>
	/// Decorates store buttons with purchase item information on-line
	/// </summary>
	public class BlackcombPurchaseRestrictionDecorator : UIDecorator {
        
        /// <summary>
        /// restrictionState holds one of these two values; its initial null counts as neither,
        /// which is why the first restricted check is not animated.
        /// </summary>
        public class ItemAvailabilityState {
            public static string RESTRICTED = AuthenticatePhotonClientResponse.ITEM_RESTRICTED;
            public static string AVAILABLE = AuthenticatePhotonClientResponse.ITEM_AVAILABLE;
        }
        /// <summary>
        /// This tag is also used by moreInfoButton below; moreInfoBtn follows the purchase-button
        /// flag and moreInfoButton follows its own flag in SetButtonsState.
        /// </summary>
        [RagTag("More Info Button")]
        UIButton moreInfoBtn;

        [RagTag("Buy Button")]
        UIButton buyButton;
        
        [RagTag("Background Button")]
        UIButton buyButtonBackground;

        [RagTag("More Info Button")]
        UIButton moreInfoButton;

        [RagTag("Custom Badge")]
        GameObject customBadge;

        [RagTag("Restriction Banner")]
        TweenAlpha restrictionTweener;

        [RagTag("Restriction Active Timer")]
        UILabel activeTimer;

        [RagTag("VFX Items")]
        GameObject visualFX;
        
        [RagTag("ItemInfo")]
        GameObject itemInfo;

        /// <summary>
        /// GREYED_LABEL is applied to labels while the item is desaturated; WHITE_LABEL is the
        /// fallback value when a label's cached color is looked up.
        /// </summary>
        private Color GREYED_LABEL = new Color(120f, 120f, 120f, 0.9f);
        private Color WHITE_LABEL = new Color(225f, 225f, 225f, 1f);

        /// <summary>
        /// Keyed by widget name, so labels sharing a name share one cached color.
        /// </summary>
        private Dictionary<string,Color> originalLabelColors = new Dictionary<string, Color>();
        
        /// <summary>
        /// Metadata key for the PurchaseItem; Decorate returns early when the key is absent.
        /// </summary>
        private const string PURCHASE_ITEM = "purchaseItem";
        
        /// <summary>
        /// How many hours to show the updating timer (format: HH:MM:SS)
        /// When T-minus Hours exceed this value
        /// Timer will switch to countdown (format: D days, HH:MM:SS)
        /// </summary>
        public int hoursToShowUpdatingTimer;
        
		//
		// global static shader
		//
		static Shader defaultShader = null;

        /// <summary>
        /// restrictionEndTime is recomputed on every restricted evaluation, and
        /// countdownTilAvailable is the time from the server's now to that end time.
        /// </summary>
        private DateTime restrictionEndTime;
        private TimeSpan countdownTilAvailable;
        private PurchaseItem purchaseItem;
        private bool hasCustomBadge;
        /// <summary>
        /// When useTestTimer is set, the end time becomes ten seconds after testTime, which is
        /// fixed at the first restricted evaluation so the countdown can run down to zero.
        /// </summary>
        public static bool useTestTimer = false;
        private DateTime? testTime = null;

        /// <summary>
        /// Both callbacks fire on every SetRestrictedState call for their state, which from Update
        /// means every frame.
        /// </summary>
        public Action onRestrictionTimerStart = null;
        public Action onRestrictionTimerEnd = null;
        
        [HideInInspector]
        public string restrictionState;

        public Shader desaturatedShader;
        
        /// <summary>
        /// Returns both statics to their defaults; defaultShader is reloaded on the next restricted
        /// Decorate.
        /// </summary>
        public static void ResetStaticVariables() {
            defaultShader = null;
            useTestTimer = false;
        }

		public override void Decorate(Dictionary<string, object> metaData) {

            if (!metaData.ContainsKey(PURCHASE_ITEM))
            {
                return;
            }

            purchaseItem = ((PurchaseItem)metaData[PURCHASE_ITEM]);
            // Only the key's presence matters here; later, in Desaturate, it decides whether
            // customBadge is toggled.
            hasCustomBadge = metaData.ContainsKey(AuthenticatePhotonClientResponse.BUNDLE_VIEW_BUTTON_IS_RECTANGLE);

            // Unrestricted items return before the shader load and the first state check; after
            // that, Update still evaluates them every frame.
            if(!purchaseItem.PurchaseIsRestricted())
            {
                return;
            }

            // Loaded at most once while the static is non-null, and shared by all instances.
            defaultShader = defaultShader ?? Resources.Load<Shader>
            ("Assets/Content/UI/Meshes/Shaders/Transparent_Colored_Sprite.shader");

            CheckSaleState();
        }


		/// <summary>
		/// Clears the shared default shader when this instance is destroyed.
		/// </summary>
		void OnDestroy() {
            // This runs when any single instance is destroyed, so the other live instances see the
            // shader cleared as well.
            defaultShader = null;
		}

        /////////////////////////////
        //
        // Perform customized UI restriction updates on this item
        //
        /////////////////////////////
        void RestrictPurchaseItem()
        {
            SetRestrictedState(restricted: true, animated: true);
        }

        private void Update()
        {
            CheckSaleState();
        }

        private void CheckSaleState()
        {
            // A missing item or restriction, or a LIMITLESS period, always counts as available.
            if(purchaseItem == null || purchaseItem.purchaseRestriction == null || purchaseItem.purchaseRestriction.RestrictionPeriod == AuthenticatePhotonClientResponse.LIMITLESS)
            {
                SetRestrictedState(restricted: false);
                return;
            }

            // Below the maximum the item is available; for example, 2 of 3 purchases leaves it
            // purchasable.
            if(purchaseItem.purchaseRestriction.PurchasesThisPeriod < purchaseItem.purchaseRestriction.MaxPurchasesPerPeriod)
            {
                SetRestrictedState(restricted: false);
                return;
            }

            // When the limit is reached while the item was shown as available, the change to
            // restricted is animated; for example, 3 of 3 with restrictionState AVAILABLE plays
            // the banner tween.
            if(purchaseItem.purchaseRestriction.PurchasesThisPeriod >= purchaseItem.purchaseRestriction.MaxPurchasesPerPeriod && restrictionState == ItemAvailabilityState.AVAILABLE)
            {
                SetRestrictedState(restricted: true, animated: true);
                return;
            }

            // In every other case at or over the limit, including the first check when
            // restrictionState is still null, the restricted visuals are set directly with no
            // animation.
            if(purchaseItem.purchaseRestriction.PurchasesThisPeriod >= purchaseItem.purchaseRestriction.MaxPurchasesPerPeriod)
            {
                SetRestrictedState(restricted: true, animated: false);
            }
        }

        private void SetRestrictedState(bool restricted, bool animated = false)
        {
            // Both button groups are enabled only while the item is available.
            SetButtonsState(!restricted, !restricted);

            if(restricted) //True state
            {
                if(animated)
                {
                    // The restricted look sits at the tween's from end: when animated it plays in
                    // reverse toward from, and otherwise the value jumps straight to from.
                    restrictionTweener.PlayReverse();
                }
                else
                {
                    restrictionTweener.value = restrictionTweener.from;
                }

                Desaturate(true);
                restrictionState = ItemAvailabilityState.RESTRICTED;

                if(visualFX != null)
                {
                    visualFX.SetActive(false);
                }

                // The server's projected time is used when it is available, and UTC now otherwise.
                var now = BlackcombOnlineManager.Instance.Client.ServerDateTimeProvider.ProjectedServerTime ??
                    DateTime.UtcNow;

                // A period value matching no case leaves restrictionEndTime at its previous value,
                // which is DateTime.MinValue before its first assignment, so the countdown below
                // is not positive.
                switch(purchaseItem.purchaseRestriction.RestrictionPeriod)
                {
                    case AuthenticatePhotonClientResponse.LIMITLESS:
                        return;
                    case AuthenticatePhotonClientResponse.MONTHLY:
                        // Monthly resets fall at 00:00 on day 1 of the following month; AddMonths
                        // handles the rollover into a new year.
                        restrictionEndTime = new DateTime(now.AddMonths(1).Year, now.AddMonths(1).Month, 1);
                        break;
                    case AuthenticatePhotonClientResponse.WEEKLY:
                        // Weekly resets fall at the next Sunday 00:00: from a Wednesday,
                        // StartOfWeek goes back three days to Sunday and adding seven reaches the
                        // coming Sunday.
                        restrictionEndTime = now.StartOfWeek(DayOfWeek.Sunday).AddDays(7);
                        break;
                    case AuthenticatePhotonClientResponse.DAILY:
                        // Daily resets fall at 00:00 of the next calendar day.
                        restrictionEndTime = new DateTime(now.AddDays(1).Year, now.AddDays(1).Month, now.AddDays(1).Day);
                        break;
                }

                if(useTestTimer)
                {
                    testTime = testTime ?? DateTime.Now;
                    restrictionEndTime = testTime.Value.AddSeconds(10);
                }

                countdownTilAvailable = restrictionEndTime.Subtract(now);
                
                // A countdown of zero or less switches the item back to available with animation
                // and skips the timer text.
                if(countdownTilAvailable <= new System.TimeSpan(0,0,0)) {
                    //Timer end the item should no longer be restricted
                    SetRestrictedState(false, true);
                    return;
                }

                // For example, with a threshold of 24 a remaining 36 hours shows the days text
                // with Days = 1, while with a threshold of 48 it shows 36 hours plus minutes and
                // seconds through the format string.
                if (countdownTilAvailable.TotalHours > hoursToShowUpdatingTimer) {
                    activeTimer.text = LocManager.Instance.GetSubstitutedLocString("HUD_STORE_RESTRICTED_TIMER_DAYS", new[] { AuthenticatePhotonClientResponse.DAYS }, new object[] { countdownTilAvailable.Days });
                } else {
                    // The floor of TotalHours is used instead of Hours, so time beyond one day
                    // still adds to the hour figure; for example, 26 hours shows as 26, not 2.
                    activeTimer.text = String.Format(AuthenticatePhotonClientResponse.HOURS_MINUTES_SECONDS, 
                                  Math.Floor(countdownTilAvailable.TotalHours),
                                  countdownTilAvailable.Minutes,
                                  countdownTilAvailable.Seconds);
                }

                if (onRestrictionTimerStart != null) {
                    onRestrictionTimerStart();
                }
                
                return;
            }
            
            //False state
            if(animated)
            {
                // The available look sits at the tween's to end, mirroring the restricted branch.
                restrictionTweener.PlayForward();
            }
            else
            {
                restrictionTweener.value = restrictionTweener.to;
            }

            Desaturate(false);
            restrictionState = ItemAvailabilityState.AVAILABLE;

            if (onRestrictionTimerEnd != null) {
                onRestrictionTimerEnd();
            }
        }

        /// <summary>
        /// Null buttons are skipped, so any of the four may be left unassigned.
        /// </summary>
        private void SetButtonsState(bool purchaseButtonState, bool moreInfoButtonState)
        {
            if (buyButton != null) {
                buyButton.enabled = purchaseButtonState;
            }

            if (moreInfoBtn != null) {
                moreInfoBtn.enabled = purchaseButtonState;
            }
            if (buyButtonBackground != null) {
                buyButtonBackground.enabled = purchaseButtonState;
            }

            if (moreInfoButton != null) {
                moreInfoButton.enabled = moreInfoButtonState;
            }
        }

        /// <summary>
        /// Utility method to make the item grayed out.
        /// </summary>
        /// <param name="shouldDesaturate"></param>
        public void Desaturate(bool shouldDesaturate = true)
        {
            // The search includes widgets on itemInfo itself and on all of its children, so
            // itemInfo must be assigned.
            var widgets = itemInfo.GetComponentsInChildren<UIWidget>();

            if(widgets == null)
            {
                return;
            }

            foreach(var widget in widgets)
            {
                if(widget is UILabel)
                {
                    //
                    // Update and Cache current label color
                    //
                    originalLabelColors[widget.name] = widget.color;

                    // The current color is cached before any change is made, on both the
                    // desaturate and the restore path.
                    if(shouldDesaturate)
                    {
                        widget.color = GREYED_LABEL;
                    }
                    else
                    {
                        //
                        // Cached state available?
                        //
                        Color color = WHITE_LABEL;
                        originalLabelColors.TryGetValue(widget.name, out color);
                        widget.color = color;
                    }
                }

                if (widget is UITexture)
                {
                    // The desaturated shader is applied only to enabled textures, and only when
                    // one is assigned; every other case resets the texture to the shared
                    // defaultShader.
                    if(widget.enabled && shouldDesaturate && desaturatedShader != null)
                    {
                        widget.shader = desaturatedShader;
                    }
                    else
                    {
                        widget.shader = defaultShader;
                    }
                }
            }
            // The badge is toggled only for items whose metadata carried the rectangle key, and it
            // is hidden while the item is greyed out.
            if (hasCustomBadge) {
                customBadge.SetActive(!shouldDesaturate);
            }
        }
    }

    public static class DateTimeExtensions {

        /// <summary>
        /// Returns midnight of the most recent day matching startOfWeek, or of dt's own day if it
        /// already matches.
        /// </summary>
        public static DateTime StartOfWeek(this DateTime dt, DayOfWeek startOfWeek) {
            // DayOfWeek values run from Sunday = 0 to Saturday = 6, so with a Monday start a
            // Sunday gives 0 - 1 = -1, which the wrap below turns into 6 days back.
            int diff = dt.DayOfWeek - startOfWeek;
            if (diff < 0) {
                diff += 7;
            }
            // .Date drops the time of day, so the result is always at 00:00.
            return dt.AddDays(-1 * diff).Date;
        }

    }
}
