/*
 * Plain data holders: one describes an agent script, and the other ties a script, one of its
 * revisions and a task together by their numeric ids.
 */
using MaterialIcons;
using System;
using Newtonsoft.Json;



namespace FasdCockpitBase.Models
{
    public class cF4sdAgentScript
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public enumAgentScriptType Type { get; set; }
        public bool UserPermissionRequired { get; set; }
    }
    public class cF4sdAgentScriptInformation
    {
        public int ScriptId { get; set; }
        public int RevisionId { get; set; }
        public int TaskId { get; set; }
    }
}
