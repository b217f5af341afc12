// Class: GARLETORLive2DLoader
//
// Whether the 2D character models of the story being shown have finished loading.
//
public static class GARLETORLive2DLoader
{
	public static bool LOADING_COMPLETE = true;
}
