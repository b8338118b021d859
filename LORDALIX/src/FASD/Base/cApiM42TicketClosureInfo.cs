/*
 * Carries the options for closing the tickets in ObjectIds. These cover related incidents and
 * announcements, the affected asset and service, the causing tickets, reason and comment,
 * availability codes, mail and notification flags, an after-close action, the category, a
 * knowledge article, further users to inform and attachment file ids.
 */
using System;
using System.Collections.Generic;

namespace LORDALIX.FASD.Base
{
    public class cApiM42TicketClosureInfo
    {
        public List<Guid> ObjectIds { get; set; }
        public bool CloseRelatedIncidents { get; set; }
        public bool RetireAnnouncement {get; set;}
        public Guid AffectedAsset {get; set;}           //affected asset
        public Guid AffectedService {get; set;}         //Service
        public List<Guid> CausedByTickets { get; set; } // caused by tickets
        public int Reason {get; set;}                   // Reason for closing
        public string Comments {get; set;}              // Comment
        public int ServicesAvailability {get; set;}     // Availability of Services
        public int AssetsAvailability {get; set;}       // Availability of assets
        public bool SendMailToUsers {get; set;}
        public int? ErrorType {get; set;}
        public bool SendMailToInitiator {get; set;}
        public bool NotifyResponsible {get; set;}
        public int ActivityAction {get; set;}           //After close action
        public string CategoryId {get; set;}
        public string KBArticle {get; set;}
        public List<Guid> InformFurtherUsers {get; set;}
        public bool SendMailToRelatedResponsibleUsers {get; set;}
        public bool SkipFailIfAlreadyClosed {get; set;}
        public List<Guid> ClosureAttachmentFileIDs {get; set;}

        /// <summary>
        /// All four list properties start empty, so callers can add ids straight away. The Guid
        /// properties default to Guid.Empty and the int codes to 0; ErrorType is the only nullable
        /// one, so it alone can stay unset.
        /// </summary>
        public cApiM42TicketClosureInfo()
        {
            ObjectIds = new List<Guid>();
            CausedByTickets = new List<Guid>();
            InformFurtherUsers = new List<Guid>();
            ClosureAttachmentFileIDs = new List<Guid>();
        }
    }
}
