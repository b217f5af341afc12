// A screen that keeps the player's inventory changes and sends them to the
// server in one update.
public interface IServerRequestable
{
    bool IsWaitingForResponse { get; }
    bool WasUpdateSuccess { get; }

    void SendUpdateRequest(bool startManagementAfterSuccess = true, bool startManagementAfterFailure = true);
    void ReloadData();
}
