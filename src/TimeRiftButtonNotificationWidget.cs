/*
 * Shows a badge on the time-rift button while dungeon notifications apply. It works only if
 * HomeScreen is registered and its space map manager is already initialized at enable time. After
 * that it refreshes on each OnSpaceMapChanged event and also polls on a countdown in Update.
 * Polling happens only while the space map is the campaign map; on any other map Update forces the
 * badge off every frame.
 */
using UnityEngine;


public class TimeRiftButtonNotificationWidget : MonoBehaviour
{
	private UISprite sprite;
	private UILabel label;
	private bool isInitialized;
	private SpaceMapManager spaceMapManager;
	private float timeToWait;
	private bool checkDungeonNotifications;

	private const int DEFAULT_WAIT_TIME = 30;
	
	private void OnEnable()
	{
		this.sprite = base.GetComponentInChildren<UISprite> (true);
		this.label = base.GetComponentInChildren<UILabel> (true);
		
		if (BlackcombServiceLocator.IsRegistered<HomeScreen> ())
		{
			// If the manager is not initialized at this point, nothing is subscribed and
			// checkDungeonNotifications stays false, so Update keeps the badge hidden.
			spaceMapManager = BlackcombServiceLocator.Get<HomeScreen> ().SpaceMapManager;
			if (spaceMapManager.IsInitialized)
			{
				spaceMapManager.OnSpaceMapChanged += UpdateState;
				isInitialized = true;
				ResetTimeToWait();
				checkDungeonNotifications = true;
				// The argument is ignored by UpdateState, which reads the manager's current map
				// type itself.
				UpdateState (SpaceMapType.Campaign);
			}
		}
	}

	
	private void OnDisable()
	{
		if (isInitialized)
		{
			spaceMapManager.OnSpaceMapChanged -= UpdateState;
		}
	}


	private void Update()
	{
		if (!checkDungeonNotifications)
		{
			this.sprite.gameObject.SetActive (false);
			this.label.gameObject.SetActive (false);
			return;
		}
		
		// The refresh resets timeToWait, so it happens about once per interval rather than every
		// frame.
		if (checkDungeonNotifications && timeToWait <= 0f && label != null && sprite != null)
		{
			UpdateLabel();
		}

		timeToWait -= Time.deltaTime;
	}


	private void UpdateLabel()
	{
		bool shouldShow = DungeonNotificationManager.Instance.IsNewDungeonAvailable () && DungeonNotificationManager.Instance.AreDungeonsUnlocked ();

		// An unlocked BNW dungeon whose notification is unseen shows the badge even without a new
		// dungeon.
		if(DungeonNotificationManager.Instance.IsBNWDungeonUnlocked())
		{
			bool BNWUnlockedNotSeen = !DungeonNotificationManager.Instance.BNWNotificationSeen();
			shouldShow |= BNWUnlockedNotSeen;
		}

		this.sprite.gameObject.SetActive (shouldShow);
		this.label.gameObject.SetActive (shouldShow);
		// Any refresh, including one triggered by a map change, restarts the polling countdown.
		ResetTimeToWait ();
	}


	private void ResetTimeToWait()
	{
		// A non-positive interval falls back to 30 seconds; for example, 0 gives 30 and 12.5 stays
		// 12.5.
		timeToWait = Lornetro.GlobalVars.DungeonRefreshTimeInterval <= 0f ? DEFAULT_WAIT_TIME : Lornetro.GlobalVars.DungeonRefreshTimeInterval;
	}


	private void UpdateState(SpaceMapType spaceMapType)
	{
		if (spaceMapManager ==  null || !spaceMapManager.IsInitialized)
		{
			return;
		}
		
		checkDungeonNotifications = spaceMapManager.SpaceMapType == SpaceMapType.Campaign;
		UpdateLabel ();
	}
}
