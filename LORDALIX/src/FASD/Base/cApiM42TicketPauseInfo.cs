/*
 * Carries a request to pause the tickets in ObjectIds until ReminderDate, with a comment, a
 * numeric reason and an escalation flag. ObjectIds starts as an empty list.
 */
using System;
using System.Collections.Generic;

namespace LORDALIX.FASD.Base
{
    public class cApiM42TicketPauseInfo
    {
        public List<Guid> ObjectIds { get; set; }
         public DateTime ReminderDate { get; set; }
        public string Comments { get; set; }
        public int Reason { get; set; }
        public bool NotEscalateWhilePaused { get; set; }

        public cApiM42TicketPauseInfo()
        {
            ObjectIds = new List<Guid>();
        }
    }
}
