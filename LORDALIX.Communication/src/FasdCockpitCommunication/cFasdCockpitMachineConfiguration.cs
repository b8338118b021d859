/*
 * A static constructor builds one shared instance, fills its fields from the registry key and
 * tidies the address once, before any caller can read it.
 */
using System;

namespace FasdCockpitCommunication
{
    public class cFasdCockpitMachineConfiguration
    {
        public const string constRegPathConfig = @"Software\AlveVia GmbH\First Aid Service Desk\Cockpit";

        [LORDALIX.Configuration.RegConfigAttribute] public string ServerUrl = "";

        public static cFasdCockpitMachineConfiguration Instance;

        static cFasdCockpitMachineConfiguration()
        {
            Instance = new cFasdCockpitMachineConfiguration();
            Instance.Load();
        }

        public void Load()
        {
            LORDALIX.Configuration.cConfigRegistryHelper.Load(constRegPathConfig, this);

            if (this.ServerUrl.ToLowerInvariant().EndsWith("/api"))
            {
                this.ServerUrl = this.ServerUrl.Remove(this.ServerUrl.Length - 3, 3);
            }
            else if (!this.ServerUrl.EndsWith("/"))
            {
                // An address that is still empty after loading becomes "/".
                this.ServerUrl = this.ServerUrl + "/";
            }
        }
    }
}
