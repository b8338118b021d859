/*
 * Plain data holders for agent API connection settings, a server with its display name, and
 * switches for closing and editing tickets, grouped by cCockpitConfiguration.
 */
namespace LORDALIX.FASD.Base
{
    public class cAgentApiConfiguration
    {
        public string LogonUrl { get; set; }
        public string ApiUrl { get; set; }
        public string ClientId { get; set; }
        public string ClientSecret { get; set; }
        public int? OrganizationCode { get; set; }
    }

    public class cM42ServerConfiguration
    {
        public string Server { get; set; }
        public string DisplayName { get; set; }
    }
    public class cF4sdTicketSupport
    {
        public bool CloseTicket { get; set; }
        public bool EditTicket { get; set; }
    }

}
