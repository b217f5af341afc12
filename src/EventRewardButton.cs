/*
 * Shows a button for one event reward type and hides it when the event is inactive, when it has no
 * reward data, or when it ends. OnEnable hooks the click, the label and the event-end handler,
 * then starts ConfigureButton. ConfigureButton waits for any pending server data before it decides
 * whether the button stays visible and loads an icon texture. OnDisable removes the click and
 * event-end hooks, so each enable and disable cycle adds and removes them once.
 */
using Lornetro;
using blackcomb.common.services.eventRewards;
using blackcomb.common.services.inventory;
using online.common.services.photon;
using TalviNia;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(UIButton))]
public partial class EventRewardButton : MonoBehaviour
{
	private UILabel label;
	private UIButton rewardBtn;
	private UITexture texture;

	private void OnEnable()
	{
		// Deactivating here makes Unity run OnDisable before any hook is added, which is why
		// OnDisable checks rewardBtn for null.
		if (Singleton<SpecialOffersManager>.Exists && !Singleton<SpecialOffersManager>.Instance.EventRewardManager.IsEventRewardActive(type))
		{
			this.gameObject.SetActive(false);
			return;
		}

		rewardBtn = GetComponent<UIButton>();
		rewardBtn.onClick.Add(new EventDelegate(ShowEventRewardCalendar));

		label = GetComponentInChildren<UILabel>(true);
		string locKey = Singleton<SpecialOffersManager>.Instance.EventRewardManager.GetEventButtonLabelLocKey(type);
		label.text = TalviNia.LocManager.Instance.GetLocString(locKey);

		if (Singleton<SpecialOffersManager>.Exists)
		{
			Singleton<SpecialOffersManager>.Instance.EventRewardManager.onEventEnd += OnEndEvent;
		}

		StartCoroutine(ConfigureButton());
	}

	IEnumerator ConfigureButton()
	{
		if (Singleton<SpecialOffersManager>.Instance.EventRewardManager.IsEventRewardDataRequired())
		{
			Singleton<SpecialOffersManager>.Instance.EventRewardManager.RequestEventRewardData();
		}

		// Polls once per frame until the manager stops waiting on its request; when no request is
		// pending, the loop exits at once.
		while (Singleton<SpecialOffersManager>.Instance.EventRewardManager.IsWaitingForServerResponse)
		{
			yield return null;
		}

		// If data is still required after the wait, or the list for this type is empty, the button
		// hides instead of showing with no reward behind it.
		if (Singleton<SpecialOffersManager>.Instance.EventRewardManager.IsEventRewardDataRequired() || Singleton<SpecialOffersManager>.Instance.EventRewardManager.GetEventRewardData(type).Count <= 0)
		{
			this.gameObject.SetActive(false);
			yield break;
		}

		texture = GetComponentInChildren<UITexture>(true);

		BlackcombEventRewardDto eventReward = Singleton<SpecialOffersManager>.Instance.EventRewardManager.GetEventFinalSelectedRewardDto(type);

		Dictionary<string, string> meta = MetaHelper.GetMetaMap(eventReward.meta);
		string texturePath = string.Empty;
		// The icon path comes from the final selected reward's meta map; a missing or empty entry
		// leaves the texture as it was.
		if (meta.TryGetValue(AuthenticatePhotonClientResponse.StopAllConnections("", 5630), out texturePath) && !string.IsNullOrEmpty(texturePath))
		{
			try
			{
				Texture assetTexture = Singleton<BlackLoadingAirLocks>.Instance.GetAssetIntoMainActiveAirlock(texturePath) as Texture;
				texture.mainTexture = assetTexture;
				texture.MarkAsChanged();
			}
			catch (Exception e)
			{
				// A failed asset load is only logged, and the button stays visible without the new
				// texture.
				GARLETORDebug.LogError(e.Message);
			}
		}
	}

	private void OnDisable()
	{
		if (rewardBtn != null)
		{
			rewardBtn.onClick.Clear();
		}
		if (Singleton<SpecialOffersManager>.Exists)
		{
			Singleton<SpecialOffersManager>.Instance.EventRewardManager.onEventEnd -= OnEndEvent;
		}
	}

	void ShowEventRewardCalendar()
	{
		// Clicks are ignored until the pop-up manager exists and reports its presentation
		// complete.
		if (Singleton<PopUpManager>.Exists && Singleton<PopUpManager>.Instance.PresentationComplete)
		{
			ScreenManager.Instance.PushScreen<EventRewardCalendarScreen>().Configure(type);
		}
	}

	void OnEndEvent(EventRewardType type)
	{
		// The parameter shadows the field, so only an end for this button's own type hides it; any
		// other type leaves it active.
		gameObject.SetActive(!(this.type == type));
	}
}
