/*
 * Holds the result of a loot evaluation: a status and error text, running totals for resources and
 * PvP currencies, and a list of individual item rewards. The constructor pre-creates each resource
 * Item with its type so the evaluator can add to it directly, while item and fixed rewards are
 * appended to Items. Quantity combines default and alternative amounts, and Equals compares
 * status, error text and items.
 */
using Lornetro;
using System;
using System.Collections.Generic;
using System.Text;

namespace blackcomb.common.services.loot
{

	/// <summary>
	/// Response class returned from the Lootable Evaluation system. 
	/// This returns either success or the reason why the tables could not be evaluated.  It also contains all of the possible loot items reward cache.
	/// </summary>
	public partial class LootTableEvaluatorOutput : IEquatable<LootTableEvaluatorOutput>
	{
        //constructor
        public LootTableEvaluatorOutput()
        {
            // Created empty so callers can append without a null check; an output with no rewards
            // reports "Number of Items: 0".
            Items = new List<Item>();

            // These totals are non-null after construction, which AwardResourceValue and ToString
            // rely on; setting one to null through its setter would make both throw.
            XP = new Item() { Type = SimLootType.XP };
            PlayerXP = new Item() { Type = SimLootType.PlayerXP };
            Gold = new Item() { Type = SimLootType.Gold };
            Premium = new Item() { Type = SimLootType.Premium };
            Stamina = new Item() { Type = SimLootType.Stamina };
            Social = new Item() { Type = SimLootType.Social };

            APVPCoin = new Item() { Type = SimLootType.AsyncPVPCoin };
            APVPTicket = new Item() { Type = SimLootType.AsyncPVPTicket };
        }

        /// <summary>
        /// Set by the evaluator together with Result when an error is recorded; it stays null
        /// otherwise, so Equals uses string.Equals, which handles nulls.
        /// </summary>
        public string ErrorString { get; set; }


        #region XPandGold

        public Item XP { get; set; }

        public Item PlayerXP { get; set; }

        public Item Gold { get; set; }

        public Item Stamina { get; set; }

        public Item Premium { get; set; }

        public Item Social { get; set; }

        #endregion XPandGold


        public List<Item> Items { get; set; }


        #region pvpRewards

        public Item APVPCoin { get; set; }

        public Item APVPTicket { get; set; }

        #endregion pvpRewards


        /// <summary>
        /// Lists the resource totals in a fixed order, then the item count and each item indented
        /// by a tab; Result and ErrorString are not included.
        /// </summary>
        public override string ToString()
        {
            StringBuilder builder = new StringBuilder();

            builder.AppendLine(XP.ToString());
            builder.AppendLine(PlayerXP.ToString());
            builder.AppendLine(Gold.ToString());
            builder.AppendLine(Premium.ToString());
            builder.AppendLine(Stamina.ToString());
            builder.AppendLine(Social.ToString());

            builder.AppendLine(APVPCoin.ToString());
            builder.AppendLine(APVPTicket.ToString());

            builder.AppendLine("Number of Items: " + Items.Count);
            
            foreach (var item in Items)
            {
                builder.AppendLine("\t" + item.ToString());
            }

            return builder.ToString();
        }
        

        /// <summary>
        /// Compares Result, ErrorString and the Items list entry by entry through CompareItems.
        /// </summary>
        public bool Equals(LootTableEvaluatorOutput clientSide)
        {
            return Result == clientSide.Result && string.Equals(ErrorString, clientSide.ErrorString)
                   && CompareItems(Items, clientSide.Items);
        }

        /// <summary>
        /// Compares entries pairwise by index, so the same rewards in another order differ, and b
        /// must not be longer than a.
        /// </summary>
        private static bool CompareItems(List<Item> a, List<Item> b)
        {
            bool result = false;

            if (b.Count <= a.Count)
            {
                for (int i = 0; i < b.Count; i++)
                {
                    if (!CompareItem(a[i], b[i]))
                    {
                        return false;
                    }
                }
                result = true;
            }

            return result;
        }

        /// <summary>
        /// Compares the summed Quantity, so 2 default plus 1 alternative matches 3 default plus 0
        /// alternative.
        /// </summary>
        private static bool CompareItem(Item a, Item b)
        {
            return a.Type == b.Type && a.Quantity == b.Quantity && a.ReferenceID == b.ReferenceID;
        }

        public partial class Item
        {
            public Item()
            {
            }


            /// <summary>
            /// The qty, before accounting for bonuses
            /// </summary>
            public long DefaultQuantity { get; set; }


            /// <summary>
            /// e.g. cube bonus
            /// </summary>
            public long AlternativeQuantity { get; set; }


            /// <summary>
            /// The total number of this item that should be granted
            /// </summary>
            public long Quantity
            {
                // Derived, not stored: DefaultQuantity 5 and AlternativeQuantity 2 give 7.
                get { return DefaultQuantity + AlternativeQuantity; }
            }


            /// <summary>
            /// For item rewards this is the definition id taken from the loot edge; fixed rewards
            /// get fixed ids set by the evaluator.
            /// </summary>
            public long ReferenceID { get; set; }


            /// <summary>
            /// Formats by type; a type not listed falls back to the object's default text, which is
            /// the full type name.
            /// </summary>
            public override string ToString()
            {
                switch (Type)
                {
                    case SimLootType.Character:
                    case SimLootType.Rune:
                    case SimLootType.Soul:
                    case SimLootType.Talisman:
                    case SimLootType.Echo:
                    case SimLootType.Key:
                    case SimLootType.Fragment:
                        return string.Format("{0} instances of {1} with ID:{2}", Quantity, Type, ReferenceID);
                    case SimLootType.XP:
                    case SimLootType.Gold:
                    case SimLootType.PlayerXP:
                    case SimLootType.Premium:
                    case SimLootType.Stamina:
                    case SimLootType.Social:
                        return string.Format("{0} of {2} ({1} after bonuses)", Quantity, AlternativeQuantity, Type);
                    case SimLootType.StoryItemBookOfSouls:
                        return "Quest Reward: BOOK OF SOULS";
                    case SimLootType.StoryItemTemporalShardFuture:
                        return "Quest Reward: TEMPORAL SHARD (FUTURE)";
                    case SimLootType.StoryItemTemporalShardPast:
                        return "Quest Reward: TEMPORAL SHARD (PAST)";
                    case SimLootType.ProgressionItemSecretLocation:
                        return "Quest Reward: PROGRESSION ITEM (SECRET LOCATION)";
                    case SimLootType.Modifier:
                        return "LootTable now references trooper instead of item";
                    case SimLootType.NullItem:
                        return "No reward";
                }

                return base.ToString();
            }
        }
	}
}
