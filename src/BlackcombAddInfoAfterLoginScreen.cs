/*
 * A screen whose confirm button sends the trimmed name to the accounts service. The sending flag
 * blocks repeat sends until a reply arrives; success calls onUsernameSet, and failure passes the
 * reason code to the server error handler.
 */
using System;
using online.common;
using online.common.services.accounts;
using TalviNia.Tags;
using UnityEngine;

// Class: BlackcombAddInfoAfterLoginScreen
//
// Asks a guest player for a display name once logged in, saves it on the
// account and then calls onUsernameSet.
//
public class BlackcombAddInfoAfterLoginScreen : UIScreen
{
	[RagTag("Name_Input")]
	private UIInput nameInput;
	[RagTag("Back_Btn")]
	private GameObject backButton;

	public Action onUsernameSet;

	/// <summary>
	/// Cleared in both the success and failure handlers, so confirm works again after any reply.
	/// </summary>
	private bool sending;

	public void Setup(bool canGoBack)
	{
		if (backButton != null)
		{
			backButton.SetActive(canGoBack);
		}
	}

	[RagTagButton("Confirm_Btn")]
	public void OnConfirm()
	{
		// A name made only of whitespace trims to empty and is ignored.
		string displayName = nameInput != null ? nameInput.value.Trim() : string.Empty;
		if (sending || string.IsNullOrEmpty(displayName))
		{
			return;
		}

		sending = true;
		GameAccountManager.Instance.AccountsClient.UpdateMe(new UpdateMeRequest { displayName = displayName })
			.WithSuccessHandler(resp =>
			{
				sending = false;
				if (onUsernameSet != null)
				{
					onUsernameSet();
				}
			})
			.WithFailureHandler((reqInfo, reason, desc) =>
			{
				sending = false;
				BlackcombOnlineManager.Instance.HandleServerError((ApplicationCode)reason);
				return true;
			})
			.Execute();
	}

	[RagTagButton("Back_Btn")]
	public void OnBack()
	{
		PopMe();
	}
}
