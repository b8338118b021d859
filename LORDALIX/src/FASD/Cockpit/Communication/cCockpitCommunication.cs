/*
 * Plain data holders for the cockpit: the result of a connection check, plus parameter sets for
 * searching by phone, by computer and domain, by user SIDs, and for tickets. They carry no logic,
 * and every member is an auto-property.
 */
using LORDALIX.FASD.Base;
using LORDALIX.Logging;

namespace LORDALIX.FASD.Cockpit.Communication
{
    #region Search
    /// <summary>
    /// Bundles the connection status, a demo flag and the API connection details returned by one
    /// check.
    /// </summary>
    public class cCheckConnectionResult
    {
        public enumConnectionStatus ConnectionStatus { get; set; }
        public bool IsDemo { get; set; }
        public cFasdApiConnectionInfo ApiConnectionInfo { get; set; }
    }

    public class cPhoneSearchParameters
    {
        public string phone { get; set; }
        public string name { get; set; }
    }

    public class cComputerDomainSearchParameters
    {
        public string name { get; set; }
        public string domain { get; set; }
    }

    public class cUserSidSearchParameters
    {
        public string name { get; set; }
        public string sids { get; set; }
    }

    public class cTicketSearchParameters
    {
        public string ticketName { get; set; }
        public string ticketId { get; set; }
        public string userName { get; set; }
        public string sids { get; set; }
    }
    #endregion Search

}
