/*
 * Names a table, a record id and the column values to write to it.
 */
using System;
using System.Collections.Generic;

namespace LORDALIX.FASD.Base
{
    public class cF4SDWriteParameters
    {
        public string TableName { get; set; }
        public Guid id { get; set; }
        public Dictionary<string, object> Values { get; set; }
    }
}
