/*
 * Runs an interactive sign-in to the IT service management server inside a WebView2 control and
 * returns the backend's answer to registering the token it gets. When the control loads, it builds
 * a browser environment, reads the server name from the cockpit configuration and points the
 * control at the server's authorize endpoint. Every navigation then passes through the
 * NavigationStarting handler, which watches for redirects to the server's /wm/ path. A token found
 * in such a redirect is checked by ProcessAccessToken and then registered for the current cockpit
 * user. M42FormBasedAuthenticationDelegate shows the window modally and returns UserInfoChange, or
 * null.
 */
using LORDALIX.Logging;
using LORDALIX.Matrix42.WebClient;
using LORDALIX.FASD.Base;
using LORDALIX.MultiLanguage;
using FasdDesktopUi.Basics;
using FasdDesktopUi.Pages.M42AuthenticationPage;
using Microsoft.Web.WebView2.Core;
using System;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using LORDALIX.FASD.Cockpit.Communication;
using System.Threading.Tasks;
using System.IO;
using System.Globalization;

namespace FasdDesktopUi.Pages.M42AuthenticationPage
{
    /// <summary>
    /// Interaction logic for F4sdM42FormsAuthentication.xaml
    /// </summary>
    public partial class F4sdM42FormsAuthentication : Window
    {
        /// <summary>
        /// Host name of the server, read in WebLogon_Loaded; the logon URL and the redirect checks
        /// in the navigation handler are all built from it.
        /// </summary>
        private string _M42Server;
        private Uri _logonUrl = null;

        private bool regainToken = false;
        /// <summary>
        /// Filled by ProcessAccessToken with the user info the server returns for the token being
        /// checked.
        /// </summary>
        private cM42UserInfoResult userInfoM42 = null;


        /// <summary>
        /// True when the window is opened to sign in again; this changes the header text and shows
        /// the window in the taskbar.
        /// </summary>
        bool Reauthenticate = false;

        public F4sdM42FormsAuthentication(bool Reauthenticate)
        {
            InitializeComponent();

            // The failure message stays hidden until a token cannot be checked or registered.
            NoAccessTokenMessage.Visibility = Visibility.Collapsed;
            this.Reauthenticate = Reauthenticate;
        }

        // Connect it to a event in XAML
        private void CloseIcon_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Setting DialogResult to false makes ShowDialog in M42FormBasedAuthenticationDelegate
            // return false, so the caller gets null.
            DialogResult = false;
            Close();
        }


        private void StartForm()
        {
            // response_type=token asks the server to put the access token in the URL fragment of
            // its redirect, which is where the navigation handler looks for it.
            _logonUrl = new Uri("https://" + _M42Server + "/m42Services/api/sts/authorize?client_id=ServiceStore.NewUX&scope=urn:matrix42NewUX&response_type=token&autoLogin=true");

            WebLogon.Source = _logonUrl;
        }

        /// <summary>
        /// The browser environment must exist before any navigation, so StartForm runs only after
        /// EnsureCoreWebView2Async has finished.
        /// </summary>
        private async void WebLogon_Loaded(object sender, RoutedEventArgs e)
        {
            MethodBase CM = MethodInfo.GetCurrentMethod();
            cLogManager.LogMethodBegin(CM);
            try
            {
                string userDataFolder = cLogManagerFile.GetDefaultPath(false, null, null, "WebViewData");
                // The WebView2 user data is kept in the parent directory of the default log path
                // built for "WebViewData".
                userDataFolder = System.IO.Path.GetDirectoryName(userDataFolder);
                CultureInfo ci = new CultureInfo(cMultiLanguageSupport.CurrentLanguage);
                // The browser language follows the current UI language, and sign-in with the OS
                // primary account is allowed so that a known account can be used without typing
                // credentials.
                var M42Environment = await Microsoft.Web.WebView2.Core.CoreWebView2Environment.CreateAsync(null, userDataFolder, new CoreWebView2EnvironmentOptions() { Language = ci.TextInfo.CultureName, AllowSingleSignOnUsingOSPrimaryAccount = true });
                var M42EnvironmentOptions = M42Environment.CreateCoreWebView2ControllerOptions();
                await WebLogon.EnsureCoreWebView2Async(M42Environment, M42EnvironmentOptions);


                if (Reauthenticate)
                {
                    TextHeader.Text = cMultiLanguageSupport.GetItem("M42Settings.FormsAuthentication.HeaderResign");
                    this.ShowInTaskbar = true;
                }

                _M42Server = cCockpitConfiguration.Instance?.m42ServerConfiguration?.Server;
                // Without a server name or a signed-in cockpit user there is nothing to
                // authenticate; closing here leaves DialogResult unset, so ShowDialog returns
                // false.
                if (string.IsNullOrEmpty(_M42Server) || cFasdCockpitCommunicationBase.CockpitUserInfo == null)
                {
                    Close();
                    return;
                }

                StartForm();
            }
            catch (Exception exp)
            {
                cLogManager.LogException(exp, LogLevels.Error, "WebLogon_Loaded");
            }
            finally
            {
                cLogManager.LogMethodEnd(CM);
            }
        }



        /// <summary>
        /// Sees every navigation the control starts, including redirects, and acts only on those
        /// whose host matches the configured server (compared in lower case) and whose path is
        /// /wm/.
        /// </summary>
        private async void WebLogon_NavigationStarting(object sender, CoreWebView2NavigationStartingEventArgs e)
        {
            MethodBase CM = MethodInfo.GetCurrentMethod();
            cLogManager.LogMethodBegin(CM);
            try
            {
                Uri NewLocation = new Uri(e.Uri);
                string NewLocationHost = NewLocation.Host.ToLowerInvariant();
                string NewLocationPath = NewLocation.LocalPath.ToLowerInvariant();
                string NewLocationFragment = NewLocation.Fragment;
                string NewLocationQuery = NewLocation.Query;

                if (NewLocationFragment == null)
                {
                    NewLocationFragment = "";
                }

                // A redirect with a code= query parameter does not carry the token; navigation is
                // stopped and the authorize request is sent again.
                if ((NewLocationHost == _M42Server.ToLowerInvariant()) && (NewLocationPath == "/wm/") && NewLocationQuery.Contains("code="))
                {
                    // Code flow detected.
                    string NewLocationQueryLocal = NewLocationQuery;

                    // Uri.Query keeps the leading '?', so it is removed before the query is split
                    // into name=value pairs.
                    if (NewLocationQueryLocal.StartsWith("?"))
                    {
                        NewLocationQueryLocal = NewLocationQueryLocal.Remove(0, 1);
                    }

                    var QueryParts = NewLocationQueryLocal.Split('&');
                    string code = null;
                    string state = null;
                    foreach (var idx in QueryParts)
                    {
                        var QueryElement = idx.Split('=');
                        if (QueryElement.Length == 2)
                        {
                            switch (QueryElement[0])
                            {
                                case "code":
                                    code = QueryElement[1];
                                    break;
                                case "state":
                                    state = QueryElement[1];
                                    break;
                            }
                        }
                    }

                    WebLogon.Stop();
                    WebLogon.CoreWebView2.Navigate(_logonUrl.AbsoluteUri);
                }

                // Uri.Fragment keeps the leading '#', so a token redirect such as
                // "#access_token=abc&token_type=Bearer" is matched by the text "#access_token=".
                if ((NewLocationHost == _M42Server.ToLowerInvariant()) && (NewLocationPath == "/wm/") && (NewLocationFragment.Contains("#access_token=")))
                {
                    // While this flag is set, one token redirect is skipped and the flag is
                    // cleared, so the next one is handled.
                    if (regainToken)
                    {
                        regainToken = false;
                        return;
                    }

                    // Navigation is stopped and the browser hidden so that the page cannot move on
                    // while the token is being checked.
                    WebLogon.Stop();
                    this.WebLogon.Visibility = Visibility.Collapsed;

                    var _AccessToken = await ProcessAccessToken(NewLocationFragment);
                    if (_AccessToken == null)
                    {
                        NoAccessTokenMessage.Visibility = Visibility.Visible;
                        return;
                    }

                    cF4sdUserInfo M42UserInfo;
                    // The shared user info is read under its lock; the token is registered under
                    // that user's Id.
                    lock (cFasdCockpitCommunicationBase.CockpitUserInfoLock)
                    {
                        M42UserInfo = cFasdCockpitCommunicationBase.CockpitUserInfo;
                    }

                    // The registration sends the raw token as the secret of type M42AccessToken
                    // and asks the backend to create a permanent token.
                    cF4SDTokenRegistration RegisterToken = new cF4SDTokenRegistration
                    {
                        UserId = M42UserInfo.Id,
                        TokenType = cF4SDTokenRegistration.enumTokenType.M42AccessToken,
                        Secret = _AccessToken,
                        AutoCreatePermanent = true
                    };

                    // A null result means registration failed; the window stays open and shows the
                    // failure message, and DialogResult stays unset.
                    var result = await cFasdCockpitCommunicationBase.Instance.RegisterExternalTokenAsync(RegisterToken);
                    if (result == null)
                    {
                        NoAccessTokenMessage.Visibility = Visibility.Visible;
                        return;
                    }

                    // UserInfoChange must be set before DialogResult is true, because the caller
                    // reads it as soon as ShowDialog returns.
                    UserInfoChange = result;
                    this.DialogResult = true;
                    Close();
                }
            }
            catch (Exception exp)
            {
                cLogManager.LogException(exp, LogLevels.Error, "WebLogon_NavigationStarting");
            }
            finally
            {
                cLogManager.LogMethodEnd(CM);
            }
        }


        /// <summary>
        /// Returns the token only if it parses, names a user object, opens a web client connection
        /// and yields user info without error; every other outcome, including an exception, gives
        /// null.
        /// </summary>
        private async Task<string> ProcessAccessToken(string Fragment)
        {
            MethodBase CM = MethodInfo.GetCurrentMethod();
            cLogManager.LogMethodBegin(CM);
            try
            {
                // For "#access_token=abc&token_type=Bearer" the parts are "#access_token=abc" and
                // "token_type=Bearer"; only pairs that split into exactly two pieces are read, and
                // the first gives "abc".
                var FragmentParts = Fragment.Split('&');
                string _AccessToken = null;
                foreach (var idx in FragmentParts)
                {
                    var FragmentElement = idx.Split('=');
                    if (FragmentElement.Length == 2)
                    {
                        switch (FragmentElement[0])
                        {
                            case "#access_token":
                                _AccessToken = FragmentElement[1];
                                break;
                        }
                    }
                }

                // If no access_token pair was found, _AccessToken is still null when it is handed
                // to the payload parser.
                cM42TokenPayload AccessToken = cM42TokenPayload.GetAccessPayload(_AccessToken, false);
                if (AccessToken != null)
                {
                    // A payload with an empty user object Id is treated as not valid and the
                    // method falls through to null.
                    if (AccessToken.UserObjectId != Guid.Empty)
                    {
                        // The token is tried against the server itself: the client sends it as a
                        // bearer token, and the user info call succeeds only if the server accepts
                        // it.
                        cM42WebClient M42WebClient = new cM42WebClient(_M42Server);

                        M42WebClient.SetBearerToken(_AccessToken);
                        var ConnectResult = await M42WebClient.Open();
                        if (ConnectResult == cM42WebClient.eReason.NoError)
                        {
                            userInfoM42 = await M42WebClient.GetUserInfoAsync();
                            if (userInfoM42.Reason == cM42WebClient.eReason.NoError)
                            {
                                return _AccessToken;
                            }
                        }
                    }
                }
            }
            catch (Exception exp)
            {
                cLogManager.LogException(exp, LogLevels.Error, "ProcessAccessToken");
            }
            finally
            {
                cLogManager.LogMethodEnd(CM);
            }
            return null;
        }


        /// <summary>
        /// Creates the window in reauthentication mode and blocks on ShowDialog; returns
        /// UserInfoChange only when the dialog ended with true, otherwise null.
        /// </summary>
        public static cF4SdUserInfoChange M42FormBasedAuthenticationDelegate()
        {
            MethodBase CM = MethodInfo.GetCurrentMethod();
            cLogManager.LogMethodBegin(CM);
            try
            {
                F4sdM42FormsAuthentication frmBasedAuthentication = new F4sdM42FormsAuthentication(true);
                var AuthResult = frmBasedAuthentication.ShowDialog();

                if (AuthResult == true)
                {
                    return frmBasedAuthentication.UserInfoChange;
                }
            }
            catch (Exception exp)
            {
                cLogManager.LogException(exp, LogLevels.Error, "M42FormBasedAuthenticationDelegate");
            }
            finally
            {
                cLogManager.LogMethodEnd(CM);
            }
            return null;
        }



        /// <summary>
        /// Navigating to about:blank first ensures that setting Source to the logon URL loads the
        /// page again even if the control already shows that URL.
        /// </summary>
        private void butRefresh_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            MethodBase CM = MethodBase.GetCurrentMethod();
            cLogManager.LogMethodBegin(CM);
            try
            {
                WebLogon.Stop();
                WebLogon.Source = new Uri("about:blank");
                // Rebuilds the same authorize URL as StartForm, so the code-flow branch of the
                // navigation handler keeps navigating to the current value.
                _logonUrl = new Uri("https://" + _M42Server + "/m42Services/api/sts/authorize?client_id=ServiceStore.NewUX&scope=urn:matrix42NewUX&response_type=token&autoLogin=true");
                WebLogon.Source = _logonUrl;
            }
            catch (Exception exp)
            {
                cLogManager.LogException(exp, LogLevels.Error, "butRefresh_MouseLeftButtonUp");
            }
            finally
            {
                cLogManager.LogMethodEnd(CM);
            }
        }

        /// <summary>
        /// Backend result of the token registration; it is set only on the path that ends with
        /// DialogResult true.
        /// </summary>
        public cF4SdUserInfoChange UserInfoChange { get; private set; }

        private void butClearCookies_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            MethodBase CM = MethodBase.GetCurrentMethod();
            cLogManager.LogMethodBegin(CM);
            try
            {
                // CoreWebView2 is null until EnsureCoreWebView2Async has finished, so cookies are
                // cleared only once the browser exists.
                if (WebLogon?.CoreWebView2?.CookieManager != null)
                {
                    WebLogon.CoreWebView2.CookieManager.DeleteAllCookies();
                }
                // Reloading right after the cookies are cleared makes the server ask for
                // credentials again instead of reusing a stored session; the null event args are
                // never read by the refresh handler.
                butRefresh_MouseLeftButtonUp(sender, null);
            }
            catch (Exception exp)
            {
                cLogManager.LogException(exp, LogLevels.Error, "butClearCookies_MouseLeftButtonUp");
            }
            finally
            {
                cLogManager.LogMethodEnd(CM);
            }
        }
    }

    /// <summary>
    /// Holds a user's first and last name and object Id.
    /// </summary>
    public class cM42UserInfo
    {
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public Guid ObjectId { get; set; }
    }

    /// <summary>
    /// Carries an object in its Data dependency property; as a Freezable it can sit in a resource
    /// dictionary and take part in bindings there, which lets elements outside the visual tree
    /// reach a value.
    /// </summary>
    public class BindingProxy : Freezable
    {
        /// <summary>
        /// Freezable requires this override so that WPF can create new instances when it clones or
        /// freezes the proxy.
        /// </summary>
        protected override Freezable CreateInstanceCore()
        {
            return new BindingProxy();
        }

        /// <summary>
        /// Registered with a null default, so Data stays null until a value or binding is assigned.
        /// </summary>
        public static readonly DependencyProperty DataProperty =
            DependencyProperty.Register("Data", typeof(object), typeof(BindingProxy), new UIPropertyMetadata(null));

        public object Data
        {
            get
            {
                return GetValue(DataProperty);
            }
            set
            {
                SetValue(DataProperty, value);
            }
        }
    }
}
