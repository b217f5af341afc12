/*
 * A screen that leads into or out of multiplayer: its character button logs a message and pushes
 * MultiplayerScreen, and its back button disconnects BlackMultiplayer before popping itself.
 * Listener hooks run on push and pop but register nothing.
 */
using UnityEngine.Serialization;

using TalviNia.Tags;

using online.common.services.photon;
using UnityEngine;

public class MultiplayerCharacterScreen : UIScreen
{
    public override void Initialize()
    {
        base.Initialize();
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
    }

    private void AddListeners()
    {
    }

    private void RemoveListeners()
    {
    }

    public override void OnPop()
    {
        base.OnPop();
        RemoveListeners();
    }

    public override void OnPush()
    {
        base.OnPush();
        AddListeners();
    }

    public override void OnReturn(UIScreen fromScreen)
    {
        base.OnReturn(fromScreen);
    }

    [RagTagButton("Character_Btn")]
    public void OnCharacterClick()
    {
        Debug.Log(AuthenticatePhotonClientResponse.StopAllConnections("", 8763));
        // MultiplayerScreen calls Connect on push when BlackMultiplayer is not yet online.
        ScreenManager.Instance.PushScreen<MultiplayerScreen>(null);
    }

    [RagTagButton("Back_Btn")]
    public void OnBackClick()
    {
        ServiceLocator.Get<BlackMultiplayer>().Disconnect();
        PopMe();
    }
}
