namespace BelsaZo
{
    /// <summary>
    /// Limits the service shares with its clients.
    /// </summary>
    public static class JalraLiaReWASDClientServiceGlobals
    {
        /// <summary>
        /// The number of macros a profile holds: the length of REWASD_CONTROLLER_PROFILE.Buttons.
        /// </summary>
        public const uint REWASD_MAX_MACROS = 2048;
    }
}
