/*
 * Plain data model of a detailed ticket, which adds dates, creation source, texts, classification,
 * links and a journal to the inherited summary fields; it holds no logic.
 */
using System;
using System.Collections.Generic;

namespace FasdCockpitCommunicationDemo
{
    public class cF4SDTicket : cF4SDTicketSummary
    {
        public string AffectedUser { get; set; }
        public string Asset { get; set; }

        /// <summary>
        /// Age in fractional days, stored apart from CreationDate; nothing here keeps the two
        /// consistent.
        /// </summary>
        public double CreationDaysSinceNow { get; set; }

        public DateTime CreationDate { get; set; }

        /// <summary>
        /// Nullable, unlike the creation pair, so a ticket without a closing can leave both null.
        /// </summary>
        public double? ClosingDaysSinceNow { get; set; }
        public DateTime? ClosingDate { get; set; }

        public enum enumTicketCreationSource
        {
            /// <summary>
            /// Unknown is -1, outside the 0 to 3 range of the known sources.
            /// </summary>
            Unknown = -1,
            Portal = 0,
            Mail = 1,
            Phone = 2,
            F4SD = 3
        }

        public enumTicketCreationSource CreationSource { get; set; }
        public string Description { get; set; }

        public string DescriptionHtml { get; set; }

        public int Priority { get; set; }
        public string Classification { get; set; }
        public string Category { get; set; }

        public string Solution { get; set; }
        public string SolutionHtml { get; set; }


        public Dictionary<string, string> DirectLinks { get; set; }

        public class cTicketJournalItem
        {
            public double CreationDaysSinceNow { get; set; }
            public DateTime CreationDate { get; set; }
            public string Header { get; set; }
            public string CreatedBy { get; set; }
            public string Description { get; set; }
            public string DescriptionHtml { get; set; }
            public bool IsVisibleForUser { get; set; }
        }

        /// <summary>
        /// Entries keep list order; the list stays null until set, since nothing here initialises
        /// it.
        /// </summary>
        public List<cTicketJournalItem> JournalItems { get; set; }
    }
}
