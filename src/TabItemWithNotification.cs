/*
 * Extends TabItem with a notification object and a notification label.
 */
using UnityEngine;
using TalviNia.Tags;

public class TabItemWithNotification : TabItem {

	[HideInInspector, RagTag("Notification")]
	public GameObject notification;
	[HideInInspector, RagTag("NotificationLabel")]
	public UILabel notificationLabel;
}
