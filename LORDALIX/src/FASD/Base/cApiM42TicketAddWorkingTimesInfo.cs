/*
 * Describes working time to book on the tickets in ObjectIds, which starts empty. Every other
 * value is nullable or a reference, so a value the caller leaves unset stays null.
 */
using System;
using System.Collections.Generic;

namespace LORDALIX.FASD.Base
{
    public class cApiM42TicketAddWorkingTimesInfo
    {
        public List<Guid> ObjectIds { get; set; } = new List<Guid>();
        public Guid? TypeId { get; set; }
        public int? Minutes { get; set; }
        public string Description { get; set; }
        public int? ActivityType { get; set; }
        public DateTime? Begin { get; set; }
        public DateTime? End { get; set; }
    }
}
