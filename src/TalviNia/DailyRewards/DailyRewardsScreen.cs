/*
 * Runs a wheel-spin daily-reward screen with streak and friend bonuses. InitDailyRewards must come
 * first: it stores the clients, reads the login streak, fills the wheel wedges from the reward
 * table for that streak and version, and sets the streak bonus. The spin button starts the wheel,
 * fade and panel tweens. FacebookConnectCheck fills the friend labels and enables spinning, and
 * DisplayPrizeAmount shows the wheel prize and total, then closes after TIME_TILL_CLOSE. The total
 * sums friendBonus, daysReturnedBonus and winnings, each set by its own label method and left at 0
 * when not set. Escape, the close button and auto-close all use OnCloseButtonClick.
 */
using System.Collections;
using System.Collections.Generic;
using TalviNia.Tags;
using UnityEngine;
using online.client;
using online.client.services.dailyrewards;
using online.client.services.itemtx;
using online.common.services.dailyrewards;
using online.common.services.itemtx;
using online.common.services.rewardtable;

namespace TalviNia.DailyRewards
{
    public class DailyRewardsScreen : RagTagScreen, IDailyRewardsScreen
    {

        #region Unity components

        [RagTag("Facebook Connect Button")]
        private GameObject facebookConnectButton;

        [RagTag("Prize Display")]
        private GameObject prizeDisplay;

        [RagTag("Friend Panel")]
        private TweenPosition friendPanelPosition;

        [RagTag("Spin Button")]
        private TweenAlpha spinButtonAlpha;

        [RagTag("Wheel")]
        private TweenRotation wheel;

        [RagTag("Spin Button")]
        private DailyRewardsSpinButton spinButton;

        /// <summary>
        /// A public field rather than a RagTag lookup; the Facebook connect click shows it.
        /// </summary>
        public GameObject modalPanel;

        #endregion

        #region constant variables

        private const float TIME_TILL_CLOSE = 3.0f;
        /// <summary>
        /// One multiplier for both bonuses: a 3-day streak gives 3000 and 5 friends give 5000.
        /// </summary>
        private const int BONUS_AMOUNT = 1000;

        #endregion

        #region instance variables

        private int friendCount;
        private int friendBonus;

        private int daysReturned;
        private int daysReturnedBonus;

        /// <summary>
        /// Quantity of the winning reward-table entry; stays 0 when no winning entry id is cached.
        /// </summary>
        private int winnings;

        /// <summary>
        /// Login streak copied from the cache; it is the sequence key for both reward-table
        /// lookups.
        /// </summary>
        private int sequenceLength;

        private int drFriendBonusVersion;

        private DailyRewardsClient dailyRewardsClient;
        private ItemTxClient itemTxClient;

        /// <summary>
        /// Filled in array order, cycling through the reward-table entries.
        /// </summary>
        public DailyRewardsWheelWedge[] nonWinningWedges;
        public DailyRewardsWheelWedge winningWedge;

        #endregion

        #region Label

        [RagTag("Number of Friends")]
        private UILabel friendCountLabel;

        [RagTag("Friend Bonus")]
        private UILabel friendBonusLabel;

        [RagTag("Days Returned")]
        private UILabel dayCountLabel;

        [RagTag("Return Bonus")]
        private UILabel dayBonusLabel;

        [RagTag("Spin Prize Panel")]
        private UILabel spinPanelPrizeLabel;

        [RagTag("Total Prize Label")]
        private UILabel totalPrizeLabel;

        #endregion

        #region instance methods

        public void InitDailyRewards(DailyRewardsClient dailyRewardsClient, ItemTxClient itemTxClient, int dailyRewardsVersion, int drFriendBonusVersion)
        {
            this.dailyRewardsClient = dailyRewardsClient;
            this.itemTxClient = itemTxClient;

            // The connect button shows only while the account isn't linked with Facebook.
            facebookConnectButton.SetActive(!GameAccountManager.Instance.IsLinkedWithWrapper(BentoSocial.WrapperType.Facebook));

            sequenceLength = dailyRewardsClient.cache.UserState.loginSequence;

            // Both label setters read sequenceLength, so it is assigned before they run.
            SetWheelWedgeLabels(dailyRewardsVersion);
            SetStreakPanelLabels(dailyRewardsVersion);
            // Kept for FacebookConnectCheck, which builds the friend labels later.
            this.drFriendBonusVersion = drFriendBonusVersion;
        }

        public void Update()
        {
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                OnCloseButtonClick();
            }
        }

        #region Button Callbacks

        [RagTagButton("Close Button")]
        public void OnCloseButtonClick()
        {
            // Pops and then destroys this instance, so a closed screen is never reused.
            ScreenManager.Instance.PopScreen();
            ScreenManager.Instance.DestroyScreen(this);
        }


        [RagTagButton("Spin Button")]
        public void OnSpinButtonClick()
        {
            spinButtonAlpha.PlayForward();
            wheel.PlayForward();
            friendPanelPosition.PlayReverse();
            facebookConnectButton.SetActive(false);
        }

        [RagTagButton("Facebook Connect Button")]
        public void OnFacebookButtonClick()
        {
            friendPanelPosition.PlayReverse();
            facebookConnectButton.SetActive(false);
            modalPanel.SetActive(true);
        }

        #endregion
      
        public void FacebookConnectCheck()
        {
            bool isFacebookAccountConnected = GameAccountManager.Instance.IsLinkedWithWrapper(BentoSocial.WrapperType.Facebook);
            if (!isFacebookAccountConnected)
            {
                // For an unlinked account both labels show a red NA and friendCount drops to 0,
                // while friendBonus keeps its current value.
                friendBonusLabel.text = "NA";
                friendBonusLabel.color = Color.red;
                friendCountLabel.text = "NA";
                friendCountLabel.color = Color.red;
                friendCount = 0;
                friendPanelPosition.PlayForward();
            }
            else
            {
                SetFriendPanelLabels(drFriendBonusVersion);
            }
            // Spinning is enabled whether or not the account is linked.
            spinButton.EnableSpinButton();

        }

        public void DisplayPrizeAmount()
        {
            SetPrizePanelLabel();
            SetGrandTotalLabel();

            prizeDisplay.SetActive(true);
            // The screen closes itself after TIME_TILL_CLOSE seconds through the same close path
            // as the button.
            StartCoroutine(AutoClose(TIME_TILL_CLOSE));
        }

        IEnumerator AutoClose(float secondsDelay)
        {
            yield return new WaitForSeconds(secondsDelay);
            OnCloseButtonClick();
        }

        #region labels

        private void SetWheelWedgeLabels(int dailyrewardsversion)
        {
            // If there is no sequence entry, no reward table id or no cached table, the method
            // returns early: wedges keep their current rewards and winnings stays 0.
            DRSequenceDTO drSequence = dailyRewardsClient.cache.GetDrSequenceDto(sequenceLength, dailyrewardsversion);
            var rewardTableId = drSequence != null ? drSequence.rewardTable_id : null;
            List<RewardTableEntryDTO> rewardTableEntries;
            if (!rewardTableId.HasValue || !dailyRewardsClient.cache.rewardTableEntriesByTable.TryGetValue(rewardTableId.Value, out rewardTableEntries))
            {
                return;
            }
            for (var i = 0; i < nonWinningWedges.Length; i++)
            {
                // The modulo reuses entries when wedges outnumber them: 6 wedges over 4 entries
                // use entries 0, 1, 2, 3, 0, 1.
                var rewardIndex = i % rewardTableEntries.Count;
                nonWinningWedges[i].SetReward(rewardTableEntries[rewardIndex], itemTxClient.GetItemDef(rewardTableEntries[rewardIndex].itemDef_id));
            }

            var drRewardTableEntryId = dailyRewardsClient.cache.DrRewardTableEntryId;
            if (!drRewardTableEntryId.HasValue)
            {
                return;
            }
            // The winning wedge shows the entry whose id matches the cache's DrRewardTableEntryId.
            var winner = rewardTableEntries.Find(x => x.id == drRewardTableEntryId.Value);
            winningWedge.SetReward(winner, itemTxClient.GetItemDef(winner.itemDef_id));
            winnings = winner.quantity;
        }

        private void SetStreakPanelLabels(int dailyRewardsversion)
        {
            daysReturned = sequenceLength;
            dayCountLabel.text = daysReturned.ToString();
            DRSequenceDTO drSequence = dailyRewardsClient.cache.GetDrSequenceDto(sequenceLength, dailyRewardsversion);
            // A streak bonus is only given when the sequence entry has a reward item tx; otherwise
            // daysReturnedBonus stays 0 and its label is untouched.
            if (!(drSequence != null && drSequence.reward_itemTx_id != null))
            {
                return;
            }
            daysReturnedBonus = daysReturned * BONUS_AMOUNT;
            dayBonusLabel.text = daysReturnedBonus.ToString();
        }

        private void SetFriendPanelLabels(int drFriendBonusVersion)
        {
            friendCount = GameAccountManager.Instance.FriendsList.Count;
            friendCountLabel.text = friendCount.ToString();
            long? itemTxId = null;
            foreach (DRFriendBonusDTO friendBonusDto in dailyRewardsClient.cache.GetFriendBonusesForVersion(drFriendBonusVersion))
            {
                // The first bonus whose inclusive range holds friendCount wins: 7 friends against
                // ranges 0–5 and 6–10 picks the second.
                if (friendCount > friendBonusDto.maxFriends || friendCount < friendBonusDto.minFriends)
                {
                    continue;
                }
                itemTxId = friendBonusDto.itemTx_id;
                break;
            }
            if (itemTxId != null)
            {
                // The amount is friendCount times BONUS_AMOUNT; the matched itemTx_id is only used
                // to decide whether a bonus applies.
                friendBonus = friendCount * BONUS_AMOUNT;
                friendBonusLabel.text = friendBonus.ToString();
            }
            else
            {
                // No range matched: the label shows a black NA and friendBonus keeps its current
                // value.
                friendBonusLabel.text = "NA";
                friendBonusLabel.color = Color.black;
            }
        }

        private void SetPrizePanelLabel()
        {
            spinPanelPrizeLabel.text = winnings.ToString();
        }

        private void SetGrandTotalLabel()
        {
            // For example 5000 friend bonus + 3000 streak bonus + 250 wheel prize shows 8250.
            totalPrizeLabel.text = (friendBonus + daysReturnedBonus + winnings).ToString();
        }

        #endregion

        #region upgrade methods

        private ItemTxDTO GetItemTxDTO(long txId)
        {
            var cache = GetTxCache();
            // List.Find returns the first tx with this id, or null when none matches.
            ItemTxDTO itemTxdto = cache.itemTxs.Find(x => x.id == txId);
            return itemTxdto;
        }

        private ItemTxCache GetTxCache()
        {
            return itemTxClient.GetItemTxs();
        }

        public void Collect()
        {
        }


        public void RepairStreakByItemTx()
        {
        }

        public void RepairStreakByWatchAd()
        {
        }

        public void WatchAdForBonus()
        {
        }

        #endregion

        #endregion

    }

}
