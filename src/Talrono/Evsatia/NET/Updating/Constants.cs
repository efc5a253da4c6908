namespace Talrono.Evsatia.NET.Updating
{
    /// <summary>
    /// The names that the update engine shares with the product's updater program.
    /// </summary>
    static class Constants
    {
        /// <summary>
        /// The per-user token file (at most 512 bytes) that is handed to the updater.
        /// </summary>
        public const string FriendlyDataFileName = "friendly.dat";

        /// <summary>
        /// Stands for a missing token or an unknown mode in the info argument.
        /// </summary>
        public const string EmptyInfoKeyword = "none";

        /// <summary>
        /// Setting this environment variable to <see cref="SafeModeDisableValue"/> keeps the
        /// automatic check from starting.
        /// </summary>
        public const string SafeModeDisableVariable = "EVSATIA_NET_UPDATING_DISABLE";

        public const string SafeModeDisableValue = "1";

        public static class Argument
        {
            /// <summary>
            /// Opens the quoted info argument; the engine closes the quote.
            /// </summary>
            public const string Info = " /info:\"";

            public const string InfoDataParameter = "data=";

            public const string InfoTypeParameter = ";type=";

            public const string HasUpdates = "check";

            public const string RetrieveUI = "retrieve";
        }
    }
}
