/*
 * Runs a browser-based sign-in inside a dialog and stores the credentials it yields. The
 * constructor clears browser cookies, posts the platform credentials to a pre-auth endpoint and
 * loads the portal login page built from the returned code. When the embedded browser's address
 * later carries an authcode query, WebBrowser_AddressChanged exchanges it for an access key. It
 * then uses that key to fetch the phone number, saves everything to AccountConfig.Default and
 * closes the dialog with DialogResult true. Every request goes through SendPostRequestAsync and is
 * blocked on synchronously, and OnClosed shuts the browser down when the window closes.
 */
using CefSharp;
using Newtonsoft.Json;
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

namespace SingingTool.Module.User
{
    /// <summary>
    /// Interaction logic for LoginWindow.xaml
    /// </summary>
    public partial class LoginWindow : Window
    {
        /// <summary>
        /// One client shared by all LoginWindow instances, so connections are reused across logins
        /// instead of being opened per window.
        /// </summary>
        private static readonly HttpClient _httpClient = new HttpClient();

        private const string _preAuthServiceHost = "https://auth-service.example/api/PreAuth";
        private const string _accessKeyServiceHost = "https://auth-service.example/api/AccessKey";
        private const string _accountServiceHost = "https://auth-service.example/api/Account";
        /// <summary>
        /// {0} is filled with the pre-auth code from the first request, and the result is parsed by
        /// Uri before loading.
        /// </summary>
        private const string _accountLoginPortalHost = "https://login-portal.example/Account/Login?PreAuthCode={0}&ForceLogin=false&RefreshAccessKey=true&CallbackUrl=https%3A%2F%2Fauth-service.example%2Fapi%2FPreAuth"; 

        /// <summary>
        /// Sent in the body of all three requests alongside the fields specific to each step.
        /// </summary>
        private const string _platformId = "YOUR_PLATFORM_ID"; 
        private const string _platformKey = "YOUR_PLATFORM_KEY";

        /// <summary>
        /// Set from the access-key response before the account lookup, so it keeps that value even
        /// when the lookup fails and the dialog stays open.
        /// </summary>
        public string AccountUUId { get; set; }

        public LoginWindow()
        {
            InitializeComponent();
            // Hooked before any request can fail, so the browser is shut down however the window
            // ends up closing.
            Closed += OnClosed;

            // Clear cookie to make sure pomelo login page work
            Cef.GetGlobalCookieManager().DeleteCookies();

            // Query login address from CCI service
            PreAuthInfo preAuthInfo = new PreAuthInfo { PlatformId = _platformId, PlatformKey = _platformKey };
            try
            {
                // Blocks the UI thread on the request. A failed request yields null, and a null or
                // malformed body throws either here or at response.Code, both ending in the catch
                // that sets the title.
                PreAuthCodeResponse response = JsonConvert.DeserializeObject<PreAuthCodeResponse>(SendPostRequestAsync(_preAuthServiceHost, JsonConvert.SerializeObject(preAuthInfo)).Result);
                // Any other code leaves the browser empty and shows no message.
                if (response.Code == 200)
                {
                    Uri loginUri = new Uri(string.Format(_accountLoginPortalHost, response.PreAuthCode));
                    wfBrowser.Load(loginUri.AbsoluteUri);
                }
            }
            catch (Exception)
            {
                // The error is reported only in the title bar, and the window stays open.
                this.Title = "网络连接出错，请稍后再试";
            }
        }

        private void WebBrowser_AddressChanged(object sender, AddressChangedEventArgs e)
        {
            // Invoke runs the body on the window's thread, which DialogResult and Close need, and
            // blocks the caller until it finishes.
            Dispatcher.Invoke(() =>
            {
                // The response should be a URL query that with authcode
                Uri uri = new Uri(e.Address);
                // Contains is case-sensitive and scans the whole query string, so any query
                // containing "authcode" triggers the exchange.
                if (uri.Query.Contains("authcode"))
                {
                    // Takes whatever follows the first '=' up to the next '&'. For "?authcode=abc"
                    // and "?authcode=abc&x=1" this is "abc".
                    string authCode = uri.Query.Split('=')[1].Split('&')[0]; // authcode is in the 2nd place

                    // Get Access key information
                    AccessKeyInfo accessKeyInfo = new AccessKeyInfo { PlatformId = _platformId, PlatformKey = _platformKey, AuthCode = authCode };
                    try
                    {
                        AccessKeyResponse accessKeyResponse = JsonConvert.DeserializeObject<AccessKeyResponse>(SendPostRequestAsync(_accessKeyServiceHost, JsonConvert.SerializeObject(accessKeyInfo)).Result);
                        // A missing body or a non-200 code leaves the window open on the current
                        // page.
                        if (accessKeyResponse != null && accessKeyResponse.Code == 200)
                        {
                            // DialogResult is set only after the account lookup succeeds and
                            // settings are saved.
                            AccountUUId = accessKeyResponse.AccountUUId;
                            // Get account information (phone number)
                            AccountInfo accountInfo = new AccountInfo { PlatformId = _platformId, PlatformKey = _platformKey, AccountUUId = AccountUUId, AccessKey = accessKeyResponse.Accesskey };
                            // This request needs both the access key and the account id returned
                            // by the previous one.
                            AccountResponse response = JsonConvert.DeserializeObject<AccountResponse>(SendPostRequestAsync(_accountServiceHost, JsonConvert.SerializeObject(accountInfo)).Result);
                            if (response != null && response.Code == 200)
                            {
                                Model.AccountConfig accounrConfig = Model.AccountConfig.Default;
                                accounrConfig.Token = accessKeyResponse.Accesskey;
                                accounrConfig.TokenExpireTime = accessKeyResponse.AccessKeyExpireTime;
                                accounrConfig.AccountUUId = accessKeyResponse.AccountUUId;
                                accounrConfig.PhoneNumber = response.PhoneNumber;
                                // Settings are persisted before DialogResult is set, so they are
                                // already saved when ShowDialog returns to the caller.
                                accounrConfig.Save();
                                DialogResult = true;
                                Close();
                            }
                        }
                    }
                    catch (Exception)
                    {
                        // Closing without setting DialogResult makes ShowDialog return false.
                        Close();
                    }
                }
            });
        }

        /// <summary>
        /// Posts the content as JSON and returns the raw body whatever the HTTP status, leaving
        /// success checks to the Code field that callers parse. Any exception, including
        /// cancellation after 30 seconds, becomes null.
        /// </summary>
        private async Task<String> SendPostRequestAsync(string url, string content)
        {
            try
            {
                // This setting applies to the whole process and is reassigned on every call before
                // the request is built.
                System.Net.ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Tls11 | System.Net.SecurityProtocolType.Tls12;
                var requestMessage = new HttpRequestMessage(HttpMethod.Post, url);
                requestMessage.Content = new StringContent(content);
                requestMessage.Content.Headers.ContentType = new MediaTypeHeaderValue("application/json");
                using (CancellationTokenSource cts = new CancellationTokenSource(TimeSpan.FromSeconds(30)))
                {
                    // ConfigureAwait(false) keeps the continuation off the UI thread, which the
                    // callers' blocking .Result relies on to avoid waiting on itself.
                    var response = await _httpClient.SendAsync(requestMessage, cts.Token).ConfigureAwait(false);
                    return await response.Content.ReadAsStringAsync();
                }
            }
            catch (Exception)
            {
                return null;
            }
        }

        private void OnClosed(object sender, EventArgs e)
        {
            // Passing true forces the close instead of waiting on the page.
            wfBrowser.GetBrowser().CloseBrowser(true);
        }

        /// <summary>
        /// Request bodies; Newtonsoft writes each property under its own name.
        /// </summary>
        private class PreAuthInfo
        {
            public string PlatformId { get; set; }
            public string PlatformKey { get; set; }
        }
        private class AccessKeyInfo
        {
            public string PlatformId { get; set; }
            public string PlatformKey { get; set; }
            public string AuthCode { get; set; }
        }
        private class AccountInfo
        {
            public string PlatformId { get; set; }
            public string PlatformKey { get; set; }
            public string AccountUUId { get; set; }
            public string AccessKey { get; set; }
        }
        /// <summary>
        /// Response bodies; Newtonsoft matches names case-insensitively, so Accesskey binds
        /// whatever casing the JSON uses.
        /// </summary>
        private class PreAuthCodeResponse
        {
            public string PreAuthCode { get; set; }
            public DateTime PreAuthCodeExpireTime { get; set; }
            public int Code { get; set; }
            public string Message { get; set; }
        }
        private class AccessKeyResponse
        {
            public string AccountUUId { get; set; }
            public DateTime AccessKeyExpireTime { get; set; }
            public string Accesskey { get; set; }
            public int Code { get; set; }
            public string Message { get; set; }
        }
        private class AccountResponse
        {
            public string AccountUUId { get; set; }
            public string PhoneNumber { get; set; }
            public int Code { get; set; }
            public string Message { get; set; }
        }
    }
}
