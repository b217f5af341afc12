/*
 * Gameplay-phase state component. While it is the active state, it subscribes to the network
 * manager's disconnect, player and room-left events, and on Enable it restores the manager's
 * default message handler.
 */
using System;
using UnityEngine;
using GARLETOR.SkyNet;

public class GameplayMultiplayer : AbstractMutliplayerState
{
    /// <summary>
    /// Guards against a second instance: a later Awake destroys its own component, and OnDestroy
    /// clears the flag.
    /// </summary>
    private static bool isCreated;

    public Action OnRoundStarted;

    public GameplayMultiplayer()
    {
        
    }
    
    #region MonoBehaviour Methods
    
    private void Awake()
    {
        if(isCreated)
        {
            DestroyImmediate(this);
        }
        isCreated = true;
    }
	
	private void OnDestroy()
	{
		// skyNetManager is set only by Init, so an uninitialized instance skips unsubscribing.
		if(skyNetManager != null)
		{
			RemoveListeners();
		}
        isCreated = false;
	}
	
	#endregion MonoBehaviour Methods
	
    public static void ResetStaticVariables()
    {

    }
	
    #region Public Interface

    public override void AddListeners()
    {
        skyNetManager.OnDisconnected += OnSkyNetDisconnected;
        skyNetManager.OnPlayerConnected += OnSkyNetPlayerConnected;
        skyNetManager.OnPlayerDisconnected += OnSkyNetPlayerDisconnected;
        skyNetManager.OnRoomLeft += OnSkyNetRoomLeft;
    }
    
    public override void RemoveListeners()
    {
        skyNetManager.OnDisconnected -= OnSkyNetDisconnected;
        skyNetManager.OnPlayerConnected -= OnSkyNetPlayerConnected;
        skyNetManager.OnPlayerDisconnected -= OnSkyNetPlayerDisconnected;
        skyNetManager.OnRoomLeft -= OnSkyNetRoomLeft;
    }
    
    /// <summary>
    /// Runs after AddListeners in ChangeState and resets message handling for the gameplay phase.
    /// </summary>
    public override void Enable()
    {
        skyNetManager.SetDefaultMessageHandler();
    }
    
    public override void Disable() 
    {
        
    }

    #endregion Public Interface
    
    #region Event Handling

    void OnSkyNetDisconnected()
    {
		
    }

    void OnSkyNetPlayerConnected(Peer peer)
    {

    }

    void OnSkyNetPlayerDisconnected(Peer peer)
    {
        
    }

    void OnSkyNetRoomLeft()
    {

    }

    #endregion Event Handling
}
