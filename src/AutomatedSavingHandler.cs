/*
 * Tracks inventory and gacha management sessions from the inventory client's events, counts the
 * commands added during a session, and asks the injected IServerRequestable to send an update once
 * enough commands build up, once TimeToSave seconds pass, when the app loses focus, or on quit.
 * Initialize must supply serverRequestable before any request can go out, and AddListeners
 * subscribes the handlers once. While a command batch is open, the count and time triggers wait.
 * If a request sent on losing focus is still pending when focus returns, the item transaction
 * system is restarted behind a blocking screen and the data is reloaded.
 */
using System.Collections;
using LornetroItemTxClient = blackcomb.client.services.inventory.BlackcombItemTxClient;
using LornetroOnlineManager = BlackcombOnlineManager;
using online.common.services.itemtx;
using UnityEngine;

internal class AutomatedSavingHandler : Singleton<AutomatedSavingHandler>
{
    /// <summary>
    /// A value of zero or less turns the time trigger off, because Update also requires TimeToSave
    /// &gt; 0.
    /// </summary>
    public float TimeToSave = 300.0f; // in seconds
    /// <summary>
    /// A value of zero or less turns the count trigger off through HasEnoughCommands.
    /// </summary>
    public int CommandCountToSave = 30; // in command
    public bool IsEnabled { get; set; } = false;

    private IServerRequestable serverRequestable;
    private LornetroItemTxClient inventoryClient;

    /// <summary>
    /// Stops AddListeners from subscribing twice and tells OnDestroy whether there is anything to
    /// unsubscribe.
    /// </summary>
    private bool isInitialized;
    private bool isManaging;

    private float beginTime;
    private int commandCount;
    private bool isBatch;
    /// <summary>
    /// Set when the focus-loss request is sent, and cleared by WaitForServerResponse once the
    /// response arrives.
    /// </summary>
    private bool didCallServer;

    public static new void ResetStaticVariables()
    {
        Singleton<AutomatedSavingHandler>.SingletonResetStaticVariables();
    }

    private void Awake()
    {
        IsEnabled = false;
    }

    public void Initialize(IServerRequestable serverRequestable)
    {
        this.serverRequestable = serverRequestable;
    }

    public void AddListeners()
    {
        if (isInitialized)
        {
            return;
        }

        LornetroItemTxClient inventoryClient = LornetroOnlineManager.Instance.Client.InventoryClient;
        // Inventory and gacha sessions share the same handlers, so beginning either one resets the
        // counters.
        inventoryClient.OnBeginInventoryManagement += OnBeginHandler;
        inventoryClient.OnEndInventoryManagement += OnEndHandler;
        inventoryClient.OnBeginGachaManagement += OnBeginHandler;
        inventoryClient.OnEndGachaManagement += OnEndHandler;
        inventoryClient.OnCommandAdded += OnCommandHandler;
        inventoryClient.OnGachaTicketAdded += OnCommandHandler;
        inventoryClient.OnCommandBatch += OnCommandBatchHandler;

        isInitialized = true;
    }

    protected override void OnDestroy()
    {
        // Unsubscribes only if the listeners were added and GameAccountManager still exists.
        if (isInitialized && GameAccountManager.Exists)
        {
            LornetroItemTxClient inventoryClient = LornetroOnlineManager.Instance.Client.InventoryClient;
            if (inventoryClient != null)
            {
                inventoryClient.OnBeginInventoryManagement -= OnBeginHandler;
                inventoryClient.OnEndInventoryManagement -= OnEndHandler;
                inventoryClient.OnBeginGachaManagement -= OnBeginHandler;
                inventoryClient.OnEndGachaManagement -= OnEndHandler;
                inventoryClient.OnCommandAdded -= OnCommandHandler;
                inventoryClient.OnGachaTicketAdded -= OnCommandHandler;
                inventoryClient.OnCommandBatch -= OnCommandBatchHandler;
            }
        }

        isInitialized = false;
        base.OnDestroy();
    }

    private void OnBeginHandler()
    {
        // Each session measures its time and command thresholds from zero.
        beginTime = Time.time;
        isManaging = true;
        commandCount = 0;
        isBatch = false;
    }

    private void OnEndHandler()
    {
        isManaging = false;
    }

    private void OnCommandHandler()
    {
        // Commands are still counted during a batch. With CommandCountToSave at 30 and 35 commands
        // added in a batch, the closing OnCommandBatchHandler(false) sees 35 >= 30 and sends one
        // request.
        ++commandCount;
        if (!isBatch && HasEnoughCommands())
        {
            TrySendUpdateRequest();
        }
    }

    private bool HasEnoughCommands()
    {
        return commandCount >= CommandCountToSave && CommandCountToSave > 0;
    }

    private void OnCommandBatchHandler(bool isStart)
    {
        isBatch = isStart;
        if (!isStart && HasEnoughCommands())
        {
            TrySendUpdateRequest();
        }
    }

    private void Update()
    {
        if (!IsEnabled || !isManaging)
        {
            return;
        }

        // check time
        if (!isBatch && Time.time - beginTime > TimeToSave && TimeToSave > 0)
        {
            // reset time
            beginTime = Time.time;
            // The timer restarts even if TrySendUpdateRequest declines. For example, with a start
            // at 10s and TimeToSave at 300, the first attempt comes on the first frame after 310s,
            // and the next one about 300s later.
            TrySendUpdateRequest();
        }
    }

    private void OnApplicationFocus(bool isFocused)
    {
        if (!isFocused)
        {
            // anticipate token error
            didCallServer = TrySendUpdateRequest();
        }
        else if (didCallServer)
        {
            // reset contract
            didCallServer = false;
            // The request sent on losing focus has not finished yet, so the item transaction
            // system is started again.
            StartCoroutine(CallStartItemTx());
        }
    }

    private void OnApplicationQuit()
    {
        TrySendUpdateRequest();
    }

    /// <summary>
    /// Blocks input, waits, then starts the item transaction system. On success it caches the
    /// response, unblocks input and reloads data. On failure it unblocks input and shows a popup.
    /// </summary>
    private IEnumerator CallStartItemTx()
    {
        BlockInput();

        // wait for 0.5s counts as delay
        yield return new WaitForSeconds(0.5f);

        LornetroOnlineManager.Instance.Client.ItemTxClient.ItemTxSystemStart()
        .WithSuccessHandler(delegate (StartItemTxSystemResponse resp)
        {
            LornetroOnlineManager.Instance.Client.ItemTxClient.CacheItemTxData(resp);
            UnblockInput();
            serverRequestable.ReloadData();
        })
        .WithFailureHandler(delegate (online.client.bootstrap.IRequestInfo failedRequest, int reason, string description)
        {
            UnblockInput();
            ScreenManager.Instance.PushScreen<GenericPopupOne>().Fill("We can't sync your commands with our system right now, please try again in a bit.", "INVENTORY UPDATE", null, false, false);
            return false;
        })
        .Execute(120);
    }

    private bool TrySendUpdateRequest()
    {
        // Sends nothing when the handler is disabled, no session is open, or no commands were
        // counted.
        if (!IsEnabled || !isManaging || commandCount == 0)
        {
            return false;
        }

        // Prevents a second request while one is still waiting for its response.
        if (serverRequestable.IsWaitingForResponse)
        {
            return false;
        }

        serverRequestable.SendUpdateRequest(true, true);
        // Polls every frame until the response arrives.
        StartCoroutine(WaitForServerResponse());
        return true;
    }

    private IEnumerator WaitForServerResponse()
    {
        while (serverRequestable.IsWaitingForResponse)
        {
            yield return null;
        }
        didCallServer = false;
    }
    
    private void BlockInput()
    {
        ScreenManager.Instance.DisableInput();
        ScreenManager.Instance.PushScreen<BlockingScreen>();
    }

    private void UnblockInput()
    {
        // Pops only a BlockingScreen that is on top and leaves any other top screen in place.
        // Input is re-enabled either way.
        if (ScreenManager.Instance.GetTopScreen() is BlockingScreen)
        {
            ScreenManager.Instance.PopScreen<BlockingScreen>();
        }
        ScreenManager.Instance.EnableInput();
    }
}
