using LORDALIX.Logging;
using System;
using System.Collections.Generic;

namespace LORDALIX.FASD.Base
{
    /// <summary>
    /// this struct defines one HealthCard raw data request identity
    /// </summary>
    public class cF4sdHealthCardRawDataRequest
    {
        public List<string> Tables { get; set; }
        public List<cF4sdIdentityEntry> Identities { get; set; }
        public int MaxAge { get; set; }
        public DateTime RefTime { get; set; }
    }
}
