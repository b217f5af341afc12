// Stand-in for the game's server: the one player's state that its answers are made from.
using System;
using System.Collections;
using System.Collections.Generic;

namespace StandInServer
{
	public class PlayerState
	{
		public const long ServerBuildNumber = 1;
		public const string ServerVersion = "1";

		// A new player's first items: item definition id and quantity. The definitions themselves come with the
		// game's tuning data, which the client reads from its own resources.
		public static readonly long[][] StarterItems = { new long[] { 1, 1 } };

		private static long nextUserId = 1000;

		public string UserId;
		public string SessionToken;
		public string AccountSecret;

		public long Level = 1;
		public int Experience;
		public string Progress = string.Empty;
		public readonly List<long[]> Items = new List<long[]>();

		public void Login()
		{
			if (UserId == null)
			{
				UserId = (nextUserId++).ToString();
				AccountSecret = Guid.NewGuid().ToString("N");
				long instanceId = 1;
				foreach (long[] item in StarterItems)
				{
					Items.Add(new long[] { instanceId++, item[0], item[1] });
				}
			}
			SessionToken = Guid.NewGuid().ToString("N");
		}

		// The answer of a route with no handler of its own: the response as made from the request.
		public object Apply(Route route, object request, object response)
		{
			return response;
		}

		// /blackcombStart: the player, inventory, quests, daily rewards and team decks, and no finished matches.
		public object Start(Route route, object request, object response)
		{
			object player = Dtos.Get(response, "player");
			Dtos.Set(player, "level", Level);
			Dtos.Set(player, "experience", Experience);
			Dtos.Set(player, "progress", Progress);
			Dtos.Set(player, "meta", "{}");

			object itemTx = Dtos.Get(response, "startItemTxResponse");
			Type instanceArray = Dtos.TypeOf(itemTx, "userItemInstances");
			if (instanceArray != null)
			{
				Array instances = Array.CreateInstance(instanceArray.GetElementType(), Items.Count);
				for (int i = 0; i < Items.Count; i++)
				{
					object instance = Dtos.Make(instanceArray.GetElementType(), null);
					Dtos.Set(instance, "id", Items[i][0]);
					Dtos.Set(instance, "itemDef_id", Items[i][1]);
					Dtos.Set(instance, "quantity", Items[i][2]);
					Dtos.Set(instance, "level", 1);
					Dtos.Set(instance, "user_id", UserId);
					Dtos.Set(instance, "createdOn", DateTime.UtcNow);
					instances.SetValue(instance, i);
				}
				Dtos.Set(itemTx, "userItemInstances", instances);
			}
			Dtos.Set(itemTx, "serverTime", DateTime.UtcNow);

			object decks = Dtos.Get(response, "teamDecksResponse");
			IDictionary byMode = Dtos.Get(decks, "teamDecksByGameplayMode") as IDictionary;
			IDictionary tabs = Dtos.Get(decks, "defaultTabsByGameplayMode") as IDictionary;
			Type deckArray = Dtos.TypeOf(decks, "teamDecksByGameplayMode") != null ? Dtos.TypeOf(decks, "teamDecksByGameplayMode").GetGenericArguments()[1] : null;
			if (byMode != null && tabs != null && deckArray != null)
			{
				Array deckList = Array.CreateInstance(deckArray.GetElementType(), 1);
				object deck = Dtos.Make(deckArray.GetElementType(), null);
				if (Items.Count > 0)
				{
					Dtos.Set(deck, "e1", Items[0][0]);
				}
				deckList.SetValue(deck, 0);
				byMode["PVE"] = deckList;
				tabs["PVE"] = 0;
			}
			return response;
		}
	}
}
