namespace GARLETOR
{
	/// <summary>
	/// The debug tools' state for the session.
	/// </summary>
	public static class GARLETORDebugManager
	{
		/// <summary>
		/// Turns the debug displays off again, as at the start of the app.
		/// </summary>
		public static void ResetStaticVariables()
		{
			OnScreenDebugInfo.show = false;
		}
	}
}
