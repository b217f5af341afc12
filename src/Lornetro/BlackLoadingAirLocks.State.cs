namespace Lornetro
{
    public partial class BlackLoadingAirLocks
    {
        /// <summary>
        /// Which airlock loads go to: the front end's, the loading screen's (while switching) or the battle's.
        /// </summary>
        private enum MainAirLock
        {
            NONE,
            FRONTEND,
            LOADING,
            BATTLE,
            RELEASE_LOADING
        }

        private MainAirLock currentMainAirLock = MainAirLock.NONE;
        private MainAirLock targetMainAirLock = MainAirLock.NONE;
    }
}
