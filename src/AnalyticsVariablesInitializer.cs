/// <summary>
/// Forwards analytics variable setup for the given user id straight to
/// LeanplumVariablesInitializer.Initialize.
/// </summary>
public static class AnalyticsVariablesInitializer {

    public static void Initialize(string userId) {
        LeanplumVariablesInitializer.Initialize(userId);
    }
}
