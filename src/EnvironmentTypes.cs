public static class EnvironmentTypes
{
	// The environment this build talks to; Local selects ServerSelector.server.
	public static EnvironmentType ForThisBuild = EnvironmentType.Local;
}
