/*
 * A debug-console window whose header holds a set of buttons. Each button is built with a numeric
 * id and a handler that receives that id. Handlers that keep a toggle or cycle look their button
 * back up through header.Get(id) and call SetState, so the shown label follows the value they just
 * changed. Draw adds a body with free disk space, the asset bundle cache size, the device name and
 * the global shader LOD, and it refreshes the two costly queries only every 100th frame. The other
 * handlers flip static flags, set the shader LOD, open screens or popups, throttle asset bundle
 * downloads, fill storage with files, or start an Android memory tracer.
 */
using UnityEngine;

using Lornetro;

using online.common.services;

using JalleMex;

using TalviNia;

using TalviNia.Store;

using Utility;



namespace GARLETOR.DebugConsole
{
	/// <summary>
	/// Header window whose constructor registers every debug button; the ids passed here are the
	/// keys that handlers later hand to header.Get.
	/// </summary>
	public class DebugWindowSettings : DebugConsoleHeaderWindow
	{
		/// <summary>
		/// Counts Draw calls, so the disk and cache queries run only when it is a multiple of 100.
		/// </summary>
		private int slowRefreshFrame;

		/// <summary>
		/// Last queried free disk space in MB, cached between refreshes.
		/// </summary>
		private long freeDiskSpace;

		/// <summary>
		/// Last queried asset bundle cache size; Draw divides it down to MB for display.
		/// </summary>
		private long assetBundleSize;

		/// <summary>
		/// Stays null until one of the memory profiler buttons runs; after that, neither button
		/// does anything more.
		/// </summary>
		private GARLETORSysTraceAndroid sysTrace;

		private static System.Action emt;

		public DebugWindowSettings(Rect rect)
			: base(rect)
		{
			DebugConsoleActionStateButton debugConsoleActionStateButton = new DebugConsoleActionStateButton(0, new string[2] { "Hide FPS", "Show FPS" }, FPS, DebugPresets.normalButtonRect);
			AddHeaderButton(debugConsoleActionStateButton);
			((DebugConsoleActionStateButton)header.Get(0)).SetState(OnScreenDebugInfo.show ? 1 : 0);

			debugConsoleActionStateButton = new DebugConsoleActionStateButton(1, new string[2] { "PVP Progress", "PVE Progress" }, Progression, DebugPresets.normalButtonRect);
			AddHeaderButton(debugConsoleActionStateButton);

			debugConsoleActionStateButton = new DebugConsoleActionStateButton(2, new string[2] { "PVP Units", "PVE Units" }, TimeShift, DebugPresets.normalButtonRect);
			AddHeaderButton(debugConsoleActionStateButton);

			debugConsoleActionStateButton = new DebugConsoleActionStateButton(3, new string[2] { "Enable Tutorial", "Disable Tutorial" }, Tutorial, DebugPresets.normalButtonRect);
			AddHeaderButton(debugConsoleActionStateButton);
			// The tutorial button's initial state is set only when the tutorial manager is
			// registered; otherwise it keeps its default state.
			if (ServiceLocator.IsRegistered<BlackcombTutorialManager>())
			{
				((DebugConsoleActionStateButton)header.Get(3)).SetState(ServiceLocator.Get<BlackcombTutorialManager>().IsEnabled ? 0 : 1);
			}

			debugConsoleActionStateButton = new DebugConsoleActionStateButton(4, new string[1] { "Start PVP" }, StartPVP, DebugPresets.normalButtonRect);
			AddHeaderButton(debugConsoleActionStateButton);

			debugConsoleActionStateButton = new DebugConsoleActionStateButton(5, new string[1] { "LOD 210" }, ShaderLod210, DebugPresets.normalButtonRect);
			AddHeaderButton(debugConsoleActionStateButton);

			debugConsoleActionStateButton = new DebugConsoleActionStateButton(6, new string[1] { "LOD 220" }, ShaderLod220, DebugPresets.normalButtonRect);
			AddHeaderButton(debugConsoleActionStateButton);

			debugConsoleActionStateButton = new DebugConsoleActionStateButton(7, new string[1] { "LOD 230" }, ShaderLod230, DebugPresets.normalButtonRect);
			AddHeaderButton(debugConsoleActionStateButton);

			debugConsoleActionStateButton = new DebugConsoleActionStateButton(8, new string[2] { "Automated Testing Disabled", "Enabled Client Performance Tracking" }, AutomatedTesting, DebugPresets.bigButtonRect);
			AddHeaderButton(debugConsoleActionStateButton);

			debugConsoleActionStateButton = new DebugConsoleActionStateButton(9, new string[2] { "World cheat Allowed", "World cheat Forbidden" }, WorldCheat, DebugPresets.bigButtonRect);
			AddHeaderButton(debugConsoleActionStateButton);

			DebugConsoleActionButton button = new DebugConsoleActionButton(10, "Show Rate CTA", TriggerRatePopUp, DebugPresets.bigButtonRect);
			AddHeaderButton(button);

			button = new DebugConsoleActionButton(11, "Show Starter PopUp", ShowStarterPack, DebugPresets.bigButtonRect);
			AddHeaderButton(button);

			debugConsoleActionStateButton = new DebugConsoleActionStateButton(12, new string[2] { "Enable Trooper", "Disable Trooper" }, Trooper, DebugPresets.normalButtonRect);
			AddHeaderButton(debugConsoleActionStateButton);

			button = new DebugConsoleActionButton(13, "Enable Restriction Cheat", EnableRestrictionCheat, DebugPresets.bigButtonRect);
			AddHeaderButton(button);

			debugConsoleActionStateButton = new DebugConsoleActionStateButton(14, new string[2] { "Refreshing Recommended Enabled", "Refreshing Recommended Disabled" }, RecommendedRefresh, DebugPresets.normalButtonRect);
			AddHeaderButton(debugConsoleActionStateButton);

			button = new DebugConsoleActionButton(15, "Reset the app", ResetTheApp, DebugPresets.normalButtonRect);
			AddHeaderButton(button);

			debugConsoleActionStateButton = new DebugConsoleActionStateButton(16, new string[2] { "Sacrifice Enabled", "Sacrifice Disabled" }, Sacrifice, DebugPresets.normalButtonRect);
			AddHeaderButton(debugConsoleActionStateButton);

			button = new DebugConsoleActionButton(19, "Disable Background Download", DisableBackgroundDownload, DebugPresets.normalButtonRect);
			AddHeaderButton(button);

			debugConsoleActionStateButton = new DebugConsoleActionStateButton(20, new string[3]
			{
				"Dump slowness",
				"Slow to 500kB/s",
				"Slow to 125kB/s"
			}, SlowDownload, DebugPresets.normalButtonRect);
			AddHeaderButton(debugConsoleActionStateButton);

			button = new DebugConsoleActionButton(21, "Fill to 250MB free", FillTo250MB, DebugPresets.normalButtonRect);
			AddHeaderButton(button);

			button = new DebugConsoleActionButton(22, "Fill to 25MB free", FillTo25MB, DebugPresets.normalButtonRect);
			AddHeaderButton(button);

			debugConsoleActionStateButton = new DebugConsoleActionStateButton(23, new string[3]
			{
				"Random PVP first turn",
				"Player PVP first turn",
				"AI PVP first turn"
			}, PVPFirstTurn, DebugPresets.normalButtonRect);
			// Widens only this three-label button, to 1.7 times the normal preset width.
			debugConsoleActionStateButton.drawArea.width *= 1.7f;
			AddHeaderButton(debugConsoleActionStateButton);

			button = new DebugConsoleActionButton(25, "Test local notification", IssueLocalNotification, DebugPresets.normalButtonRect);
			AddHeaderButton(button);

			button = new DebugConsoleActionButton(26, "Start Memory Profiler", StartMemoryProfiler, DebugPresets.normalButtonRect);
			AddHeaderButton(button);

			button = new DebugConsoleActionButton(27, "Memory Profiler Threshold", StartMemoryProfilerWithThreshold, DebugPresets.normalButtonRect);
			AddHeaderButton(button);

			button = new DebugConsoleActionButton(28, "Issue LowMemory", IssueLowMemoryEvent, DebugPresets.normalButtonRect);
			AddHeaderButton(button);

			button = new DebugConsoleActionButton(29, "Dump Resource Loader", DumpResourceLoader, DebugPresets.normalButtonRect);
			AddHeaderButton(button);
		}

		public override void Draw()
		{
			base.Draw();
			GUI.Label(bodyArea, "Current Silo");
			// The counter starts at 0, so the first Draw queries right away; after that, the
			// values are reused for the next 99 frames.
			if (slowRefreshFrame % 100 == 0)
			{
				freeDiskSpace = GARLETORNativeHelpers.Instance().GetFreeDiskSpaceMB();
				assetBundleSize = Singleton<AssetBundleManager>.Instance.GetCacheSize();
			}
			Vector2 position = bodyArea.position;
			float x = position.x;
			Vector2 bodyPosition = bodyArea.position;
			// Places the label in the bottom tenth of the body. For example, with a body height of
			// 500, y is the body top plus 450 and the height is 50.
			Rect labelRect = new Rect(x, bodyPosition.y + 9f * bodyArea.height / 10f, bodyArea.width, bodyArea.height / 10f);
			// Dividing by 1024 twice turns the cache size into the MB shown, and the integer
			// division truncates, so 3,500,000 becomes 3.
			GUI.Label(labelRect, "Free Space: " + freeDiskSpace + " MB " + "  ##  " + " Asset bundles cache size: " + assetBundleSize / 1024 / 1024 + " MB");
			// Moves the same rect up one tenth, so the device line sits just above the disk line.
			labelRect.y -= bodyArea.height / 10f;
			GUI.Label(labelRect, "device: " + Singleton<DeviceQualityManager>.Instance.currentDeviceStats.name + "   maximumLOD: " + Shader.globalMaximumLOD);
			slowRefreshFrame++;
		}

		private void PVPFirstTurn(int id)
		{

		}

		private void FPS(int id)
		{
			// Flips the overlay flag and then sets the button to 1 when it is shown or 0 when it
			// is hidden, matching the rule used in the constructor.
			OnScreenDebugInfo.show = !OnScreenDebugInfo.show;
			((DebugConsoleActionStateButton)header.Get(id)).SetState(OnScreenDebugInfo.show ? 1 : 0);
		}

		private void Progression(int id)
		{

		}

		private void WorldCheat(int id)
		{

		}

		private void TimeShift(int id)
		{

		}

		private void Tutorial(int id)
		{
			if (ServiceLocator.IsRegistered<BlackcombTutorialManager>())
			{
				// Passes the negation of the current IsEnabled value, which toggles tutorials. The
				// state is then read back after the change, giving 0 when enabled and 1 when
				// disabled.
				ServiceLocator.Get<BlackcombTutorialManager>().EnableTutorials(!ServiceLocator.Get<BlackcombTutorialManager>().IsEnabled);
				((DebugConsoleActionStateButton)header.Get(id)).SetState(ServiceLocator.Get<BlackcombTutorialManager>().IsEnabled ? 0 : 1);
			}
		}

		private void Trooper(int id)
		{

		}

		private void Sacrifice(int id)
		{

		}

		private void RecommendedRefresh(int id)
		{

		}

		private void StartPVP(int id)
		{
			// Opens the team selection screen with a multiplayer model and no screen sim
			// definition.
			Singleton<ScreenTransitioner>.Instance.TransitionToMainScreen<TeamSelectionScreen>(new TeamSelectionScreenModelPayload
			{
				screenSimDefinition = null,
				model = new MultiplayerTeamSelectionModel()
			}, true);
		}

		private void ShaderLod210(int id)
		{
            Shader.globalMaximumLOD = 210;
		}

		private void ShaderLod220(int id)
		{
            Shader.globalMaximumLOD = 220;
		}

		private void ShaderLod230(int id)
		{
            Shader.globalMaximumLOD = 230;
		}

		private void ResetTheApp(int id)
		{
			// GameFlowHelpers.ResetApp is handed to the popup rather than called here, so the
			// reset happens only if the popup invokes it.
			ScreenManager.Instance.PushScreen<GenericPopupOne>(null).FillTemp("Reset the app", "This will restart the app and trigger an update. Make sure you have saved all needed states. Are you sure?", GameFlowHelpers.ResetApp);
		}

        private void AutomatedTesting(int id)
        {

        }

		private void TriggerRatePopUp(int id)
		{
			PopupHelper.ShowRateUsPopUp();
		}

		private void ShowStarterPack(int id)
		{
			StarterPackOfferButton.TestStarterPack();
		}

		private void EnableRestrictionCheat(int id)
		{
			// Each press toggles the test timer flag, so pressing twice restores the previous
			// value.
			BlackcombPurchaseRestrictionDecorator.useTestTimer = !BlackcombPurchaseRestrictionDecorator.useTestTimer;
		}

		private void DisableBackgroundDownload(int id)
		{
			// One-way switch: this window has no control that sets background downloading back on.
			AssetBundlePreloader.enableBackgroundDownloading = false;
		}

		private void SlowDownload(int id)
		{
			// Cycles the slowdown 0 → 500 → 125 → 0, and the state indexes the three labels in
			// that order. Any value other than 0 or 500 resets it to 0.
			int state = 0;
			if (AssetBundleManager.slowdown == 0)
			{
				AssetBundleManager.slowdown = 500;
				state = 1;
			}
			else if (AssetBundleManager.slowdown == 500)
			{
				AssetBundleManager.slowdown = 125;
				state = 2;
			}
			else
			{
				AssetBundleManager.slowdown = 0;
				state = 0;
			}
			((DebugConsoleActionStateButton)header.Get(id)).SetState(state);
		}

		private void FillTo250MB(int id)
		{
			FillTo(250);
		}

		private void FillTo25MB(int id)
		{
			FillTo(25);
		}

		/// <summary>
		/// Static, so the file index carries over between calls and across window instances.
		/// </summary>
		private static int goingFillFile = 0;

		private void FillTo(int leaveMB)
		{
			// A 1 MiB chunk; the loop fills it with zeros.
			byte[] array = new byte[1048576];
			for (int j = 0; j < 1048576; j++)
			{
				array[j] = 0;
			}
			int bytesInFile = 0;
			// Files are named debug.fillstorage followed by the current index and are written
			// under persistentDataPath, with a buffer the size of one chunk.
			System.IO.FileStream fileStream = System.IO.File.Create(Application.persistentDataPath + "/" + "debug.fillstorage" + goingFillFile, 1048576);
			while (true)
			{
				// Each pass writes one 1 MiB chunk and flushes it before the free-space check, so
				// the check can see the new data. At least one chunk is written even when free
				// space is already below leaveMB.
				fileStream.Write(array, 0, 1048576);
				fileStream.Flush();
				bytesInFile += 1048576;
				// Stops as soon as free space falls below the target, so when called with 250 it
				// leaves just under 250 MB free.
				if (GARLETORNativeHelpers.Instance().GetFreeDiskSpaceMB() < leaveMB)
				{
					break;
				}
				// 536870912 is 512 × 1048576, so each file is closed and a new one started once it
				// reaches 512 MiB.
				if (bytesInFile >= 536870912)
				{
					bytesInFile = 0;
					goingFillFile++;
					fileStream.Close();
					fileStream = System.IO.File.Create(Application.persistentDataPath + "/" + "debug.fillstorage" + goingFillFile, 1048576);
				}
			}
			fileStream.Close();
		}

		private void IssueLocalNotification(int id)
		{
			Singleton<NotificationService>.Instance.ScheduleLocalPushNotification(30f, "Kaiju Run! Test Title", "Test notification", "badge");
		}

		private void StartMemoryProfiler(int id)
		{
			if (sysTrace == null)
			{
				// The instance is cached in sysTrace before sampling starts, and the null check
				// above prevents a second start from this window.
				sysTrace = GARLETORSysTraceAndroid.getInstance();
				sysTrace.ChangeSampler(true, 1000000);
			}
		}

		private void StartMemoryProfilerWithThreshold(int id)
		{
			if (sysTrace == null)
			{
				sysTrace = GARLETORSysTraceAndroid.getInstance();
				// Sets the dump threshold before the sampler is switched on.
				sysTrace.SetDumpThreshold(20480);
				sysTrace.ChangeSampler(true, 1000000);
			}
		}

		private void IssueLowMemoryEvent(int id)
		{
			// Calls the low-memory handler directly, without a real low-memory event.
			Singleton<BlackLoadingAirLocks>.Instance.OnLowMemory();
		}

		private void DumpResourceLoader(int id)
		{

		}
	}
}
