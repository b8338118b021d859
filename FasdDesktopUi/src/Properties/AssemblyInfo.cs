/*
 * Assembly attributes of the program. App builds its pipe and single-instance names from the
 * product name and the Guid; the log and data folders are named after the company and product,
 * the same names as the registry path of the settings (cFasdCockpitConfig.constRegPathConfig).
 */
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows;

[assembly: AssemblyTitle("F4SD Cockpit Client")]
[assembly: AssemblyDescription("First Aid Service Desk cockpit client")]
[assembly: AssemblyCompany("AlveVia GmbH")]
[assembly: AssemblyProduct("First Aid Service Desk")]
[assembly: AssemblyCopyright("")]
[assembly: ComVisible(false)]
[assembly: Guid("4378004a-d793-4fd1-bc3e-f99892507326")]
[assembly: ThemeInfo(ResourceDictionaryLocation.None, ResourceDictionaryLocation.SourceAssembly)]
[assembly: AssemblyVersion("1.0.0.0")]
[assembly: AssemblyFileVersion("1.0.0.0")]
[assembly: AssemblyInformationalVersion("1.0.0")]
