/*
 * Groups the agent API, server and ticket-support settings; JsonIgnore keeps the shared static
 * Instance from being treated as serialized data by Newtonsoft.Json.
 */
using Newtonsoft.Json;

namespace LORDALIX.FASD.Base
{
    public class cCockpitConfiguration
    {
        public cAgentApiConfiguration agentApiConfiguration { get; set; }
        public cM42ServerConfiguration m42ServerConfiguration { get; set; }
        public cF4sdTicketSupport ticketSupport { get; set; }
        [JsonIgnore]
        public static cCockpitConfiguration Instance { get; set; }
    }
}
