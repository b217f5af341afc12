using System;
using online.common.services;
using online.common.services.accounts;
using TalviNia.BentoIdentity;
using TalviNia.Tags;

/// <summary>
/// Bento's data transfer screen: the identity the player signed in with already belongs to another account. The screen
/// shows that account's progress beside this device's, and the player chooses to switch to it, to keep this device's
/// progress (the identity moves to it), or to cancel.
/// </summary>
public class DataTransferScreen : UIScreen
{
	private Action onCancel;
	private Action onSwitch;
	private Action onKeep;

	public void Init(UserInfo existingUser, SaveGameDescription saveGameDesc, Action onCancel, Action onSwitch, Action onKeep)
	{
		this.onCancel = onCancel;
		this.onSwitch = onSwitch;
		this.onKeep = onKeep;

		DataTransferScreenDecorator decorator = GetComponentInChildren<DataTransferScreenDecorator>(true);
		if (decorator != null)
		{
			decorator.InitUser(existingUser);
			if (saveGameDesc != null)
			{
				decorator.InitSaveGameDesc(saveGameDesc);
			}
		}
	}

	// The identity of wrapperType is signed in on this device: switching logs in to its account, keeping moves it to this one.
	public void Init(BentoSocial.WrapperType wrapperType, UserInfo existingUser, SaveGameDescription saveGameDesc)
	{
		ExternalIdentity identity = new ExternalIdentity(wrapperType);
		AuthData authData = BentoSocial.GetAuthData(wrapperType);
		IdentityAuthData identityAuthData = authData != null ? new IdentityAuthData(authData.id, authData.authToken) : null;
		Init(existingUser, saveGameDesc, Close,
			delegate
			{
				Close();
				if (identityAuthData != null)
				{
					identity.Switch(result => { }, identityAuthData);
				}
			},
			delegate
			{
				Close();
				if (identityAuthData != null)
				{
					identity.Link(result => { }, identityAuthData, true);
				}
			});
	}

	// The player signed in by email and password: switching logs in to that account, keeping stays on this one.
	public void Init(BentoSocial.WrapperType wrapperType, string email, string password, UserInfo existingUser, SaveGameDescription saveGameDesc)
	{
		Init(existingUser, saveGameDesc, Close,
			delegate
			{
				Close();
				GameAccountManager.Instance.SwitchAccountByEmail(email, password);
			},
			Close);
	}

	private void Close()
	{
		ScreenManager.Instance.PopScreen<DataTransferScreen>();
	}

	[RagTagButton("Cancel_Btn")]
	public void OnCancel()
	{
		if (onCancel != null)
		{
			onCancel();
		}
	}

	[RagTagButton("Switch_Btn")]
	public void OnSwitch()
	{
		if (onSwitch != null)
		{
			onSwitch();
		}
	}

	[RagTagButton("Keep_Btn")]
	public void OnKeep()
	{
		if (onKeep != null)
		{
			onKeep();
		}
	}
}
