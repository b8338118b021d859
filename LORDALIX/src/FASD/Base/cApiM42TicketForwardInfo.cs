/*
 * Describes forwarding tickets, with a comment, to a role or a user, both null by default. Each
 * cTicket pairs a string Item1 with a Guid Item2.
 */
using System;
using System.Collections.Generic;

namespace LORDALIX.FASD.Base
{
    public class cApiM42TicketForwardInfo
    {
        public List<cTicket> Tickets { get; set; }
        public Guid? RoleId { get; set; } = null;
        public Guid? UserId { get; set; } = null;
        public string Comments { get; set;}

        public class cTicket
        {
            public System.String Item1 { get; set; }
            public System.Guid Item2 { get; set; }
        }


    }
}
