/*
 * Queues objective results and shows them one at a time from the SpawnPool on this object.
 * QueueNotification appends an entry. Each call to ProcessNotificationQueue does nothing while the
 * active notification is still visible. Once it is hidden, the call resets and despawns it and
 * spawns the oldest queued entry. While IsEnabled is false, both queuing and processing return
 * early, but entries already queued stay in the list.
 */
using UnityEngine;
using System.Collections.Generic;
using Lornetro;
using PathologicalGames;
using online.common.services.photon;

public class ObjectiveNotificationManager : MonoBehaviour
{
	public bool IsEnabled { get; set; }

	private SpawnPool spawnPool;
	private ObjectiveNotification activeNotification;

	private class ObjectiveData
	{
		public int index;
		public SimObjectiveType type;
		public int value;
		public bool success;
	}
	private List<ObjectiveData> notificationQueue = new List<ObjectiveData>();

	void Awake()
	{
		spawnPool = GetComponent<SpawnPool>();
		IsEnabled = true;
	}

	public bool HasNotifications
	{
		// True while a notification is shown or waiting, so a caller can poll this until the queue
		// drains. It is always false while the manager is disabled.
		get { return IsEnabled && (activeNotification != null || notificationQueue.Count > 0); }
	}

	public void QueueNotification(int objectiveIndex, SimObjectiveType objectiveType, int objectiveValue, bool objectiveSuccess)
	{
		if (!IsEnabled)
		{
			return;
		}
		ObjectiveData data = new ObjectiveData{
			index = objectiveIndex,
			type = objectiveType,
			value = objectiveValue,
			success = objectiveSuccess
		};
		notificationQueue.Add(data);
	}

	public void ProcessNotificationQueue()
	{
		if (!IsEnabled)
		{
			return;
		}

		if (activeNotification != null)
		{
			if (activeNotification.IsDisplaying)
			{
				return;
			}
			// Reset runs before Despawn, so the instance goes back to the pool rewound and
			// inactive.
			activeNotification.Reset();
			spawnPool.Despawn(activeNotification.transform, spawnPool.transform);
			activeNotification = null;
		}

		if (notificationQueue.Count > 0)
		{
			// First in, first out: the oldest entry sits at index 0 and is removed before
			// spawning.
			ObjectiveData objectiveData = notificationQueue[0];
			notificationQueue.RemoveAt(0);
			CreateNotification(objectiveData);
		}
	}

	public void ClearNotificationQueue()
	{
		notificationQueue.Clear();
	}

	private void CreateNotification(ObjectiveData data)
	{
		// The success flag chooses which of two prefab names is spawned.
		string prefabName = data.success ? AuthenticatePhotonClientResponse.StopAllConnections ("", 16607) : AuthenticatePhotonClientResponse.StopAllConnections ("", 24446);
		ObjectiveNotification notification = spawnPool.Spawn(prefabName, transform).GetComponent<ObjectiveNotification>();
		notification.Configure(data.type, data.value);
		activeNotification = notification;
	}
}
