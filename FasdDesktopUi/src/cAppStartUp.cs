/*
 * Starts the desktop tool and passes search requests to the instance that is already running.
 * StartAsync shows an optional splash screen, sets up the server connection and builds the views
 * once the API is online; if it is not, the build waits for a later status change. Search requests
 * from the command line or from a custom URL are parsed into parameter objects and sent as
 * "prefix:payload" text over a named pipe. After the views exist, a background thread starts phone
 * call monitoring, either in process through C4TapiHelper or through an external monitor process.
 * Each caller's number is normalized and sent as a phone search. Terminate releases the helper.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Web;
using System.Windows;
using System.Windows.Threading;
using LORDALIX.F4SD.TAPI;
using LORDALIX.FASD.Base;
using LORDALIX.FASD.Cockpit.Communication;
using LORDALIX.Logging;
using LORDALIX.MultiLanguage;
using FasdDesktopUi.Basics;
using FasdDesktopUi.Basics.Helper;
using FasdDesktopUi.Basics.Models;
using FasdDesktopUi.Pages.CustomMessageBox;
using FasdDesktopUi.Pages.DetailsPage.Models;
using FasdDesktopUi.Pages.M42AuthenticationPage;
using FasdDesktopUi.Pages.SearchPage;
using FasdDesktopUi.Pages.SettingsPage;
using FasdDesktopUi.Pages.SlimPage;
using FasdDesktopUi.Pages.SplashScreenView;
using Microsoft.Win32;
using Newtonsoft.Json;
namespace FasdDesktopUi
{
	/// <summary>
	/// All members are static, so the startup state below is shared by the whole process.
	/// </summary>
	public class cAppStartUp
	{
		/// <summary>
		/// URL scheme checked by ProcessMessageUrl. The comparison ignores case and adds "://"
		/// after the scheme.
		/// </summary>
		public const string constUrlProtocol = "F4SDSEND";
		/// <summary>
		/// Command-line verb whose second argument is a complete F4SDSEND URL, which is handed to
		/// ProcessMessageUrl.
		/// </summary>
		public const string constUrlCommand = "sendurl";
		/// <summary>
		/// Set only after InitializeUiElements has built the views. ApiConnectionStatusChanged
		/// checks it so a later "online" status does not build them again.
		/// </summary>
		private static bool AreAppComponentsInitialized;
		/// <summary>
		/// Stays null when the tool is started with SilentStart, so every use is null-conditional.
		/// </summary>
		private static SplashScreenView splashScreen;
		/// <summary>
		/// Created by InitializeViews on the dispatcher thread. It stays null until the API has
		/// been online once.
		/// </summary>
		private static SlimPageView slimPage;
		private static Pages.DetailsPage.DetailsPageView detailsPage;

		/// <summary>
		/// Returns true when startup finished, even if the UI build is deferred because the API is
		/// offline. It returns false when the UI build fails or an exception occurs.
		/// </summary>
		public static async Task<bool> StartAsync(string[] startArguments)
		{
			MethodBase CM = MethodBase.GetCurrentMethod();
			cLogManager.LogMethodBegin(CM);
			try
			{
				// The "SilentStart" argument is matched against any argument, ignoring case. When
				// it is present, no splash screen is created.
				if (!startArguments.Contains("SilentStart", StringComparer.InvariantCultureIgnoreCase))
				{
					splashScreen = new SplashScreenView();
					splashScreen?.Show();
				}

				SearchPageView prepareSearchPage = new SearchPageView();
				SettingsPageView prepareSettingsPage = new SettingsPageView();

				splashScreen?.SetStatusText(cMultiLanguageSupport.GetItem("StartUp.SplashScreen.CheckServerConnection"));

				// The connection status check has finished when this await returns, so the status
				// read below is the checked result.
				bool isCommunicationInitialized = await InitializeCommunicationAsync(startArguments.Contains("Demo", StringComparer.InvariantCultureIgnoreCase));
				if (!isCommunicationInitialized)
				{
					cLogManager.LogEntry("Error when initializing communication components.", LogLevels.Fatal);
					CustomMessageBox.Show("Error when initializing communication components.", "Fatal Error", enumHealthCardStateLevel.Error);
					// Shutdown is requested here, but the rest of the method still runs until the
					// application actually exits.
					App.Current.Shutdown();
				}

				// Relies on the online status values being ordered, so online and any higher value
				// count as reachable.
				if (cConnectionStatusHelper.Instance.ApiConnectionStatus >= cConnectionStatusHelper.enumOnlineStatus.online)
				{
					splashScreen?.SetStatusText(cMultiLanguageSupport.GetItem("StartUp.SplashScreen.InitAppComponents"));

					if (!await InitializeUiElements())
					{
						return false;
					}
				}

				// Attached after the first build attempt. When startup happens offline, the views
				// are built later by the first "online" event.
				cConnectionStatusHelper.ApiConnectionStatusChanged += ApiConnectionStatusChanged;

				return true;
			}
			catch (Exception eException)
			{
				cLogManager.LogException(eException, LogLevels.Error);
			}
			finally
			{
				// Runs on every path, including the early return and exceptions, so the splash
				// screen never stays visible.
				splashScreen?.Hide();
				cLogManager.LogMethodEnd(CM);
			}

			return false;
		}

		/// <summary>
		/// Returns true when Args[0] is a known command, even if its value is missing and only an
		/// error is logged. It returns false for an unknown command. An empty Args throws at
		/// Args[0], which the outer catch logs before false is returned.
		/// </summary>
		public static bool ProcessCommandLine(string[] Args)
		{
			MethodBase CM = MethodBase.GetCurrentMethod();
			cLogManager.LogMethodBegin(CM);

			try
			{
				if (cLogManager.DefaultLogger.IsDebug)
				{
					List<string> arguments = new List<string> { "command line arguments:" };
					foreach (string S in Args)
						arguments.Add(S);

					cLogManager.DefaultLogger.LogList(LogLevels.Debug, arguments);
				}

				// Commands are matched case-insensitively. For example, "PhoneSearch 0301234
				// Smith" sends phone "0301234" with the name "Smith".
				string M = Args[0].ToLowerInvariant();
				if (M == "search")
				{
					if (Args.Length < 2)
					{
						cLogManager.LogEntry("Missing search value on command line for command " + M + ".", LogLevels.Error);
					}
					else
					{
						// The raw value is sent as it is, without JSON, unlike the other search
						// commands.
						SendSearchValue(Args[1]);
					}

					return true;
				}
				if (M == "phonesearch")
				{
					try
					{
						if (Args.Length < 2)
						{
							cLogManager.LogEntry("Missing search value on command line for command " + M + ".", LogLevels.Error);
						}
						else
						{
							cPhoneSearchParameters search = new cPhoneSearchParameters
							{
								phone = Args[1]
							};

							// The name is optional. When it is left out, the name field keeps its
							// default.
							if (Args.Length >= 3)
							{
								search.name = Args[2];
							}

							SendPhoneSearchValues(search);
						}
					}
					catch (Exception eException)
					{
						cLogManager.LogException(eException, LogLevels.Error);
					}

					return true;
				}

				if (M == "computerdomainsearch")
				{
					try
					{
						if (Args.Length < 2)
						{
							cLogManager.LogEntry("Missing a search value on command line for command " + M + ".", LogLevels.Error);
						}
						else
						{
							// The domain starts as an empty string, so the serialized request
							// always has a domain, even without a third argument.
							cComputerDomainSearchParameters search = new cComputerDomainSearchParameters
							{
								name = Args[1],
								domain = ""
							};

							if (Args.Length >= 3)
							{
								search.domain = Args[2];
							}

							SendComputerDomainSearchValues(search);
						}
					}
					catch (Exception eException)
					{
						cLogManager.LogException(eException, LogLevels.Error);
					}

					return true;
				}

				if (M == "usersidsearch")
				{
					try
					{
						if (Args.Length < 2)
						{
							cLogManager.LogEntry("Missing a search value on command line for command " + M + ".", LogLevels.Error);
						}
						else
						{
							// The sids field defaults to empty and is replaced only when a third
							// argument exists.
							cUserSidSearchParameters search = new cUserSidSearchParameters
							{
								name = Args[1],
								sids = ""
							};

							if (Args.Length >= 3)
							{
								search.sids = Args[2];
							}

							SendUserSidSearchValues(search);
						}
					}
					catch (Exception eException)
					{
						cLogManager.LogException(eException, LogLevels.Error);
					}

					return true;
				}


				if (M == "ticketsearch")
				{
					try
					{
						// A ticket search needs three values: the ticket name, the ticket id and
						// the user name. A fourth argument, the SIDs, is optional.
						if (Args.Length < 4)
						{
							cLogManager.LogEntry("Missing a search value on command line for command " + M + ".", LogLevels.Error);
						}
						else
						{
							cTicketSearchParameters search = new cTicketSearchParameters
							{
								ticketName = Args[1],
								ticketId = Args[2],
								userName = Args[3],
								sids = ""
							};
							
							if (Args.Length >= 5)
							{
								search.sids = Args[4];
							}

							SendTicketSearchValues(search);
						}
					}
					catch (Exception eException)
					{
						cLogManager.LogException(eException, LogLevels.Error);
					}

					return true;
				}

				if (M == constUrlCommand)
				{
					if (Args.Length < 2)
					{
						cLogManager.LogEntry("Missing url on command line.", LogLevels.Error);
					}
					else
					{
						// Args[1] must be the full URL including the scheme, because
						// ProcessMessageUrl checks the prefix itself.
						ProcessMessageUrl(Args[1]);
					}

					return true;
				}

				cLogManager.LogEntry("Unknown command on commandline: " + M, LogLevels.Warn);
				return false;
			}
			catch (Exception eException)
			{
				cLogManager.LogException(eException);
			}
			finally
			{
				cLogManager.LogMethodEnd(CM);
			}

			return false;
		}

		/// <summary>
		/// Processes a url command like: F4SDSEND://sendurl?command=xxx&amp;xx=yy
		/// </summary>
		/// <param name="url">Url.</param>
		public static void ProcessMessageUrl(string url)
		{
			MethodBase CM = MethodBase.GetCurrentMethod();
			cLogManager.LogMethodBegin(CM);
			try
			{
				// The prefix is 11 characters ("F4SDSEND" plus "://"). A URL of 11 characters or
				// fewer cannot carry a command and is rejected.
				if (url.Length <= constUrlProtocol.Length + 3)
				{
					cLogManager.LogEntry("No valid F4SDSEND message.", LogLevels.Warn);
					return;
				}

				// Only the scheme is checked. The path after "://", such as "sendurl", is not
				// compared against anything.
				string protocol = url.Substring(0, constUrlProtocol.Length + 3).ToLowerInvariant();
				if (protocol != (constUrlProtocol.ToLowerInvariant() + "://"))
				{
					cLogManager.LogEntry("Unknown protocol prefix " + protocol + ". Should be " + constUrlProtocol + "://", LogLevels.Warn);
					return;
				}

				// Only the text between the first and second '?' is parsed as the query.
				string[] subparts = url.Split('?');

				if (subparts.Length < 2)
				{
					cLogManager.LogEntry("No valid url parameters.", LogLevels.Warn);
					return;
				}

				string[] parameters = subparts[1].Split('&');

				Dictionary<string, string> settings = new Dictionary<string, string>();
				foreach (string prm in parameters)
				{
					// Values are split before decoding, so a literal '=' inside a value gives
					// three parts and the parameter is skipped. A '=' encoded as %3D survives and
					// is decoded below.
					string[] itemparts = prm.Split('=');
					if (itemparts.Length != 2)
					{
						cLogManager.LogEntry("Invalid url parameter: " + prm, LogLevels.Warn);
						continue;
					}

					// Names are decoded, trimmed and lowercased, while values keep their case. A
					// repeated name overwrites the earlier one, so the last occurrence wins. For
					// example, "Command=Search&value=Abc" gives {command: Search, value: Abc}.
					string name = HttpUtility.UrlDecode(itemparts[0]).Trim().ToLowerInvariant();
					string value = HttpUtility.UrlDecode(itemparts[1]).Trim();
					settings[name] = value;
				}

				if (!settings.TryGetValue("command", out string command))
				{
					cLogManager.LogEntry("Missing command parameter in url.", LogLevels.Warn);
					return;
				}

				// The command value is lowercased here because values are stored with their
				// original case.
				switch (command.ToLowerInvariant())
				{
					case "search":
						if (!settings.TryGetValue("value", out string value))
						{
							cLogManager.LogEntry("Missing value parameter in url.", LogLevels.Warn);
							return;
						}
						else
						{
							SendSearchValue(value);
							return;
						}

					case "phonesearch":
						if (!settings.TryGetValue("phone", out string phone))
						{
							cLogManager.LogEntry("Missing phone parameter in url.", LogLevels.Warn);
							return;
						}
						else
						{
							if (!settings.TryGetValue("name", out string name))
							{
								// TryGetValue already sets name to null on failure. This line only
								// makes the optional parameter explicit.
								name = null;
							}

							SendPhoneSearchValues(new cPhoneSearchParameters
							{
								phone = phone,
								name = name
							});

							return;
						}

					case "usersidsearch":
						if (!settings.TryGetValue("name", out string userName))
						{
							cLogManager.LogEntry("Missing name parameter in url.", LogLevels.Warn);
							return;
						}
						else
						{
							if (!settings.TryGetValue("sids", out string sids))
							{
								sids = null;
							}

							SendUserSidSearchValues(new cUserSidSearchParameters
							{
								name = userName,
								sids = sids
							});

							return;
						}

					case "computerdomainsearch":
						if (!settings.TryGetValue("name", out string computerName))
						{
							cLogManager.LogEntry("Missing name parameter in url.", LogLevels.Warn);
							return;
						}
						else
						{
							if (!settings.TryGetValue("domain", out string domain))
							{
								domain = null;
							}

							SendComputerDomainSearchValues(new cComputerDomainSearchParameters
							{
								name = computerName,
								domain = domain
							});

							return;
						}
						
					// The ticket parameters use short names (tname, tid, uname) that differ from
					// the command-line order, and all three are required.
					case "ticketsearch":
						if (!settings.TryGetValue("tname", out string ticketName))
						{
							cLogManager.LogEntry("Missing ticket name parameter in url.", LogLevels.Warn);
							return;
						}
						if (!settings.TryGetValue("tid", out string ticketId))
						{
							cLogManager.LogEntry("Missing ticket id parameter in url.", LogLevels.Warn);
							return;
						}
						if (!settings.TryGetValue("uname", out string tuserName))
						{
							cLogManager.LogEntry("Missing ticket user name parameter in url.", LogLevels.Warn);
							return;
						}
						else
						{
							cTicketSearchParameters search = new cTicketSearchParameters
							{
								ticketName = ticketName,
								ticketId = ticketId,
								userName = tuserName,
							};
							// When sids is missing, the search keeps its default sids value. This
							// differs from the command-line path, which sets an empty string.
							if (settings.TryGetValue("sids", out string sids))
							{
								search.sids = sids;
							}

							SendTicketSearchValues(search);
							return;
						}


					default:
						cLogManager.LogEntry("Unknown url command parameter: " + command + ".", LogLevels.Warn);
						return;
				}
			}
			catch (Exception eException)
			{
				cLogManager.LogException(eException);
			}
			finally
			{
				cLogManager.LogMethodEnd(CM);
			}
		}

		/// <summary>
		/// Every Send* method writes "&lt;command&gt;:&lt;payload&gt;" to the pipe named
		/// App.PipeName. The receiving side splits the message on the prefix to choose the search
		/// type.
		/// </summary>
		public static void SendSearchValue(string searchValue)
		{
			cF4sdPipeClient.Send("search:" + searchValue, App.PipeName, 1000);
		}

		public static void SendPhoneSearchValues(cPhoneSearchParameters search)
		{
			// Newtonsoft serializes the parameter object with its field names, so the receiver
			// must deserialize it into the same type.
			string serialized = JsonConvert.SerializeObject(search);
			cF4sdPipeClient.Send("phonesearch:" + serialized, App.PipeName, 1000);
		}

		public static void SendComputerDomainSearchValues(cComputerDomainSearchParameters search)
		{
			string serialized = JsonConvert.SerializeObject(search);
			cF4sdPipeClient.Send("computerdomainsearch:" + serialized, App.PipeName, 1000);
		}
		public static void SendUserSidSearchValues(cUserSidSearchParameters search)
		{
			string serialized = JsonConvert.SerializeObject(search);
			cF4sdPipeClient.Send("usersidsearch:" + serialized, App.PipeName, 1000);
		}
		public static void SendTicketSearchValues(cTicketSearchParameters search)
		{
			string serialized = JsonConvert.SerializeObject(search);
			cF4sdPipeClient.Send("ticketsearch:" + serialized, App.PipeName, 1000);
		}

		/// <summary>
		/// Publishes the web communication instance and the connection status helper as global
		/// singletons. Later code reads them through their Instance properties, so this must run
		/// before anything else uses the server.
		/// </summary>
		private static async Task<bool> InitializeCommunicationAsync(bool isDemo)
		{
			MethodBase CM = MethodBase.GetCurrentMethod();
			cLogManager.LogMethodBegin(CM);

			try
			{
				cFasdCockpitCommunicationBase.Instance = isDemo ? new cFasdCockpitCommunicationDemo() : new cFasdCockpitCommunicationWeb();

				// When no valid connection info is found, the method returns false and StartAsync
				// shuts the application down.
				if (!cFasdCockpitCommunicationBase.Instance.CheckConnectionInfo())
				{
					CustomMessageBox.Show("No valid server URL found in registry.", "First Aid Service Desk", enumHealthCardStateLevel.Error);
					cLogManager.LogEntry("No valid server URL found in registry.");

					return false;
				}

				cConnectionStatusHelper connectionStatus = new cConnectionStatusHelper();
				// The authentication delegate is attached before the helper is published as
				// Instance. This ensures no status check runs without it.
				connectionStatus.M42FormBasedAuthentication += F4sdM42FormsAuthentication.M42FormBasedAuthenticationDelegate;
				cConnectionStatusHelper.Instance = connectionStatus;

				// Start the connection status check and wait for it to complete
				await cConnectionStatusHelper.Instance.RunConnectionStatusCheckAsync(splashScreen);
				// Raised explicitly once the initial status is known. StartAsync attaches its own
				// handler only after this method returns.
				cConnectionStatusHelper.Instance.OnApiConnectionStatusChanged();
				return true;
			}
			catch (Exception eException)
			{
				cLogManager.LogException(eException, LogLevels.Error);
			}
			finally
			{
				cLogManager.LogMethodEnd(CM);
			}

			return false;
		}

		/// <summary>
		/// This is an async void event handler, so its caller does not wait for the UI build.
		/// InitializeUiElements catches its own exceptions, so none escape here. Only a transition
		/// to exactly "online" starts the build, and only while the components are not yet built.
		/// </summary>
		private static async void ApiConnectionStatusChanged(cConnectionStatusHelper.enumOnlineStatus? Status)
		{
			if (!AreAppComponentsInitialized && Status == cConnectionStatusHelper.enumOnlineStatus.online)
			{
				await InitializeUiElements();
			}
		}

		/// <summary>
		/// Checks if SwyxIt is installed.
		/// </summary>
		private static bool CheckSwyxIt()
		{
			// The registry is probed under this CLSID, and the ProgID stored for it is compared
			// below.
			Guid swyxItId = new Guid("F8E552F8-4C00-11D3-80BC-00105A653379");

			try
			{
				// The 32-bit registry view (WOW6432Node) is checked first, then the native view.
				// Registry.GetValue returns null for a missing key, so the type pattern simply
				// fails. The ProgID is compared without regard to case.
				if (Registry.GetValue(@"HKEY_CLASSES_ROOT\WOW6432Node\CLSID\{" + swyxItId + "}" + @"\VersionIndependentProgID", null, null) is string value && value.ToLowerInvariant() == "clmgr.clientlinemgr")
				{
					return true;
				}

				if (Registry.GetValue(@"HKEY_CLASSES_ROOT\CLSID\{" + swyxItId + "}" + @"\VersionIndependentProgID", null, null) is string value2 && value2.ToLowerInvariant() == "clmgr.clientlinemgr")
				{
					return true;
				}
			}
			catch (Exception eException)
			{
				cLogManager.LogException(eException);
			}

			return false;
		}

		/// <summary>
		/// Called by C4TapiHelper for every line event. Only "connected" events lead to a search,
		/// and the method entry is logged only after that filter to keep the log small.
		/// </summary>
		private static void TapiMessageHandler(C4TapiHelper.C4TapiLineInfo lineInfo)
		{
			try
			{
				if (lineInfo.eventType != C4TapiHelper.eTapiEventType.connected)
				{
					return;
				}

				MethodBase CM = MethodBase.GetCurrentMethod();
				cLogManager.LogMethodBegin(CM);
				try
				{

					// Outgoing calls are ignored unless the configuration asks for them to be
					// signaled.
					if (lineInfo.IsOutbound && !cFasdCockpitConfig.Instance.PhoneSupport.SignalOutgoingCalls)
					{
						cLogManager.LogEntry("An outgoing call is signaled but signaling outgoing calls is not enabled.");
						return;
					}

					string number = lineInfo.participantPhoneNumber.Trim();

					// The external call prefix configured for the phone system is removed first.
					// For example, with prefix "9", "9+4930123" becomes "+4930123".
					if (!string.IsNullOrEmpty(cFasdCockpitConfig.Instance.PhoneSupport.ExternalCallPrefix))
					{
						if (number.StartsWith(cFasdCockpitConfig.Instance.PhoneSupport.ExternalCallPrefix))
						{
							number = number.Remove(0, cFasdCockpitConfig.Instance.PhoneSupport.ExternalCallPrefix.Length);
						}
					}

					// A number starting with "+" loses its first three characters, and one
					// starting with "00" loses its first four. Math.Min keeps Remove in range for
					// short inputs: "+4" becomes "". For example, "+4930123" becomes "30123".
					if (number.StartsWith("+"))
					{
						int p = Math.Min(number.Length, "+49".Length);
						number = number.Remove(0, p);
					}
					else if (number.StartsWith("00"))
					{
						int p = Math.Min(number.Length, "0049".Length);
						number = number.Remove(0, p);
					}

					// A single remaining leading zero is dropped, so "030123" also becomes
					// "30123". Both number forms then search for the same value.
					if (number.StartsWith("0"))
					{
						number = number.Remove(0, 1);
					}

					SendPhoneSearchValues(new cPhoneSearchParameters
					{
						phone = number,
						name = lineInfo.participantName?.Trim()
					});
				}
				catch (Exception eException)
				{
					cLogManager.LogException(eException);
				}
				finally
				{
					cLogManager.LogMethodEnd(CM);
				}
			}
			catch (Exception eException)
			{
				cLogManager.LogException(eException);
			}
		}

		/// <summary>
		/// Runs on its own thread, started by InitializeUiElements. The helper is created under
		/// InstanceLock and kept only if a line is connected in process; every other outcome
		/// disposes it in the finally block.
		/// </summary>
		private static void StartPhoneCallMonitoring()
		{

			MethodBase CM =
				MethodBase.GetCurrentMethod();
			cLogManager.LogMethodBegin(CM);

			// This early return skips the LogMethodEnd in the finally block, because the try
			// starts below it.
			if (cFasdCockpitConfig.Instance.PhoneSupport.DisablePhoneSupport)
			{
				return;
			}

			bool needsDisposal = false;
			try
			{
				lock (C4TapiHelper.InstanceLock)
				{
					C4TapiHelper.Instance = new C4TapiHelper();
					// Set right after creation, so an exception in Initialize or GetLines still
					// leads to disposal in the finally block.
					needsDisposal = true;
					C4TapiHelper.Instance.Initialize(TapiMessageHandler);

					// Fills C4TapiHelper.Lines, which the line selection below reads.
					C4TapiHelper.Instance.GetLines();
				}

				// Preferably use native  Swyxit
				if (cFasdCockpitConfig.Instance.PhoneSupport.PreferSwyxitNative)
				{
					// If the native client is found and the external monitor starts, the method
					// returns. needsDisposal is still true, so the in-process helper is disposed
					// and only the external process monitors calls.
					if (CheckSwyxIt() && StartPhoneMonitorExternal("SwyxItNative"))
					{
						return;
					}
				}

				lock (C4TapiHelper.InstanceLock)
				{
					string workLine = null;
					// A configured preferred line is used only if it exists in Lines. Otherwise a
					// line is chosen only when exactly one exists. With several lines and no
					// matching preference, nothing is monitored.
					if (C4TapiHelper.Lines != null && !string.IsNullOrEmpty(cFasdCockpitConfig.Instance.PhoneSupport.PreferedTapiLine) && C4TapiHelper.Lines.Contains(cFasdCockpitConfig.Instance.PhoneSupport.PreferedTapiLine))
					{
						workLine = cFasdCockpitConfig.Instance.PhoneSupport.PreferedTapiLine;
					}
					else
					{
						if (C4TapiHelper.Lines != null && C4TapiHelper.Lines.Count == 1)
						{
							workLine = C4TapiHelper.Lines[0];
						}
					}
					
					if (workLine != null)
					{
						// With UseTapi32Bit, the external process is tried first. If it cannot be
						// started, the code falls back to connecting the line in process.
						if (cFasdCockpitConfig.Instance.PhoneSupport.UseTapi32Bit)
						{
							if (StartPhoneMonitorExternal(workLine))
							{
								return;
							}
						}

						// Only a successful connection keeps the helper alive. From then on it
						// calls TapiMessageHandler for line events until Terminate disposes it.
						if (C4TapiHelper.Instance.ConnectLine(workLine))
						{
							needsDisposal = false;
						}
					}
				}
			}
			catch (Exception eException)
			{
				cLogManager.LogException(eException);
			}
			finally
			{
				// Taken again so that disposal does not run alongside Terminate or another use of
				// the shared instance.
				lock (C4TapiHelper.InstanceLock)
				{
					if (needsDisposal && C4TapiHelper.Instance != null)
					{
						C4TapiHelper.Instance.Dispose();
						C4TapiHelper.Instance = null;
					}
				}
				
				cLogManager.LogMethodEnd(CM);
			}
		}

		/// <summary>
		/// Launches F4SD-PhoneMonitor.exe for Swyxit Native or TAPI 32 bit monitoring.
		/// </summary>
		/// <param name="Line">Name of the swyxit or TAPI line to monitor.</param>
		private static bool StartPhoneMonitorExternal(string Line)
		{
			MethodBase CM =
				MethodBase.GetCurrentMethod();
			cLogManager.LogMethodBegin(CM);
			try
			{
				// The monitor executable is looked for in the folder of the entry assembly. If the
				// file is missing, the method returns false and callers fall back to other
				// options.
				string folder = System.IO.Path.GetDirectoryName(System.IO.Path.GetFullPath(Assembly.GetEntryAssembly().Location));

				string file = System.IO.Path.Combine(folder, "F4SD-PhoneMonitor.exe");
				if (System.IO.File.Exists(file))
				{
					string externalCallPrefix = cFasdCockpitConfig.Instance.PhoneSupport.ExternalCallPrefix ?? "";
					string signalOutgoingCalls = cFasdCockpitConfig.Instance.PhoneSupport.SignalOutgoingCalls ? "1" : "0";
					// The arguments are passed in this order: main pipe, phone monitor pipe, line
					// name, external call prefix, and the outgoing-call flag as "1" or "0". Each
					// is quoted, so empty values and values with spaces keep their position.
					string arguments = QuoteArgument(App.PipeName) + " " + QuoteArgument(App.PhoneMonitorPipeName) + " " + QuoteArgument(Line) + " " + QuoteArgument(externalCallPrefix) + " " + QuoteArgument(signalOutgoingCalls);
					Process.Start(file, arguments);

					return true;
				}
			}
			catch (Exception eException)
			{
				cLogManager.LogException(eException);
			}
			finally
			{
				cLogManager.LogMethodEnd(CM);
			}

			return false;
		}

		/// <summary>
		/// Quotes a single command line argument so that it is passed unchanged.
		/// </summary>
		private static string QuoteArgument(string value)
		{
			// Follows the Windows command-line quoting rule. Backslashes are counted and written
			// only once it is known what follows them: before a quote they are doubled and one
			// more is added to escape the quote; before any other character they stay as they are.
			// For example, a\"b becomes "a\\\"b", and null or empty becomes "".
			StringBuilder quoted = new StringBuilder("\"");
			int backslashes = 0;
			foreach (char ch in value ?? "")
			{
				if (ch == '\\')
				{
					backslashes++;
					continue;
				}

				if (ch == '"')
					quoted.Append('\\', backslashes * 2 + 1);
				else
					quoted.Append('\\', backslashes);

				backslashes = 0;
				quoted.Append(ch);
			}

			// Trailing backslashes are doubled so they do not escape the closing quote. For
			// example, C:\dir\ becomes "C:\dir\\".
			quoted.Append('\\', backslashes * 2);
			quoted.Append('"');
			return quoted.ToString();
		}

		/// <summary>
		/// Initializes all UI elements of the application.
		/// </summary>
		private static async Task<bool> InitializeUiElements()
		{
			MethodBase CM = MethodBase.GetCurrentMethod();
			cLogManager.LogMethodBegin(CM);
			try
			{
				splashScreen?.SetStatusText(cMultiLanguageSupport.GetItem("StartUp.SplashScreen.LoadAppViews"));

				// Check health card availability and log missing ones
				CheckHealthCardAvailability();

				// Update the geometry registry values in case the data provder has changed ressources since the last geometry registry update
				UpdateRegistryGeometryBasedOnFirstDataOfDataProvider();

				// The user info reference is read under its lock and checked afterwards, so the
				// lock is not held while the checks run.
				cF4sdUserInfo cockpitUserInfoCopy;
				lock (cFasdCockpitCommunicationBase.CockpitUserInfoLock)
				{
					cockpitUserInfoCopy = cFasdCockpitCommunicationBase.CockpitUserInfo;
				}
				// The M42 menu item is shown only when an M42 server is configured, the user's
				// possible logons include M42 and the menu item exists.
				if (!string.IsNullOrEmpty(cCockpitConfiguration.Instance?.m42ServerConfiguration?.Server))
				{
					if (cockpitUserInfoCopy?.possibleLogons != null && cockpitUserInfoCopy.possibleLogons.Contains(enumAdditionalAuthentication.M42) && App.M42OptionMenuItem != null)
					{
						App.M42OptionMenuItem.Visible = true;
					}
				}

				await InitializeViews();

				// Set before monitoring starts and after the views exist, so a later "online"
				// event does not rebuild them.
				AreAppComponentsInitialized = true;

				// Phone monitoring can block while lines are enumerated, so it runs on a separate
				// thread instead of the caller's.
				Thread monitor = new Thread(StartPhoneCallMonitoring);
				monitor.Start();

				return true;
			}
			catch (Exception eException)
			{
				cLogManager.LogException(eException, LogLevels.Error);
			}
			finally
			{
				cLogManager.LogMethodEnd(CM);
			}

			return false;
		}

		/// <summary>
		/// Checks the availability of health cards for ticket, computer and user searches and logs a message in case none is found.
		/// </summary>
		private static void CheckHealthCardAvailability()
		{
			try
			{
				// A missing ticket health card is logged only as Info, while missing computer or
				// user cards are logged as Error.
				if (!cHealthCardDataHelper.HasAvailableHealthCard(new List<enumFasdInformationClass> { enumFasdInformationClass.Ticket }))
				{
					cLogManager.LogEntry("No available Health Card for Tickets was found.", LogLevels.Info);
				}

				if (!cHealthCardDataHelper.HasAvailableHealthCard(new List<enumFasdInformationClass> { enumFasdInformationClass.Computer }))
				{
					cLogManager.LogEntry("No available Health Card for computers was found.", LogLevels.Error);
				}

				if (!cHealthCardDataHelper.HasAvailableHealthCard(new List<enumFasdInformationClass> { enumFasdInformationClass.User }))
				{
					cLogManager.LogEntry("No available Health Card for users was found.", LogLevels.Error);
				}
			}
			catch (Exception eException)
			{
				cLogManager.LogException(eException);
			}
		}

		/// <summary>
		/// Terminates application specific functionality.
		/// </summary>
		public static void Terminate()
		{
			MethodBase CM =
				MethodBase.GetCurrentMethod();
			cLogManager.LogMethodBegin(CM);
			try
			{
				lock (C4TapiHelper.InstanceLock)
				{
					if (C4TapiHelper.Instance != null)
					{
						C4TapiHelper.Instance.Dispose();
						C4TapiHelper.Instance = null;
					}
				}
			}
			catch (Exception eException)
			{
				cLogManager.LogException(eException);
			}
			finally
			{
				cLogManager.LogMethodEnd(CM);
			}
		}


		/// <summary>
		/// Updates the stored details page geometry based on the computer health card configuration,
		/// smoothed with the previously stored values.
		/// </summary>
		private static void UpdateRegistryGeometryBasedOnFirstDataOfDataProvider()
		{
			MethodBase CM = MethodBase.GetCurrentMethod();
			cLogManager.LogMethodBegin(CM);

			try
			{
				// An empty stored value gives empty lists. This keeps the enumerators below valid
				// and means nothing is smoothed on the first run.
				var cockpitGeometry = string.IsNullOrEmpty(cFasdCockpitConfig.Instance.DetailsPageMaxGeometry)
					? new DetailsPageGeometry
					{
						DetailsCollectionGeometry = new DetailsPageDataHistoryCollectionGeometryModel
						{
							SubtitleCount = new List<int>()
						},
						WidgetGeometryList = new List<DetailsPageWidgetGeometryModel>()
					}
					: JsonConvert.DeserializeObject<DetailsPageGeometry>(cFasdCockpitConfig.Instance.DetailsPageMaxGeometry);

				// Uses the first health card whose information classes include Computer.
				var healthCard = cF4SDCockpitXmlConfig.Instance.HealthCardConfig.HealthCards
					.FirstOrDefault(card => card.Value.InformationClasses.Contains(enumFasdInformationClass.Computer))
					.Value;

				DetailsPageGeometry tempDetailsPage = new DetailsPageGeometry
				{
					DetailsCollectionGeometry = new DetailsPageDataHistoryCollectionGeometryModel
					{
						SubtitleCount = new List<int>()
					},
					WidgetGeometryList = new List<DetailsPageWidgetGeometryModel>()
				};

				// Each static state category becomes one widget, with both title and detail counts
				// equal to its number of states.
				foreach (var categoryState in healthCard.CategoriesStatic.StateCategories)
				{
					tempDetailsPage.WidgetGeometryList.Add(new DetailsPageWidgetGeometryModel
					{
						WidgetTitleCount = categoryState.States.Count,
						WidgetDetailCount = categoryState.States.Count
					});
				}

				tempDetailsPage.DetailsCollectionGeometry.ColumnCount = healthCard.MaxAgeInDays;

				foreach (var dataHistoriesGroup in healthCard.CategoriesHistory.StateCategories)
				{
					// Counts the group's states plus the child states of any aggregation among
					// them. For example, three states, one of which is an aggregation with two
					// children, give 3 + 2 = 5.
					int aggregationSubtitleCount = dataHistoriesGroup.States.Count;

					foreach (var stateCategory in dataHistoriesGroup.States)
					{
						if (stateCategory is cHealthCardStateAggregation aggregation)
						{
							aggregationSubtitleCount += aggregation.States.Count;
						}
					}

					tempDetailsPage.DetailsCollectionGeometry.SubtitleCount.Add(aggregationSubtitleCount);
				}

				// The stored widget list is walked in step with the new one. When the stored list
				// is shorter, MoveNext returns false and the remaining new widgets stay
				// unsmoothed.
				using (var oldWidgetEnumerator = cockpitGeometry.WidgetGeometryList.GetEnumerator())
				{
					foreach (var newWidget in tempDetailsPage.WidgetGeometryList)
					{
						if (oldWidgetEnumerator.MoveNext())
						{
							var oldWidget = oldWidgetEnumerator.Current;

							newWidget.WidgetTitleCount = cUtility.SmoothedInt(oldWidget.WidgetTitleCount, newWidget.WidgetTitleCount);
							newWidget.WidgetDetailCount = cUtility.SmoothedInt(oldWidget.WidgetDetailCount, newWidget.WidgetDetailCount);
						}
					}
				}

				tempDetailsPage.DetailsCollectionGeometry.ColumnCount = cUtility.SmoothedInt(cockpitGeometry.DetailsCollectionGeometry.ColumnCount, tempDetailsPage.DetailsCollectionGeometry.ColumnCount);

				using (var oldSubtitleEnumerator = cockpitGeometry.DetailsCollectionGeometry.SubtitleCount.GetEnumerator())
				{
					for (int i = 0; i < tempDetailsPage.DetailsCollectionGeometry.SubtitleCount.Count; i++)
					{
						if (oldSubtitleEnumerator.MoveNext())
						{
							// Despite the name, oldValue holds the newly computed count. The
							// stored value comes from the enumerator and is passed first, matching
							// the widget calls above.
							int oldValue = tempDetailsPage.DetailsCollectionGeometry.SubtitleCount[i];
							int tempValue = cUtility.SmoothedInt(oldSubtitleEnumerator.Current, oldValue);
							tempDetailsPage.DetailsCollectionGeometry.SubtitleCount[i] = tempValue;
						}
					}
				}

				cFasdCockpitConfig.Instance.DetailsPageMaxGeometry = JsonConvert.SerializeObject(tempDetailsPage);
				// Only the DetailsPageMaxGeometry setting is saved, by name.
				cFasdCockpitConfig.Instance.Save(nameof(cFasdCockpitConfig.Instance.DetailsPageMaxGeometry));
			}
			catch (Exception ex)
			{
				cLogManager.LogException(ex);
			}
			finally
			{
				cLogManager.LogMethodEnd(CM);
			}
		}

		/// <summary>
		/// Returns the stored geometry, or empty lists if nothing is stored yet. It returns null
		/// when deserialization fails, after logging the exception.
		/// </summary>
		private static DetailsPageGeometry BaseDetailsPageGeometry()
		{
			try
			{
				string json = cFasdCockpitConfig.Instance.DetailsPageMaxGeometry;

				DetailsPageGeometry tempDetailsPageGeometryResult = string.IsNullOrEmpty(json)
					? new DetailsPageGeometry
					{
						DetailsCollectionGeometry = new DetailsPageDataHistoryCollectionGeometryModel
						{
							SubtitleCount = new List<int>()
						},
						WidgetGeometryList = new List<DetailsPageWidgetGeometryModel>()
					}
					: JsonConvert.DeserializeObject<DetailsPageGeometry>(json);

				return tempDetailsPageGeometryResult;
			}
			catch (Exception eException)
			{
				cLogManager.LogException(eException);
			}

			return null;
		}

		/// <summary>
		/// Runs in two phases on the UI dispatcher. WPF windows must be created on that thread, and
		/// this code may continue on another thread after an await. The second phase uses slimPage
		/// and detailsPage, so it waits until the first phase has finished.
		/// </summary>
		private static async Task InitializeViews()
		{
			MethodBase CM = MethodBase.GetCurrentMethod();
			cLogManager.LogMethodBegin(CM);

			try
			{
				// DispatcherOperation.Task completes when the queued action has run. Task.WhenAll
				// therefore waits for both views to be constructed.
				await Task.WhenAll(new List<Task>()
				{
					Application.Current.Dispatcher.BeginInvoke(
					new Action(() =>
					{
						slimPage = new SlimPageView();
					}), DispatcherPriority.Normal).Task,

					Application.Current.Dispatcher.BeginInvoke(
					new Action(() =>
					{
						detailsPage = new Pages.DetailsPage.DetailsPageView();
					}), DispatcherPriority.Normal).Task
				});

				await Task.WhenAll(new List<Task>()
				{
					Application.Current.Dispatcher.BeginInvoke(
					new Action(() =>
					{
						// Applies the geometry that
						// UpdateRegistryGeometryBasedOnFirstDataOfDataProvider saved earlier in
						// InitializeUiElements.
						detailsPage.SetGeometryValues(BaseDetailsPageGeometry());
					}), DispatcherPriority.Normal).Task,

					Application.Current.Dispatcher.BeginInvoke(
					new Action(() =>
					{
						slimPage.SetZoomValue(cFasdCockpitConfig.Instance.SlimPageZoom);
					}), DispatcherPriority.Normal).Task,

					Application.Current.Dispatcher.BeginInvoke(
					new Action(() =>
					{
						detailsPage.SetZoomValue(cFasdCockpitConfig.Instance.DetailsPageZoom);
					}), DispatcherPriority.Normal).Task,
				});
			}
			catch (Exception eException)
			{
				cLogManager.LogException(eException);
			}
			finally
			{
				cLogManager.LogMethodEnd(CM);
			}
		}
	}
}
