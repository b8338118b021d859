/*
 * Base search result holding a class, name, GUID, status and string info pairs, with Status
 * starting as Unknown and ToString returning Name for display. getSearchClass maps only the
 * Computer and User information classes to search classes; every other value, Ticket included,
 * becomes Unknown, so it does not reverse GetFromSearchResult for tickets or phones.
 */
using System;
using System.Collections.Generic;

namespace LORDALIX.FASD.Base
{
    public class cFasdApiSearchResultDefault
    {
        public enumF4sdSearchResultClass Type { get; set; }
        public string Name { get; set; }
        public Guid id { get; set; }
        public enumF4sdSearchResultStatus Status { get; set; } = enumF4sdSearchResultStatus.Unknown;
        public Dictionary<string, string> Infos { get; set; }


        public override string ToString()
        {
            return Name;
        }

        public static enumF4sdSearchResultClass getSearchClass(enumFasdInformationClass infoClass)
        {
            switch (infoClass)
            {
                case enumFasdInformationClass.Computer:
                    return enumF4sdSearchResultClass.Computer;
                case enumFasdInformationClass.User:
                    return enumF4sdSearchResultClass.User;

                default:
                    return enumF4sdSearchResultClass.Unknown;
            }
        }

    }
}
