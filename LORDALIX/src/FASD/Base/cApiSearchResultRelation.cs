/*
 * Defines an identity entry that combines an information class, a GUID, an optional agent id and
 * an account type, and a relation search result that carries a list of these identities along with
 * last-use and usage-level data. CopyTo and CreateCopy duplicate an identity property by property.
 * GetFromSearchResult maps a search-result class to an information class. LogIt writes every field
 * of a relation as one multi-line log entry.
 */
using LORDALIX.Logging;
using System;
using System.Collections.Generic;

namespace LORDALIX.FASD.Base
{
    /// <summary>
    /// additional data that is send by M42 when type is 'AGENT', so that cockpit is able to bundle all
    /// agent relevant data across multiple agentIds, especially with same real data (e.g. same cm device but different m42 agents).
    /// </summary>
    public class cF4sdIdentityEntry
    {
        public enumFasdInformationClass Class { get; set; }

        public Guid Id { get; set; }

        public int? agentId { get; set; }

        public enumAccountType AccountType { get; set; }

        /// <summary>
        /// Overwrites all four properties of the given target, which must not be null.
        /// </summary>
        public void CopyTo(cF4sdIdentityEntry entry)
        {
            entry.Class = Class;
            entry.Id = Id;
            entry.agentId = agentId;
            entry.AccountType = AccountType;
        }

        /// <summary>
        /// Returns a new instance holding the same values; Guid and the enums are value types, so
        /// the copy shares no state with the original.
        /// </summary>
        public cF4sdIdentityEntry CreateCopy()
        {
            cF4sdIdentityEntry copy = new cF4sdIdentityEntry();
            CopyTo(copy);
            return copy;
        }

        /// <summary>
        /// Computer and Ticket map to themselves, while both User and Phone map to User. Any other
        /// search-result class leaves the initial Unknown.
        /// </summary>
        public static enumFasdInformationClass GetFromSearchResult(enumF4sdSearchResultClass searchResult)
        {
            enumFasdInformationClass resultClass = enumFasdInformationClass.Unknown;
            switch (searchResult)
            {
                case enumF4sdSearchResultClass.Computer:
                    resultClass = enumFasdInformationClass.Computer;
                    break;
                case enumF4sdSearchResultClass.Ticket:
                    resultClass = enumFasdInformationClass.Ticket;
                    break;
                case enumF4sdSearchResultClass.User:
                case enumF4sdSearchResultClass.Phone:
                    resultClass = enumFasdInformationClass.User;
                    break;
            }

            return resultClass;
        }
    }


    /// <summary>
    /// this data is send by M42 for relations and cirrespods toe HC_SearchResult (not to be confused with cF4sdApiSearchResult).
    /// </summary>
    public class cF4sdApiSearchResultRelation : cFasdApiSearchResultDefault
    {
        public DateTime LastUsed { get; set; }
        public double UsingLevel { get; set; }

        public List<cF4sdIdentityEntry> Identities { get; set; }

        /// <summary>
        /// Builds a list of lines: a header that falls back to a default text when _msg is null or
        /// empty, then the base fields, identities and infos. Empty or null identity and info lists
        /// each produce a single "-none-" line, so the output always has the same sections.
        /// </summary>
        public void LogIt(LogLevels LogLevel, string _msg = null)
        {
            if (string.IsNullOrEmpty(_msg))
                _msg = "search result relation found:";

            List<string> sl = new List<string>()
            {
                _msg,
                string.Format("type = {0}",Type),
                "name = " + Name,
                string.Format("id = {0}", id),
                string.Format("status = {0}",Status),
                string.Format("last used = {0}",LastUsed),
                string.Format("using level = {0}",UsingLevel)
            };

            if (Identities != null && Identities.Count > 0)
            {
                sl.Add("identities:");
                foreach (var identy in Identities)
                    sl.Add(string.Format("  id={0}, class={1}, agentId={2}", identy.Id, identy.Class, identy.agentId));
            }
            else
            {
                sl.Add("identities: -none-");
            }

            if (Infos != null && Infos.Count > 0)
            {
                sl.Add("infos:");
                foreach (var data in Infos)
                    sl.Add("  " + data.Key + "=" + data.Value);
            }
            else
            {
                sl.Add("infos: -none-");
            }

            // The whole list is passed to the default logger at the requested level as a single
            // call.
            cLogManager.DefaultLogger.LogList(LogLevel, sl);
        }


    }
}
