/*
 * Defines the JSON shapes exchanged with the agent API, mapped with Json.NET attributes so that
 * wire names in camelCase or snake_case can differ from the C# property names. The logon info
 * turns a token lifetime into an absolute, early expiry time and can be kept in a static slot for
 * reuse. Script parameters, script lookups, run results and revisions with their measures are
 * plain containers that the serializer fills or reads. Properties marked JsonIgnore hold call
 * state only and are neither written to nor read from the JSON.
 */
using LORDALIX.Configuration;
using LORDALIX.FASD.Base;
using LORDALIX.HTTP;
using LORDALIX.Logging;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Net;

namespace LORDALIX.FASD.Cockpit.Communication
{
    /// <summary>
    /// Wraps one API call's outcome. Only Result takes part in JSON, while IsValid (false until a
    /// caller sets it) and StatusCode stay local.
    /// </summary>
    public class cAgentApiResult
    {
        [JsonIgnore]
        public bool IsValid { get; set; } = false;
        [JsonIgnore]
        public HttpStatusCode StatusCode { get; set; }
        public object Result { get; set; }
    }

    public class cAgentApiLogonInfo
    {
        [JsonProperty("access_token")]
        public string AccessToken { get; protected set; }

        [JsonProperty("expires_in")]
        public int SecondsTillTokenExpires { set { TokenExpireTime = DateTime.UtcNow.AddSeconds(value * 0.7); } }

        [JsonProperty("token_type")]
        public string TokenType { get; protected set; }

        [JsonIgnore]
        public DateTime TokenExpireTime { get; private set; } = DateTime.MinValue;

        [JsonIgnore]
        public static cAgentApiLogonInfo Instance { get; set; } = null;
    }

    /// <summary>
    /// Statusinformationen eines einzelnen Agents
    /// </summary>
    public class cAgentOnlineStatus
    {
        [JsonProperty("isOnline")]
        public bool IsOnline { get; set; }
        [JsonProperty("lastAction")]
        public DateTime? LastAction { get; set; }
    }

    internal class cAgentDirectConnectionResult
    {
        [JsonProperty("id")]
        public Guid Id { get; set; }
        [JsonProperty("status")]
        public int Status { get; set; }
    }

    internal class cAgentActualizeResult
    {
        [JsonProperty("id")]
        public Guid Id { get; set; }
        /// <summary>
        /// Json.NET maps the numeric status in the JSON onto enumActualizeStatus by value.
        /// </summary>
        [JsonProperty("status")]
        public enumActualizeStatus Status { get; set; }
    }

    internal class cAgentTaskResult
    {
        [JsonProperty("status")]
        public enumAgentTaskStatus Status { get; set; }
    }

    public class cAgentApiScriptParameter
    {
        [JsonProperty("scriptCode")]
        public int ScriptCode { get; set; }

        [JsonProperty("endpoints")]
        public List<cAgentApiScriptEndPoint> Endpoints { get; set; }

        [JsonProperty("commandLineParameters")]
        public string Parameters { get; set; }

        //"scriptCode": 2,
        //"endpoints": [
        //      {
        //       "deviceCode": 3,
        //       "deviceAccountCode": 2356
        //       },
        //       {
        //       "deviceCode": 3,
        //       "deviceAccountCode": 2357
        //       }
        //   ],
        //"commandLineParameters": "-myparam1 myvalue1 -myparam2"

        public class cAgentApiScriptEndPoint
        {
            /// <summary>
            /// With no parameterless constructor, Json.NET builds endpoints through this one and
            /// matches JSON names to the parameter names, so renaming the parameters changes how
            /// endpoints are read.
            /// </summary>
            public cAgentApiScriptEndPoint(int deviceCode, int? deviceAccountCode)
            {
                DeviceCode = deviceCode;
                DeviceAccountCode = deviceAccountCode;
            }

            [JsonProperty("deviceCode")]
            public int DeviceCode { get; set; }

            /// <summary>
            /// A null account code is written as JSON null under Json.NET's default settings.
            /// </summary>
            [JsonProperty("deviceAccountCode")]
            public int? DeviceAccountCode { get; set; }
        }

        /// <summary>
        /// Lets Json.NET and object initializers create an empty instance; Endpoints then stays
        /// null until it is assigned.
        /// </summary>
        public cAgentApiScriptParameter()
        {

        }
        /// <summary>
        /// Covers the single-endpoint case, so the list holds exactly the given endpoint, even when
        /// that endpoint is null.
        /// </summary>
        public cAgentApiScriptParameter(int scriptCode, cAgentApiScriptEndPoint endPoint, string parameters)
        {
            ScriptCode = scriptCode;
            Endpoints = new List<cAgentApiScriptEndPoint>() { endPoint };
            Parameters = parameters;
        }
    }

    //{
    //  "code": 2,
    //  "name": "Test2",
    //  "description": "2",
    //  "type": 1,
    //  "orgCode": 1060214,
    //  "createDate": "2023-04-18T07:03:35.63",
    //  "lastUpdate": "2023-04-18T07:12:36.623",
    //  "level": 0,
    //  "createUser": 421599,
    //  "version": 62321,
    //  "isShared": false
    //}
    public class cAgentGetScriptResult
    {
        [JsonProperty("code")]
        public int Id { get; set; }
        [JsonProperty("name")]
        public string Name { get; set; }
        [JsonProperty("description")]
        public string Description { get; set; }
        [JsonProperty("type")]
        public enumScriptType Type { get; set; }

        /// <summary>
        /// Nullable because orgCode may be null or absent in the response.
        /// </summary>
        [JsonProperty("orgCode")]
        public int? OrganisationId { get; set; }
        [JsonProperty("createDate")]
        public DateTime CreateDate { get; set; }
        [JsonProperty("lastUpdate")]
        public DateTime LastUpdate { get; set; }
        [JsonProperty("level")]
        public int PersmissionLevel { get; set; }

        [JsonProperty("version")]
        public int Version { get; set; }
        [JsonProperty("isShared")]
        public bool IsShared { get; set; }
    }

    //"{
    //  "scriptCode": 27,
    //  "revisionCode": 118514,
    //  "taskCode": 18963,
    //  "deviceCode": 166790,
    //  "deviceAccountCode": 10918
    //}"
    public class cAgentRunScriptResult
    {
        [JsonProperty("scriptCode")]
        public int Id { get; set; }

        [JsonProperty("revisionCode")]
        public int RevisionId { get; set; }

        [JsonProperty("taskCode")]
        public int TaskId { get; set; }

        [JsonProperty("deviceCode")]
        public int DeviceId { get; set; }

        /// <summary>
        /// Nullable so a run without an account code keeps null rather than 0.
        /// </summary>
        [JsonProperty("deviceAccountCode")]
        public int? DeviceAccountId { get; set; }
    }

    public class cAgentApiRevision
    {
        //{
        //       "code": 1540,
        //       "account": null,
        //       "device": "AGENTSRV",
        //       "script": "AddPartitionEXTENDED",
        //       "createDate": "2023-08-29T11:33:55.71",
        //       "status": 1,
        //       "output": ""
        //},

        [JsonProperty("code")]
        public int Id { get; set; }

        [JsonProperty("account")]
        public string Account { get; set; }

        [JsonProperty("device")]
        public string device { get; set; }

        [JsonProperty("script")]
        public string ScriptName { get; set; }

        [JsonProperty("createDate")]
        public DateTime CreateDate { get; set; }

        [JsonProperty("status")]
        public enumRevisionStatus Status { get; set; }

        [JsonProperty("output")]
        public string Output { get; set; }

        /// <summary>
        /// The sample above has no measures key, and when it is absent Measures stays null, so
        /// callers must handle null as well as an empty list.
        /// </summary>
        [JsonProperty("measures")]
        public List<cRevisionMeasure> Measures { get; set; }

        public class cRevisionMeasure
        {
            [JsonProperty("measure")]
            public cRevisionMeasureDefinition Measure { get; set; }

            [JsonProperty("value")]
            public cRevisionMeasureValue Value { get; set; }

            [JsonProperty("postValue")]
            public cRevisionMeasureValue PostValue { get; set; }
        }

        //{
        //  "code": 2,
        //  "name": "master OU",
        //  "description": "master OU",
        //  "unit": null,
        //  "thresholdLow": null,
        //  "thresholdHigh": null,
        //  "category": {
        //  "code": 0,
        //  "name": ""
        //  }
        //  },
        public class cRevisionMeasureDefinition
        {
            [JsonProperty("code")]
            public int MeasureId { get; set; }
            [JsonProperty("name")]
            public string MeasureName { get; set; }
        }

        //Bsp: Value
        //"measures": [
        //  {
        //    "measure": {...},
        //    "value": {
        //      "data": "master OU - 2023-08-18",
        //      "dataList": null,
        //      "summary": ""
        //    },
        //    "postValue": {
        //      "data": null,
        //      "dataList": null,
        //      "summary": null
        //    }
        //  },

        public class cRevisionMeasureValue
        {
            [JsonProperty("data")]
            public object Data { get; set; }
        }
    }
}
