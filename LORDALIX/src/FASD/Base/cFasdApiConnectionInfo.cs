namespace LORDALIX.FASD.Base
{
    public class cFasdApiConnectionInfo
    {
        public string ServerVersion { get; set; }
        public string MinCockpitVersion { get; set; }

        /// <summary>
        /// The current revision number of the server configuration.
        /// </summary>
        public ulong ConfigRevision { get; set; }
        public bool SupportAuthorisation { get; set; }


    }
}
