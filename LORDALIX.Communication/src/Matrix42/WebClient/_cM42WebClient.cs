/*
 * Declares plain data classes and two helpers for the M42 client code. The data classes hold user
 * info, data-query columns, journal entries, advanced-search filters and the parts of a bearer
 * token. AutomaticDecompressionWebClient makes WebClient requests accept gzip or deflate bodies.
 * cM42TokenPayload.GetAccessPayload turns a three-part token into a payload object: it converts
 * the token's epoch-second times to UTC DateTime values and collects its role claim into a list of
 * Guids. No member keeps state between calls.
 */
using LORDALIX.Logging;
using LORDALIX.XML;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Net;
using System.Net.Http;
using Newtonsoft.Json.Linq;

namespace LORDALIX.Matrix42.WebClient
{
    /// <summary>
    /// Until a caller fills it in, Reason reads internalerror and BearerValidUntil reads
    /// DateTime.MinValue, so an untouched result carries a failure reason and a validity time
    /// earlier than any real one.
    /// </summary>
    public class cM42UserInfoResult
    {
        public cM42WebClient.eReason Reason = cM42WebClient.eReason.internalerror;
        public string UserInfo;
        public cM42UserUserInfo User;
        public string BearerToken;
        public DateTime BearerValidUntil = DateTime.MinValue;
    }

    public class cM42UserUserInfo
    {
        /// <summary>
        /// Id, ObjectID and State are nullable, so a missing value stays null instead of becoming
        /// Guid.Empty or 0.
        /// </summary>
        public Guid? Id { set; get; }
        public Guid? ObjectID { set; get; }
        public string FirstName { set; get; }
        public string LastName { set; get; }
        public int? State { set; get; }
        public string Photo { set; get; }
    }

    public class M42DataColumn
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string Expression { get; set; }
        public string Title { get; set; }
        public bool IsSystem { get; set; }
        public bool ReadOnly { get; set; }
        public int SearchDisplayType { get; set; }
        public int Position { get; set; }
        public int Alignment { get; set; }
        public int Sorting { get; set; }
        public string Width { get; set; }
        public string AttributeValueType { get; set; }
        public string AttributeSearchValueType { get; set; }
        public string ReferenceTo { get; set; }
        /// <summary>
        /// Visibility, ValueType and TitleType are nullable, so an absent value can be told apart
        /// from 0, unlike the plain int members above.
        /// </summary>
        public int? Visibility { get; set; }
        public int? ValueType { get; set; }
        public int? TitleType { get; set; }
    }

    public class M42DataQuery
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string SchemaClassName { get; set; }
        public List<M42DataColumn> Columns { get; set; }
        public string Etag { get; set; }
    }

    public class M42JournalEntry
    {
        public string ObjectId { get; set; }
        /// <summary>
        /// VisibleInPortal and Publish start as true and FileIds as an empty list rather than null,
        /// so a new entry has these set without the caller touching them.
        /// </summary>
        public bool VisibleInPortal { get; set; } = true;
        public string Comments { get; set; }
        public int EntryType { get; set; }

        public bool Publish { get; set; } = true;

        public string Creator { get; set; }
        public List<object> FileIds { get; set; } = new List<object>();
    }

    public class M42AdvancedSearch
    {
        public List<object> Groups { get; set; }
        public List<M42AdvancedSearchCondition> Conditions { get; set; }
        public int LogicalOperator { get; set; }

        public class M42AdvancedSearchCondition
        {
            public string Property { get; set; }
            public int Operator { get; set; }
            public List<string> Value { get; set; }
        }

        /// <summary>
        /// Builds a filter with exactly one condition: Operator 1 on the Sys-ObjectId property,
        /// with the given id as its single value. LogicalOperator is 1 and Groups is an empty list,
        /// not null. The id is not checked, so a null or empty id goes into the value list as it
        /// is.
        /// </summary>
        public static M42AdvancedSearch CreateFromSysObjectId(string assetSysObjectId)
        {
            M42AdvancedSearch andSearch = new M42AdvancedSearch();
            andSearch.LogicalOperator = 1;
            M42AdvancedSearch.M42AdvancedSearchCondition topLocationCondition = new M42AdvancedSearch.M42AdvancedSearchCondition()
            {
                Operator = 1,
                Property = "Sys-ObjectId",
                Value = new List<string>(new string[] { assetSysObjectId })
            };
            andSearch.Conditions = new List<M42AdvancedSearchCondition>() { topLocationCondition };
            andSearch.Groups = new List<object>();
            return andSearch;
        }
    }

    class AutomaticDecompressionWebClient : System.Net.WebClient
    {
        /// <summary>
        /// Addresses whose request is not an HttpWebRequest, such as file or ftp URIs, are rejected
        /// before any I/O. http and https requests get gzip and deflate decompression, so download
        /// calls see the decompressed body.
        /// </summary>
        protected override WebRequest GetWebRequest(Uri address)
        {
            var req = base.GetWebRequest(address) as HttpWebRequest;
            if (req == null)
            {
                throw new InvalidOperationException("You cannot use this WebClient implementation with an address that is not an http uri.");
            }
            req.AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate;
            return req;
        }
    }

    public class cApiAuthResult
    {
        public string RawToken;
        public string LifeTime;
    }
    public class cM42WinLogonApiResult
    {
        public string RedirectUri;
    }

    public class cM42TokenHeader
    {
        public string typ { set; get; }
        public string alg { set; get; }

    }
    public class cM42TokenPayload
    {
        public string unique_name { get; set; }
        public string nameid { get; set; }
        public Guid UserObjectId { set; get; }
        public int IsInternal { set; get; }
        public int IsM42User { set; get; }
        public Guid Computer { set; get; }
        public Guid LocationID { set; get; }
        public Guid OUID { set; get; }
        /// <summary>
        /// Roles is excluded from deserialization and is filled only by GetAccessPayload from the
        /// Role claim, which may arrive as a single string or as an array.
        /// </summary>
        [JsonIgnore]
        public List<Guid> Roles { set; get; }
        public object Role { set; get; }
        public string iss { set; get; }
        public string aud { set; get; }
        public int exp { set; get; }
        public int nbf { set; get; }
        /// <summary>
        /// dtExpiered and dtIssued are also skipped by the serializer and hold default(DateTime)
        /// until GetAccessPayload derives them from exp and nbf.
        /// </summary>
        [JsonIgnore]
        public DateTime dtExpiered = new DateTime();
        [JsonIgnore]
        public DateTime dtIssued = new DateTime();


        /// <summary>
        /// Returns null when the token is null or empty, when it does not split into exactly three
        /// dot-separated parts, or when any decoding or parsing step throws. A thrown exception is
        /// logged, and the method end is logged in every case.
        /// </summary>
        public static cM42TokenPayload GetAccessPayload(string token, bool logDetailed = false)
        {
            System.Reflection.MethodBase currentMethod = System.Reflection.MethodBase.GetCurrentMethod();
            cLogManager.LogMethodBegin(currentMethod);
            try
            {
                if (!string.IsNullOrEmpty(token))
                {
                    string[] pieces = token.Split(new char[] { '.' });
                    if (pieces.Length == 3)
                    {
                        Byte[] headerBytes = Convert.FromBase64String(pieces[0]);
                        string headerJson = Encoding.UTF8.GetString(headerBytes);
                        string json = pieces[1];
                        // Token segments leave out base64 '=' padding, so padding is added until
                        // the length is a multiple of 4; a 10-character segment gets two '=' and
                        // becomes 12.
                        while (json.Length % 4 != 0)
                        {
                            json += "=";
                        }

                        Byte[] payloadbBytes = Convert.FromBase64String(json);
                        string payloadJson = Encoding.UTF8.GetString(payloadbBytes);

                        // The deserialized header is thrown away, but malformed header JSON throws
                        // here and the method returns null.
                        JsonConvert.DeserializeObject<cM42TokenHeader>(headerJson);
                        cM42TokenPayload tokenPayload = JsonConvert.DeserializeObject<cM42TokenPayload>(payloadJson);

                        // nbf and exp are seconds since the Unix epoch, so adding them to the UTC
                        // epoch gives UTC times; for example, exp = 3600 yields one hour past the
                        // epoch. dtIssued is taken from nbf.
                        tokenPayload.dtIssued = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc) + TimeSpan.FromSeconds(tokenPayload.nbf);
                        tokenPayload.dtExpiered = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc) + TimeSpan.FromSeconds(tokenPayload.exp);
                        // A single string Role becomes a one-element Roles list only if it parses
                        // as a Guid; otherwise Roles stays null.
                        if (tokenPayload.Role is string)
                        {
                            Guid roleGuid;
                            if (Guid.TryParse((string)(tokenPayload.Role), out roleGuid))
                            {
                                tokenPayload.Roles = new List<Guid> { roleGuid };
                            }
                        }
                        // An array Role keeps, in order, only the string items that parse as Guids
                        // and skips the rest. Roles is assigned only if at least one item
                        // survived, so it is never an empty list.
                        if (tokenPayload.Role is JArray)
                        {
                            var rolesArray = (JArray)(tokenPayload.Role);
                            var roles = new List<Guid>(rolesArray.Count);
                            foreach (var item in rolesArray)
                            {
                                if(item is JValue)
                                {
                                    var val = ((JValue)item).Value as string;
                                    if(val != null)
                                    {
                                        Guid roleGuid;
                                        if (Guid.TryParse(val, out roleGuid))
                                        {
                                            roles.Add(roleGuid);
                                        }
                                    }
                                }
                            }
                            if(roles.Count > 0)
                            {
                                tokenPayload.Roles = roles;
                            }
                        }
                        return tokenPayload;
                    }
                }
            }
            catch (Exception e)
            {
                cLogManager.LogException(e);
            }
            finally
            {
                cLogManager.LogMethodEnd(currentMethod);
            }

            return null;
        }
    }

}
