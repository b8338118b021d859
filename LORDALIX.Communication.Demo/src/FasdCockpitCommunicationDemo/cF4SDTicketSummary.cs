/*
 * Basic ticket fields, which the detailed ticket extends; Status uses an enum from the base
 * library.
 */
using LORDALIX.FASD.Base;
using System;

namespace FasdCockpitCommunicationDemo
{
    public class cF4SDTicketSummary
    {
        public Guid Id { get; set; }
        public string Name { get; set; }
        public string Summary { get; set; }
        public enumTicketStatus Status { get; set; }
    }
}
