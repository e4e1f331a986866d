/*
 * Opens the portal's sign-out page in the window. The constructor posts the platform credentials
 * to the pre-auth endpoint through SendPostRequestAsync and blocks on the result. It then
 * navigates LogoutPage to the logout URL built from the returned code. It clears no cookies, hooks
 * no Closed handler and leaves saved settings untouched.
 */
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using Newtonsoft.Json;

using CefSharp;

namespace SingingTool.Module.User
{
    /// <summary>
    /// Interaction logic for LogoutWindow.xaml
    /// </summary>
    public partial class LogoutWindow : Window
    {
        /// <summary>
        /// Shared by all LogoutWindow instances, and separate from the login window's client.
        /// </summary>
        private static readonly HttpClient _httpClient = new HttpClient();

        private const string _preAuthServiceHost = "https://auth-service.example/api/PreAuth";
        private const string _accountLogoutPortalHost = "https://login-portal.example/Account/Logout?PreAuthCode={0}&CallbackUrl=https%3A%2F%2Fauth-service.example%2Fapi%2FPreAuth";

        private const string _platformId = "YOUR_PLATFORM_ID";
        private const string _platformKey = "YOUR_PLATFORM_KEY";

        public LogoutWindow()
        {
            InitializeComponent();

            // Query login address from CCI service
            PreAuthInfo preAuthInfo = new PreAuthInfo { PlatformId = _platformId, PlatformKey = _platformKey };
            try
            {
                // Blocks the UI thread. A failed request returns null, and the exception that
                // follows is swallowed below, leaving the window without a page.
                PreAuthCodeResponse response = JsonConvert.DeserializeObject<PreAuthCodeResponse>(SendPostRequestAsync(_preAuthServiceHost, JsonConvert.SerializeObject(preAuthInfo)).Result);
                // Other codes also leave LogoutPage unnavigated, with no message shown.
                if (response.Code == 200)
                {
                    Uri logoutUri = new Uri(string.Format(_accountLogoutPortalHost, response.PreAuthCode));
                    LogoutPage.Navigate(logoutUri);
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Works like the login window's helper but leaves ServicePointManager.SecurityProtocol as
        /// it is. Failures and the 30 second timeout both return null.
        /// </summary>
        private async Task<String> SendPostRequestAsync(string url, string content)
        {
            try
            {
                var requestMessage = new HttpRequestMessage(HttpMethod.Post, url);
                requestMessage.Content = new StringContent(content);
                requestMessage.Content.Headers.ContentType = new MediaTypeHeaderValue("application/json");
                using (CancellationTokenSource cts = new CancellationTokenSource(TimeSpan.FromSeconds(30)))
                {
                    // ConfigureAwait(false) keeps the continuation from needing the UI thread that
                    // the constructor is blocking.
                    var response = await _httpClient.SendAsync(requestMessage, cts.Token).ConfigureAwait(false);
                    return await response.Content.ReadAsStringAsync();
                }
            }
            catch (Exception)
            {
                return null;
            }
        }
        private class PreAuthInfo
        {
            public string PlatformId { get; set; }
            public string PlatformKey { get; set; }
        }
        private class PreAuthCodeResponse
        {
            public string PreAuthCode { get; set; }
            public DateTime PreAuthCodeExpireTime { get; set; }
            public int Code { get; set; }
            public string Message { get; set; }
        }
    }
}
