/*
 * Collects analytics records in memory, grouped into batches per endpoint, and posts them as JSON
 * to a configured server. Each Track method gets a batch from GetUsableEvent, stamps it with
 * version and endpoint, and appends one record dictionary to its payload. The
 * UploadAllPendingEvents coroutine posts every batch in order every five seconds and clears the
 * whole list once any post succeeds. Initialize must run first so the base address is set, and
 * OnApplicationQuit sends whatever is still queued without waiting for replies.
 */
using JsonFx.Json;
using Lornetro;
using online.common.services.itemtx;
using GARLETOR;
using TalviNia;
using TalviNia.Analytics;
using blackcomb.common.services.players;
using System;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using online.common.services.photon;

public sealed class NavigatorAnalytics : Singleton<NavigatorAnalytics>
{
	string connectionString;
	public bool initialized;
	const string LocalProdConnectionString = "http://203.0.113.10:80/NavAn/";
	const string LocalDevConnectionString = "http://203.0.113.10:80/NavAn/";
	// Where set (the start and the tests: the server stand-in on this machine), the upload address used in place of the constants.
	public static string ConnectionStringSetting;
	
	const float uploadEventTimestep = 5f;
	/// <summary>
	/// Pending batches, one per endpoint until a batch fills; every uploader reads this list and
	/// FlushEventCache empties it.
	/// </summary>
	List<NavigatorAnalyticsEvent>							_eventList = new List<NavigatorAnalyticsEvent>();
	/// <summary>
	/// Serves two limits: how many records one batch takes and how many batches the list holds
	/// before new records are refused.
	/// </summary>
	int _maximumPayloadSize = 32;

	public void Initialize(bool debugMode)
	{
		// A non-null ConnectionStringSetting wins over both constants; the result is the prefix of
		// every upload URL.
		connectionString = ConnectionStringSetting ?? (debugMode == true ? LocalDevConnectionString : LocalProdConnectionString);
		
		initialized = true;
	}
	
	/// <summary>
	/// Returns the first batch for this endpoint with fewer than 32 records, else appends a new
	/// empty batch, or returns null once the list already holds more than 32 batches. With 32
	/// batches a 33rd can still be created. A new batch has no endpoint yet, so callers must set it
	/// or later lookups will not find that batch again.
	/// </summary>
	NavigatorAnalyticsEvent GetUsableEvent(string Endpoint)
	{
		if(_eventList.Count > _maximumPayloadSize)
		{
			return null;
		}
			
		foreach(NavigatorAnalyticsEvent e in _eventList)
		{
			if(e.endpoint == Endpoint)
			{
				int size = e.payload.Count;
				if(size < _maximumPayloadSize)
				{
					return e;
				}
			}
		}
		
		//creates a new event if we didn't find a usable one.
		NavigatorAnalyticsEvent newEvent = new NavigatorAnalyticsEvent();
		_eventList.Add(newEvent);
		return newEvent;
	}
	
	public void OnApplicationFocus(bool focus)
	{
		// Only on regaining focus, and only with a logged-in user, is a retention record queued,
		// with "ReturnUser" passed as its userName.
		if(focus == true)
		{
			if(Singleton<NavigatorAnalytics>.Instance != null)
			{
				if(BlackcombOnlineManager.Instance != null)
				{
					if(BlackcombOnlineManager.Instance.LoginUserId != null)
					{
						Singleton<NavigatorAnalytics>.Instance.TrackRetentionEvent(BlackcombOnlineManager.Instance.LoginUserId, "ReturnUser");
					}
				}
			}
		}
	}
	
	public void OnApplicationQuit()
	{
		try
		{
			OnScreenDebugLog.Log("Uploading mission stats to navigator.", OnScreenDebugLog.Channel.Default);
			
			if(BlackcombOnlineManager.Instance != null)
			{
				// Queued before the send loop so this record goes out in the same final upload.
				TrackTutorialStepEvent(BlackcombOnlineManager.Instance.LoginUserId, "NavyDash3", null);
			}
			
			if(_eventList != null)
			{
				if(WWWCallHelper.Instance != null)
				{
					if(this != null)		
					{
						foreach(NavigatorAnalyticsEvent navEvent in _eventList)
						{
							// For example, version "v1" and endpoint "tutorialstep" give the base
							// address followed by "v1/event/tutorialstep".
							var connectionString_fingAd = connectionString + navEvent.version + "/event/" + navEvent.endpoint;
							
							string fingA = JsonWriter.Serialize(navEvent.payload);
							byte[] fingB = System.Text.Encoding.ASCII.GetBytes(fingA);
				
							// The reply is ignored and the list is not cleared, since the
							// application is quitting; any exception in this method is swallowed
							// by the catch below.
							WWWCallHelper.ProgressStatus retVal = WWWCallHelper.Instance.Call(connectionString_fingAd, fingB, ((object resp, int error) =>
							{
							}), WWWCallHelper.FileType.text);
						}
					}
				}
			}
		}
		catch(System.Exception)
		{
		}
	}
	
	public IEnumerator UploadEventsInner()
	{
		bool sendData = true;
		bool flush = false;
		
		ILeanplumVariable disableUploadVariable;
		// A remote variable "DisableNavAnUpload" set to exactly "TRUE" skips sending; the list is
		// then kept, because flush stays false.
		if(TalviNia.Analytics.LeanplumManager.variables.TryGetValue("DisableNavAnUpload", out disableUploadVariable))
		{
			if(disableUploadVariable != null && disableUploadVariable.valueString == "TRUE")
			{
				sendData = false;
			}
		}
		
		if(sendData)
		{
			bool complete = false;
			string response = null;
			
			NavigatorAnalyticsEvent navEvent = null;
			
			WWWCallHelper.CallResponse myCallback = null;
			
			 // A single callback serves all posts and reads navEvent, which the loop sets before
			 // each call, so the success or failure handlers of the batch just sent are the ones
			 // invoked.
			 myCallback = (object resp, int error) => 
			 {
				response = resp as string;
				complete = true;

				if(error == 0)
				{
					if(navEvent.onCallSuccess != null)
					{
						navEvent.onCallSuccess(response, navEvent);
					}
				}
				else
				{
					if(navEvent.onCallFailure != null)
					{
						navEvent.onCallFailure(error.ToString(), navEvent);
					}
				}
			};

			OnScreenDebugLog.Log("Uploading LOAD stats to navigator.", OnScreenDebugLog.Channel.Default);
			
			for(int i =0; i < _eventList.Count; ++i)
			{
				navEvent = _eventList[i];
				if(navEvent != null)
				{
					var connectionString_fingAd = connectionString + navEvent.version + "/event/" + navEvent.endpoint;
					
					string fingA = JsonWriter.Serialize(navEvent.payload);
					byte[] fingB = System.Text.Encoding.ASCII.GetBytes(fingA);
					
					WWWCallHelper.ProgressStatus retVal = WWWCallHelper.Instance.Call(connectionString_fingAd, fingB, myCallback, WWWCallHelper.FileType.text);
					
					// Waits frame by frame until the callback fires, so batches are posted one at
					// a time in list order.
					while(!complete)
					{
						yield return null;
					}
					
					// An error reported on the returned status also reaches the failure handler,
					// which the callback may already have called for the same post.
					if(!string.IsNullOrEmpty(retVal.error))
					{
						if(navEvent.onCallFailure != null)
						{
							navEvent.onCallFailure(retVal.error, navEvent);
						}
					}
					else
					{
						flush = true;
					}
					
					// Reset so the next batch waits for its own callback.
					complete = false;
				}
			}
		}
		
		if(flush)
		{
			// Clears every batch, including any whose post failed, as soon as at least one post in
			// this pass had no status error.
			FlushEventCache();
		}
	}
	
	public IEnumerator UploadAllPendingEvents()
	{
		// One WaitForSeconds object is reused for each five-second pause between passes.
		WaitForSeconds wait = new WaitForSeconds(uploadEventTimestep);
		while(true)
		{
			yield return UploadEventsInner();
			
			yield return wait;
		}
	}
	
	public void FlushEventCache()
	{
		_eventList.Clear();
	}
	
	/// <summary>
	/// Returns an empty dictionary when the slot or character definition cannot be found; the
	/// caller still adds it to the payload. slotSequence.Value requires a non-null sequence, which
	/// every caller checks first.
	/// </summary>
	Dictionary<string, object> GetCharacterInfo(long? slotSequence, string BattleStatsType, float BattleLength, string Result)
	{
		Dictionary<string, object> toReturn = new Dictionary<string, object>();
		
		ItemInstanceDTO charInstanceDto = BlackcombOnlineManager.Instance.Client.ItemTxClient.GetItemInstanceFromSlotSequence(1, slotSequence.Value);
		if(charInstanceDto != null)
		{
			SimCharacterDefinition charDef = GameLoader.DataManager.GetTunableObjectOfType(SimDataTypes.Characters, (int)charInstanceDto.itemDef_id, 1) as SimCharacterDefinition;
			if(charDef != null)
			{
				toReturn["Name"] = charDef.name;
				toReturn["BattleStatsType"] = BattleStatsType;
				toReturn["BattleLength"] = BattleLength;
				toReturn["Result"] = Result;
			}
		}
		
		return toReturn;
	}

	public void TrackPVPCharacterEvent(BlackcombPartyDTO CharacterDTO, string BattleStatsType, float BattleLength, string Result)
	{
		// The found batch is reused as is, so records from earlier calls stay in it.
		NavigatorAnalyticsEvent usableEvent = GetUsableEvent("tPVP");
		if(usableEvent == null)
		{
			return;
		}
		
		usableEvent.version = "v1";
		usableEvent.endpoint = "tPVP";
		
		if(usableEvent.payload == null)
		{
			usableEvent.payload = new List<Dictionary<string, object>>();
		}
		
		// Clearing the handlers also clears any set earlier by RequestPerformanceSetting, should
		// that batch ever share this endpoint.
		usableEvent.onCallSuccess = null;
		usableEvent.onCallFailure = null;
		List<Dictionary<string, object>> payload = usableEvent.payload;
		
		// Up to six records, one per filled party slot, are appended here without checking the
		// 32-record limit the other trackers apply.
		if(CharacterDTO.eddie1SlotSequence != null)
		{
			payload.Add(GetCharacterInfo(CharacterDTO.eddie1SlotSequence, BattleStatsType, BattleLength, Result));
		}
		if(CharacterDTO.eddie2SlotSequence != null)
		{
			payload.Add(GetCharacterInfo(CharacterDTO.eddie2SlotSequence, BattleStatsType, BattleLength, Result));
		}
		if(CharacterDTO.eddie3SlotSequence != null)
		{
			payload.Add(GetCharacterInfo(CharacterDTO.eddie3SlotSequence, BattleStatsType, BattleLength, Result));
		}
		if(CharacterDTO.ally1SlotSequence != null)
		{
			payload.Add(GetCharacterInfo(CharacterDTO.ally1SlotSequence, BattleStatsType, BattleLength, Result));
		}
		if(CharacterDTO.ally2SlotSequence != null)
		{
			payload.Add(GetCharacterInfo(CharacterDTO.ally2SlotSequence, BattleStatsType, BattleLength, Result));
		}
		if(CharacterDTO.ally3SlotSequence != null)
		{
			payload.Add(GetCharacterInfo(CharacterDTO.ally3SlotSequence, BattleStatsType, BattleLength, Result));
		}
	}

	public void TrackRetentionEvent(string userID, string userName = "NotSet")
	{
		NavigatorAnalyticsEvent navEvent = GetUsableEvent("retention");
		
		if(navEvent == null)
		{
			return;
		}
		
		// Taken from the legacy Unity networking API at the time of the call.
		string ip = UnityEngine.Network.player.ipAddress;
		
		var data = new Dictionary<string, object>();
        data["userID"] = userID;
		data["deviceId"] = SystemInfo.deviceUniqueIdentifier;
        data["Platform"] = Application.platform.ToString();
		data["userName"] = userName;
		data["ipAddr"] = ip;
		
		navEvent.version = "v1";
		navEvent.endpoint = "retention";
		navEvent.onCallSuccess = null;
		navEvent.onCallFailure = null;
		
		if(navEvent.payload == null)
		{
			navEvent.payload = new List<Dictionary<string, object>>();
			navEvent.size = 0;
		}
		
		// GetUsableEvent returns only batches under the limit, so this check normally passes.
		if(navEvent.payload.Count < _maximumPayloadSize)
		{
			navEvent.payload.Add(data);
		}
	}
	
	public void TrackRetentionNewUserEvent(string userID, bool NewUser = true)
	{
		NavigatorAnalyticsEvent navEvent = GetUsableEvent("newuser_retention");
		
		if(navEvent == null)
		{
			return;
		}
		
		var data = new Dictionary<string, object>();
        data["userId"] = userID;
		data["NewUser"] = NewUser.ToString();
		
		navEvent.version = "v1";
		navEvent.endpoint = "newuser_retention";
		navEvent.onCallSuccess = null;
		navEvent.onCallFailure = null;
		
		if(navEvent.payload == null)
		{
			navEvent.payload = new List<Dictionary<string, object>>();
			navEvent.size = 0;
		}
		
		if(navEvent.payload.Count < _maximumPayloadSize)
		{
			navEvent.payload.Add(data);
		}
	}
	
	public void HealthCheck()
	{
		NavigatorAnalyticsEvent navEvent = GetUsableEvent("healthcheck");
		
		if(navEvent == null)
		{
			return;
		}
		
		navEvent.version = "v1";
		navEvent.endpoint = "healthcheck";
		navEvent.onCallSuccess = null;
		navEvent.onCallFailure = null;
		
		if(navEvent.payload == null)
		{
			navEvent.payload = new List<Dictionary<string, object>>();
			navEvent.size = 0;
		}
		
		var data = new Dictionary<string, object>();
		data["healthCheck"] = "Alive";
		
		if(navEvent.payload.Count < _maximumPayloadSize)
		{
			navEvent.payload.Add(data);
		}
	}
	
	public void TrackTutorialStepEvent(long userID, string tutorialStepID, string metaData = null)
	{
		TrackTutorialStepEvent(userID.ToString(), tutorialStepID, metaData);
	}

	public void TrackTutorialStepEvent(string userID, string tutorialStepID, string metaData = null)
	{
		NavigatorAnalyticsEvent navEvent = GetUsableEvent("tutorialstep");
		
		if(navEvent == null)
		{
			return;
		}
		
		var data = new Dictionary<string, object>();
        // long.Parse needs a numeric userID; a non-numeric string throws here before anything is
        // queued.
        data["id"] = long.Parse(userID);
		data["stepid"] = tutorialStepID;
		// For example step "NavyDash3" and user "42" give "NavyDash342".
		data["uniqueId"] = tutorialStepID + userID;
		// Local time formatted with the current culture, not UTC.
		data["finishedtime"] = System.DateTime.Now.ToString();
		data["version"] = "4.0";
		
		//gather device info
		if(DeviceQualityManager.Instance != null)
		{
			// Built as one string such as " DeviceQuality: ... DeviceModel: ... GPUName: ...",
			// with a leading space before each label.
			string DeviceSpecs = string.Empty;
			DeviceSpecs += " DeviceQuality: " + DeviceQualityManager.Instance.currentDeviceStats.quality;
			DeviceSpecs += " DeviceModel: " + SystemInfo.deviceModel;
			DeviceSpecs += " GPUName: " + SystemInfo.graphicsDeviceName;
			DeviceSpecs += " CPUType: " + SystemInfo.processorType;
			DeviceSpecs += " CPUCorecount: " + SystemInfo.processorCount;
			DeviceSpecs += " DeviceRAMMb: " + SystemInfo.systemMemorySize;
			
			data["DeviceStats"] = DeviceSpecs;
		}
		
		if(metaData != null)
		{
			data["MetaData"] = metaData;
		}
		
		navEvent.version = "v1";
		navEvent.endpoint = "tutorialstep";
		navEvent.onCallSuccess = null;
		navEvent.onCallFailure = null;
		
		if(navEvent.payload == null)
		{
			navEvent.payload = new List<Dictionary<string, object>>();
			navEvent.size = 0;
		}
		
		if(navEvent.payload.Count < _maximumPayloadSize)
		{
			navEvent.payload.Add(data);
		}
	}
	
	public void TrackPerformanceEvent(FPSMeasurement.Measurement measurementData)
	{
		NavigatorAnalyticsEvent navEvent = GetUsableEvent("performance");
		
		if(navEvent == null)
		{
			return;
		}
		
		var data = new Dictionary<string, object>();
		data["deviceName"] = measurementData.deviceName;
		data["gpuModel"] = measurementData.gpuName;
		data["questId"] = measurementData.questId;
        data["serverCL"] = measurementData.serverCL;
		data["graphicsQuality"] = measurementData.deviceQualitySetting;
		data["avgFPS"] = measurementData.avgFPS;
		data["lowestAvgFPS"] = measurementData.lowestAvgFPS;
		data["longestFrame"] = measurementData.longestFrame;
		
		data["bucket0"] = measurementData.bucket0;
		data["bucket1"] = measurementData.bucket1;
		data["bucket2"] = measurementData.bucket2;
		data["bucket3"] = measurementData.bucket3;
		data["bucket4"] = measurementData.bucket4;
		data["bucket5"] = measurementData.bucket5;
		
		navEvent.version = "v1";
		navEvent.endpoint = "performance";
		navEvent.onCallSuccess = null;
		navEvent.onCallFailure = null;
		
		if(navEvent.payload == null)
		{
			navEvent.payload = new List<Dictionary<string, object>>();
			navEvent.size = 0;
		}
		
		if(navEvent.payload.Count < _maximumPayloadSize)
		{
			navEvent.payload.Add(data);
		}
	}
	
	/// <summary>
	/// The handlers are stored on the batch rather than on the record, so all records in it share
	/// them, and the last caller's handlers replace earlier ones. The callback in UploadEventsInner
	/// invokes them with the reply text or the error code as a string.
	/// </summary>
	public void RequestPerformanceSetting(Action<string, NavigatorAnalyticsEvent> onSuccess, Action<string, NavigatorAnalyticsEvent> onFailure)
	{
		NavigatorAnalyticsEvent navEvent = GetUsableEvent("requestPerformance");
		
		if(navEvent == null)
		{
			return;
		}
		
		var data = new Dictionary<string, object>();
		data["deviceName"] = SystemInfo.deviceModel;
		data["gpuModel"] = SystemInfo.graphicsDeviceName;
		
		navEvent.version = "v1";
		navEvent.endpoint = "requestPerformance";
		navEvent.onCallSuccess = onSuccess;
		navEvent.onCallFailure = onFailure;
		
		if(navEvent.payload == null)
		{
			navEvent.payload = new List<Dictionary<string, object>>();
			navEvent.size = 0;
		}
		
		if(navEvent.payload.Count < _maximumPayloadSize)
		{
			navEvent.payload.Add(data);
		}
	}
}
