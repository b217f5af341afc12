/*
 * Configure creates the ItemView on the first call and refreshes it on every call, with name,
 * level and description turned off. OnPress and OnDrag are NGUI messages; they forward to the
 * handlers stored by the latest Configure, and passing null handlers silences them.
 */
using System;
using UnityEngine;

// Class: ChallengeRewardElement
//
// One reward of a challenge: the reward's ItemView, and its presses and drags
// handed to whoever shows the reward tooltip.
//
public class ChallengeRewardElement : MonoBehaviour
{
	[SerializeField] private GameObject itemViewPrefab;
	[SerializeField] private Transform content;
	[SerializeField] private UILabel quantityLabel;

	public Action<bool, ChallengeRewardElement> onPressHandler;
	public Action<Vector2, ChallengeRewardElement> onDragHandler;

	private ItemView itemView;

	public ItemView ItemView { get { return itemView; } }

	public void Configure(ItemViewModel model, Action<bool, ChallengeRewardElement> onPressHandler = null, Action<Vector2, ChallengeRewardElement> onDragHandler = null)
	{
		// Reused on later calls so that reconfiguring adds no further views.
		if (itemView == null)
		{
			itemView = NGUITools.AddChild(content != null ? content.gameObject : gameObject, itemViewPrefab).GetComponent<ItemView>();
			itemView.transform.localScale = Vector3.one;
			itemView.transform.localPosition = Vector3.zero;
		}

		itemView.displayDescription = false;
		itemView.displayLevel = false;
		itemView.displayName = false;
		itemView.Configure(model);

		if (quantityLabel != null)
		{
			// A quantity of 0 or less hides the label, although its text is still set, for example
			// to x0.
			quantityLabel.enabled = model.displayNumItems > 0;
			quantityLabel.text = String.Format("x{0}", model.displayNumItems);
		}

		this.onPressHandler = onPressHandler;
		this.onDragHandler = onDragHandler;
	}

	private void OnPress(bool pressed)
	{
		if (onPressHandler != null)
		{
			onPressHandler(pressed, this);
		}
	}

	private void OnDrag(Vector2 delta)
	{
		if (onDragHandler != null)
		{
			onDragHandler(delta, this);
		}
	}
}
