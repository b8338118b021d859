/*
 * Collects the fields of a ticket change: action, affected asset and service, category, priority,
 * texts, routing to a role or person, pause, reminder and escalation settings, work times, reason
 * and status value. It also holds the history of executed quick actions. Almost every property is
 * nullable, so an unset value stays null.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace LORDALIX.FASD.Base
{
    public class cApiM42Ticket
    {
        public enumCloseCaseTicketStatus? Action { get; set; }
        public string AffectedAsset { get; set; }
        public Guid? AffectedService { get; set; }
        public Guid? Category { get; set; }
        public int? ErrorType { get; set; }
        public int? Priority {get;set;}
        public Guid? Quickcall {get; set;}
        public string SolutionHtml {get; set;}
        public int? SourceOfCreation {get; set;}
        public string Summary {get; set;}
        public string DescriptionHtml {get;set;}
        public string TicketNumber { get; set;}
        public Guid? Ticket { get; set; }
        public string User { get; set; }
        /// <summary>
        /// records the results of executed quick actions
        /// </summary>
        public List<cQuickActionResult> QuickActionHistory { get; set;}

        public string Notes { get; set; }   // Notes
        public string CopyTemplates { get; set; }  // CopyTemplates
        public string Comment { get; set; } // Comment
        public Guid? ResponsibleRole { get; set; }    // In order to Role
        public Guid? ResponsiblePerson { get; set; } // In order to Person
        public bool? DoNotEscalate { get; set; }    // Don't Escalate
        public DateTime? ReminderDate { get; set; } // Reminder Date
        /// <summary>
        /// Unlike AdditionalValues, workTimes has no initializer and is null until set.
        /// </summary>
        public Dictionary<string, Object> workTimes { get; set; }
        public bool? DoNotEscalateWhilePaused { get; set; } // eskalate not while paused
        public int? Reason { get; set; }
        public string StatusIdValue {get; set;}

        /// <summary>
        /// This is the only property that starts with a value: an empty dictionary that callers can
        /// fill with further named values.
        /// </summary>
        public Dictionary<string, Object> AdditionalValues { get; set; } = new Dictionary<string, object>();
    }
}
