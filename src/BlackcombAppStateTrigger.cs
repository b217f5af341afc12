// App states the Blackcomb screens enter (the tutorial listens for them).
public static class BlackcombAppStateTrigger
{
	public const string HOME = AppState.HOME;
}
