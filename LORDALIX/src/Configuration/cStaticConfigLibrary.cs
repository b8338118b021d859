/*
 * Declares two marker attributes that carry no members, and a holder that pairs a reflected field
 * with its value, its path and its type name.
 */
using LORDALIX.Logging;
using Newtonsoft.Json;
using System;
using System.IO;
using System.Reflection;
using System.Reflection.Emit;

namespace LORDALIX.Configuration
{
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Field)]
    public sealed class RegConfigAttribute : System.Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Field)]
    public sealed class RegConfigSubItemAttribute : System.Attribute
    {
    }


    internal class cPropertyInfo
    {
        public string Path, Name, TypeName;
        public object data;
        public System.Reflection.FieldInfo propertyInfo;

        /// <summary>
        /// Joins Path and the lowercased Name with a backslash, leaving it out when Path is empty:
        /// Path "a\b" with Name "Port" gives "a\b\port", and Path "" gives "port".
        /// </summary>
        public string FullName
        {
            get
            {
                var ret = Path;
                if (Path != "")
                    ret += "\\";
                ret += Name.ToLowerInvariant();
                return ret;
            }
        }
    }
}
