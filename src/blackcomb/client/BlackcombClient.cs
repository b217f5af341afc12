/*
 * Builds and holds the full set of online service clients for one signed-in user, wiring each to
 * the shared request factory and to the other clients it depends on. The constructor is the only
 * place any client is created, and every property has a private setter assigned there once. The
 * order of construction matters: ItemTxClient, PlayerClient, InGameNotificationsClient and
 * ChallengesClient must exist before the clients that take them. The inventory and quest caches
 * are built from paths under pathToCache and tied to the authenticator's user ID as read during
 * construction.
 */
using common.x.systemex;
using online.client.bootstrap;
using online.client.cache;
using online.client.services.accounts;
using online.client.services.bulkgift;
using online.client.services.cms.imagelib;
using online.client.services.dailyrewards;
using online.client.services.deeplink;
using online.client.services.eventschedule;
using online.client.services.healthcheck;
using online.client.services.iap;
using online.client.services.invitation;
using online.client.services.itemtx;
using online.client.services.leaderboards;
using online.client.services.productkey;
using online.client.services.relation;
using online.client.services.social;
using online.common.bootstrap.errorreporting;

using blackcomb.client.services;
using blackcomb.client.services.asyncpvp;
using blackcomb.client.services.match;
using blackcomb.client.services.inventory;
using blackcomb.client.services.eventRewards;
using blackcomb.common.services.inspect;
using blackcomb.common.services.relation;

using offerPacks;
using blackcomb.client.services.challenges;
using blackcomb.client.services.cheats;

namespace blackcomb.client
{
	public class BlackcombClient
	{
		public BlackcombClient(RequestFactory requestFactory, IAtlasBuilderFactory atlasFactory, 
			string pathToCache, IExceptionReporter exceptionReporter, IScheduleProvider scheduleProvider)
		{
			ImageLibClient = new ImageLibClient(requestFactory, atlasFactory, pathToCache, exceptionReporter);
			// Both cache paths are computed before any ClientCache is built because each cache's
			// constructor takes the finished path. The inventory path is also kept in a public
			// property.
			InventoryCachePath = System.IO.Path.Combine(pathToCache, ClientCache.GetSerializationPathForDirectory("Inventory"));
			QuestCachePath = System.IO.Path.Combine(pathToCache, ClientCache.GetSerializationPathForDirectory("Quest"));
			// The main cache is bound to the user ID read from the authenticator at this moment,
			// so a later change on the authenticator does not reach it. AccountsClient,
			// ItemTxClient, DailyRewardsClient and ServicesClient share this one instance.
			ClientCache = new ClientCache(requestFactory.authenticator.userId, InventoryCachePath, exceptionReporter);

			AccountsClient = new AccountsClient(requestFactory, ClientCache);
			DateTimeProvider = new UtcDateTimeProvider();
			HealthcheckClient = new HealthCheckClient(AccountsClient, DateTimeProvider, requestFactory);
			// The health check client doubles as the server clock. The `as` cast yields null if
			// its concrete type does not implement IServerDateTimeProvider, and ScheduleClient,
			// QuestClient and RemoteInspectClient would then receive null.
			ServerDateTimeProvider = HealthcheckClient as IServerDateTimeProvider;
			SocialClient = new SocialClient(requestFactory);
			LeaderboardsClient = new LeaderboardsClient(requestFactory);
			IapClient = new IapClient(requestFactory);
			// This single ItemTxClient instance is handed to the ProductKey, DailyRewards,
			// BulkGift, InGameNotifications, Challenges, Inventory, APVP, Match and EventRewards
			// clients, so it has to be created before all of them.
			ItemTxClient = new ItemTxClient(requestFactory, ClientCache, null);
			ProductKeyClient = new ProductKeyClient(requestFactory, ItemTxClient);
			DailyRewardsClient = new DailyRewardsClient(requestFactory, ItemTxClient, IapClient, ClientCache);
			DeepLinkClient = new DeepLinkClient(requestFactory);
			ScheduleClient = new EventScheduleClient(requestFactory, DateTimeProvider, ServerDateTimeProvider, scheduleProvider);
			BulkGiftClient = new BulkGiftClient(requestFactory, ItemTxClient);
			PlayerClient = new BlackcombPlayerClient(requestFactory);
			InGameNotificationsClient = new BlackcombInGameNotificationsClient(ItemTxClient);
			ChallengesClient = new ChallengesClient(requestFactory, ItemTxClient, InGameNotificationsClient);
			InventoryClient = new BlackcombItemTxClient(requestFactory, ItemTxClient, PlayerClient, InGameNotificationsClient, ChallengesClient);
			// ChallengesClient and InventoryClient need each other, so ChallengesClient is built
			// first without it and the link is set here through the property. Anything
			// ChallengesClient does with InventoryClient before this line sees it unset.
			ChallengesClient.InventoryClient = InventoryClient;
			// This second cache is separate from ClientCache and holds quest data under
			// QuestCachePath. It is shared by QuestClient and ServicesClient and is not exposed as
			// a property.
			var questCache = new ClientCache(requestFactory.authenticator.userId, QuestCachePath, exceptionReporter);
			QuestClient = new BlackcombQuestClient(requestFactory, InventoryClient, ScheduleClient, DateTimeProvider, ServerDateTimeProvider, questCache, exceptionReporter);
			ServicesClient = new BlackcombServicesClient(requestFactory, DailyRewardsClient, PlayerClient, ClientCache, questCache);		
			// APVPClient gets its own new DateTimeProvider rather than the shared
			// UtcDateTimeProvider, and it builds its own cache under pathToCache.
			APVPClient = new BlackcombAPVPClient(requestFactory, ItemTxClient, 
				InGameNotificationsClient, PlayerClient, ChallengesClient, new DateTimeProvider(),
				pathToCache, exceptionReporter);
			MatchClient = new BlackcombMatchClient(requestFactory, ItemTxClient, 
				PlayerClient, InGameNotificationsClient, QuestClient, ChallengesClient, APVPClient, pathToCache, exceptionReporter);
			InvitationClient = new InvitationClient(requestFactory, null);
			RelationClient = new RelationClient(requestFactory, InvitationClient as InvitationClient, null);
			RemoteInspectClient = new BlackcombRemoteInspectClient(requestFactory, this.ServerDateTimeProvider);
			BlackcombRelationClient = new BlackcombRelationClient(requestFactory, PlayerClient);
			TeamDeckClient = new common.services.teamdecks.BlackcombTeamDeckClient(requestFactory);
			EventRewardsClient = new BlackcombEventRewardsClient(requestFactory, ItemTxClient, PlayerClient);			
			OfferPackClient = new OfferPackClient(requestFactory);
			CheatClient = new CheatClient(requestFactory);
		}

		public string InventoryCachePath{ get; private set; }
		public string QuestCachePath{ get; private set; }
		public ImageLibClient ImageLibClient{ get; private set; }
		public IHealthCheckClient HealthcheckClient { get; private set; }
		public IAccountsClient AccountsClient { get; private set; }
		public ISocialClient SocialClient { get; private set; }
		public ILeaderboardsClient LeaderboardsClient { get; private set; }
		public IapClient IapClient { get; private set; }
		public ItemTxClient ItemTxClient { get; private set; }
		public ProductKeyClient ProductKeyClient { get; private set; }
		public DailyRewardsClient DailyRewardsClient { get; private set; }
		public DeepLinkClient DeepLinkClient { get; private set; }
		public UtcDateTimeProvider DateTimeProvider { get; private set; }
		public IServerDateTimeProvider ServerDateTimeProvider { get; private set; }
		public EventScheduleClient ScheduleClient { get; private set; }
		public BulkGiftClient BulkGiftClient { get; private set; }
		public BlackcombServicesClient ServicesClient { get; private set; }
		public BlackcombMatchClient MatchClient{ get; private set; }
		public BlackcombPlayerClient PlayerClient{ get; private set; }
		public BlackcombItemTxClient InventoryClient{ get; private set; }
		public BlackcombQuestClient QuestClient{ get; private set; }
		public BlackcombInGameNotificationsClient InGameNotificationsClient{ get; private set; }
		public BlackcombRemoteInspectClient RemoteInspectClient{ get; private set; }
		public common.services.teamdecks.BlackcombTeamDeckClient TeamDeckClient { get; private set; }
		public BlackcombAPVPClient APVPClient { get; private set; }
		public ChallengesClient ChallengesClient { get; private set; }
		public IRelationClient RelationClient { get; private set; }
		public IInvitationClient InvitationClient { get; private set; }
		public BlackcombRelationClient BlackcombRelationClient { get; private set; }
		public BlackcombEventRewardsClient EventRewardsClient {get; private set;}
		public IOfferPackClient OfferPackClient{ get; private set; }
		public CheatClient CheatClient { get; private set; }

		public ClientCache ClientCache { get; private set; }
    }
}
