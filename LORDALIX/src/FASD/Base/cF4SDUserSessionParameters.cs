/*
 * Identifies a user session by optional user and session ids and a date.
 */
using System;

namespace LORDALIX.FASD.Base
{
    public class cF4SDUserSessionParameters
    {
        public Guid? UserId { get; set; }
        public Guid? SessionId { get; set; }
        public DateTime SessionDate { get; set; }
    }
}
