/*
 * Single multiplayer controller that wires up the network manager, tracks the host role, seed and
 * readiness, and switches between state components. Connect initializes on first use, enters the
 * matchmaking state and then connects. Joining a room sets the player sequence and the host flag.
 * Both sides then report readiness, and only the host starts the round, once it and its opponent
 * are both ready.
 */
using System;
using UnityEngine;
using GARLETOR.SkyNet;
using blackcomb.common.services.players;
using common.x.tinyjson;

using common.x.tinyjson.types;

public class BlackMultiplayer : MonoBehaviour
{
    /// <summary>
    /// Static, so the guard holds across instances: a later instance's Awake removes that component
    /// until ResetStaticVariables clears the flag.
    /// </summary>
    private static bool isCreated;
    /// <summary>
    /// Also static, so after the first Connect, later instances skip Initialize until
    /// ResetStaticVariables runs.
    /// </summary>
    private static bool isInit;
    
    public bool isOnline { get; private set; }
    
    public int MyPlayerSequence { get; set; }
    public bool IsHost { get; private set; }
    
    public int matchSeed { get; set; }
    
    public PlayerPartyRecord opponentPlayerParty { get; set; }
    
    private SkyNetManager skyNetManager;
    public int PlayerId { get { return skyNetManager.Peer.Id; } }

    public bool isGameReady {get;set;}
    public bool isOpponentGameReady {get;set;}

    public Action OnRoomJoined;
    public Action OnRoundStarted;
    
    private bool autoJoin;
    
    private AbstractMutliplayerState state;

    public BlackMultiplayer()
    {
        
    }
    
    #region MonoBehaviour Methods

    private void Awake()
    {
        if(isCreated)
        {
            // Removes only this component, not its GameObject; isCreated is set below in either
            // case.
            DestroyImmediate(this);
        }
        else
        {
            DordaLia.NFDontDestroyOnLoadObjects.AddObject(this);
        }
        isCreated = true;
    }

    private void Start()
    {
		
    }
	
	private void OnDestroy()
	{
		// skyNetManager is assigned only by Initialize, so an instance that never connected has
		// nothing to unsubscribe.
		if(skyNetManager != null)
		{
			RemoveListeners();
		}
	}

    #endregion MonoBehaviour Methods

    public static void ResetStaticVariables()
    {
        isCreated = false;
        isInit = false;
    }

    /// <summary>
    /// Order matters: the synchro and both states' Init run before AddListeners subscribes. Both
    /// state components must be on this GameObject, or GetComponent returns null and Init fails.
    /// </summary>
    public void Initialize()
    {
        SkyNetPhoton photon = GetComponentInChildren<SkyNetPhoton>();
        skyNetManager = BlackcombServiceLocator.Get<SkyNetManager>();
        skyNetManager.Init(photon);
        skyNetManager.SetSynchro(new SynchroTurnBased(skyNetManager));

        InitializeComponents();
        AddListeners();

        isInit = true;
    }

    private void InitializeComponents()
    {
        AbstractMutliplayerState matchmake = GetComponent<MatchmakeMultiplayer>();
        matchmake.Init(this, skyNetManager);

        AbstractMutliplayerState gameplay = GetComponent<GameplayMultiplayer>();
        gameplay.Init(this, skyNetManager);
    }

    private void AddListeners()
    {
        skyNetManager.OnConnected += OnSkyNetConnected;
        skyNetManager.OnConnectedFailure += OnSkyNetConnectedFailure;
        skyNetManager.OnDisconnected += OnSkyNetDisconnected;
        skyNetManager.OnRoomJoined += OnSkyNetRoomJoined;

        skyNetManager.OnPeerGameReady += OnPeerGameReadyHandler;

        skyNetManager.OnRoundStarted += OnRoundStartedHandler;
    }

    private void RemoveListeners()
    {
        skyNetManager.OnConnected -= OnSkyNetConnected;
        skyNetManager.OnConnectedFailure -= OnSkyNetConnectedFailure;
        skyNetManager.OnDisconnected -= OnSkyNetDisconnected;
        skyNetManager.OnRoomJoined -= OnSkyNetRoomJoined;

        skyNetManager.OnPeerGameReady -= OnPeerGameReadyHandler;

        skyNetManager.OnRoundStarted -= OnRoundStartedHandler;
    }

    #region Public Interface

    public void Connect()
    {
        isOnline = true;
        if(!isInit)
        {
            Initialize();
        }

        // The state is switched before connecting, so the matchmaking listeners are already in
        // place when connection events arrive.
        ChangeState<MatchmakeMultiplayer>();

        skyNetManager.Connect();
    }

    public void Disconnect()
    {
        isOnline = false;
        IsHost = false;
        MyPlayerSequence = 0;
        matchSeed = 0;

        skyNetManager.Disconnect();
    }

    /// <summary>
    /// The outgoing state is disabled and unsubscribed before the new one subscribes, so its
    /// handlers stop firing; T must be a component on this GameObject.
    /// </summary>
    public void ChangeState<T>() where T : AbstractMutliplayerState
    {
        if(state != null)
        {
            state.enabled = false;

            state.RemoveListeners();
            state.Disable();
        }
        state = GetComponent<T>();
        state.enabled = true;
        
        state.AddListeners();
        state.Enable();
    }

    #endregion Public Interface

    #region Private Interface

    private void CheckForGameStart()
    {
        // The round starts only on the host, and only once both flags are set, whichever of
        // OnGameReady or the peer-ready event comes last.
        if(IsHost && isGameReady && isOpponentGameReady)
        {
            skyNetManager.StartRound();
        }
    }

    #endregion Private Interface

    #region Event Handling

    void OnSkyNetConnected()
    {
		
    }

    void OnSkyNetConnectedFailure()
    {
		
    }

    void OnSkyNetDisconnected()
    {

    }

    void OnSkyNetRoomJoined()
    {
        // The peer count at join time gives the sequence: the first to join sees a count of 1 and
        // becomes host, and a second joiner sees 2.
        MyPlayerSequence = skyNetManager.GetPeerList().Count;
        if(MyPlayerSequence == 1)
        {
            IsHost = true;
        }
        else
        {
            IsHost = false;
        }

        if(OnRoomJoined != null)
        {
            OnRoomJoined();
        }
    }

    void OnPeerGameReadyHandler(int peerId)
    {
        // Any peer's ready event marks the opponent ready; peerId is not checked.
        isOpponentGameReady = true;
        CheckForGameStart();

    }

    void OnRoundStartedHandler()
    {
        if(OnRoundStarted != null)
        {
            OnRoundStarted();
        }
        
    }

    public bool IsRoundRunning()
    {
        return skyNetManager.IsRoundRunning;
    }

    public void OnGameReady() 
    {
        isGameReady = true;
        // Only the non-host sends its ready signal, since the host is the side that waits for it.
        if(!IsHost)
        {
            skyNetManager.SendGameReady();
        }

        CheckForGameStart();
    }

    #endregion Event Handling

    /// <summary>
    /// Needs at least two peers. With MyPlayerSequence 1 this returns peer 0's name; otherwise it
    /// returns peer 1's.
    /// </summary>
    public string GetPlayerOneName()
    {
        if(MyPlayerSequence == 1)
        {
            return skyNetManager.GetPeerList()[0].Name;
        }
        else
        {
           return skyNetManager.GetPeerList()[1].Name;
        }
    }

    public string GetPlayerTwoName()
    {
        // Mirror of GetPlayerOneName. For sequence 1, player one is peer 0 and player two is peer
        // 1; for sequence 2 they are reversed.
        if (MyPlayerSequence == 2)
        {
            return skyNetManager.GetPeerList()[0].Name;
        }
        else
        {
            return skyNetManager.GetPeerList()[1].Name;
        }
    }
}
