/*
 * Runs the two-player matchmaking handshake. Init must come before AddListeners or Enable, because
 * it creates the handler and sender they use. When the host has two peers, it draws a seed, stores
 * it and sends it. The guest stores the seed and acknowledges it, and on that acknowledgement the
 * host sends its party. The guest stores the host's party and answers with its own. The host
 * stores the guest's party, sends prepare-game and switches to the gameplay state.
 */
using GARLETOR.SkyNet;
using System;
using UnityEngine;

public class MatchmakeMultiplayer : AbstractMutliplayerState
{
    /// <summary>
    /// Static flag shared by every instance; Awake destroys any component created while it is set.
    /// </summary>
    private static bool isCreated;

    private MatchmakeMessageSender sender;
    private MatchmakeMessageHandler handler;

    public Action OnRoomJoined;

    private const int PLAYER_COUNT_REQUIRED = 2;
    public const string DEFAULT_PLAYER_NAME = "Nameless";
    public const string DEFAULT_ROOM_NAME = "Nameless game";

    void Awake()
    {
        if (isCreated)
        {
            DestroyImmediate(this);
        }
        isCreated = true;
    }
    void Start()
    {
    }
    void OnDestroy()
    {
        // Unsubscribing needs a manager to detach from, so it is skipped when none was assigned.
        if (skyNetManager != null)
        {
            RemoveListeners();
        }
        isCreated = false;
    }

    public override void Init(BlackMultiplayer multiplayer, SkyNetManager skyNetManager)
    {
        base.Init(multiplayer, skyNetManager);

        handler = new MatchmakeMessageHandler(this, multiplayer, skyNetManager);
        sender = new MatchmakeMessageSender(skyNetManager);
    }

    public override void AddListeners()
    {
        multiplayer.OnRoomJoined += OnMultiplayerRoomJoined;

        skyNetManager.OnDisconnected += OnSkyNetDisconnected;
        skyNetManager.OnPlayerConnected += OnSkyNetPlayerConnected;
        skyNetManager.OnPlayerDisconnected += OnSkyNetPlayerDisconnected;
        skyNetManager.OnRoomCreatedFailure += OnSkyNetRoomCreatedFailure;
        skyNetManager.OnRoomLeft += OnSkyNetRoomLeft;
    }

    public override void RemoveListeners()
    {
        multiplayer.OnRoomJoined -= OnMultiplayerRoomJoined;

        skyNetManager.OnDisconnected -= OnSkyNetDisconnected;
        skyNetManager.OnPlayerConnected -= OnSkyNetPlayerConnected;
        skyNetManager.OnPlayerDisconnected -= OnSkyNetPlayerDisconnected;
        skyNetManager.OnRoomCreatedFailure -= OnSkyNetRoomCreatedFailure;
        skyNetManager.OnRoomLeft -= OnSkyNetRoomLeft;
    }

    /// <summary>
    /// While enabled, incoming SkyNet messages go to this state's handler; Disable restores the
    /// default handler.
    /// </summary>
    public override void Enable()
    {
        skyNetManager.SetMessageHandler(handler);
    }
    public override void Disable()
    {
        skyNetManager.SetDefaultMessageHandler();
    }

    public void Host(string roomName)
    {
        HostOptions options = new HostOptions
        {
            isPublic = true,
            maxPlayers = PLAYER_COUNT_REQUIRED
        };
        skyNetManager.Host(roomName, options);
    }

    public void HostRandom()
    {
        skyNetManager.Host(null, null);
    }

    public void Join(string roomName = null)
    {
        skyNetManager.Join(roomName);
    }

    public void JoinRandom()
    {
        skyNetManager.Join(null);
    }

    private void CheckForStartRound()
    {
        // Called both on joining a room and on each peer connecting, so whichever event comes last
        // triggers the round. Only the host generates the seed.
        if (multiplayer.IsHost && skyNetManager.GetPeerList().Count >= PLAYER_COUNT_REQUIRED)
        {
            PrepareRound();
        }
    }

    private void PrepareRound()
    {
        // The int overload excludes the upper bound, so the seed falls in 0 to int.MaxValue - 1.
        // It is stored locally before sending so both sides use the same value.
        int seed = UnityEngine.Random.Range(0, int.MaxValue);

        multiplayer.matchSeed = seed;
        sender.SendSeed(seed);
    }

    private void OnSkyNetDisconnected()
    {
    }

    private void OnMultiplayerRoomJoined()
    {
        CheckForStartRound();

        if (OnRoomJoined != null)
        {
            OnRoomJoined();
        }
    }

    private void OnSkyNetPlayerConnected(Peer peer)
    {
        CheckForStartRound();
    }

    private void OnSkyNetPlayerDisconnected(Peer peer)
    {
    }

    private void OnSkyNetRoomCreatedFailure()
    {
    }

    private void OnSkyNetRoomLeft()
    {
    }

    public void SetOpponentCharacters(blackcomb.common.services.players.PlayerPartyRecord player)
    {
        multiplayer.opponentPlayerParty = player;

        // The host receives the guest's party last, so it ends the handshake. The guest receives
        // the host's party first and replies with its own.
        if (multiplayer.IsHost)
        {
            sender.SendPrepareGame();
            PrepareGame();
        }
        else
        {
            SendParty();
        }
    }

    public void SetSeed(int seed)
    {
        multiplayer.matchSeed = seed;

        // Only the guest acknowledges, so a host receiving a seed does not start a loop.
        if (!multiplayer.IsHost)
        {
            sender.SendSeedAck();
        }
    }

    public void SeedAck()
    {
        if (multiplayer.IsHost)
        {
            SendParty();
        }
    }

    private void SendParty()
    {
        bool IsApvpEnabled = APVPMatchManager.Instance.IsAPVPEnabled;
        blackcomb.common.services.players.PlayerPartyRecord sim1 = InventoryTools.BuildSimPlayer(IsApvpEnabled);
        sender.SendCharacter(sim1);
    }

    public void PrepareGame()
    {
        multiplayer.ChangeState<GameplayMultiplayer>();
        // The state switches before the loading screen starts, so gameplay messages reach the new
        // state.
        SceneTransitioner.Instance.LoadScene<SceneLoadingScreen, GameplayScreen>("ᠥ᠆᠈\u180D᠀᠇\u180Eᠺ᠊\u180C᠇\u180C", "ₛ₡₥ₜ₭₻₼", false, true, null);
    }
}
