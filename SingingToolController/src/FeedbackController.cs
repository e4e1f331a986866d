using System;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SingingTool.Controller.Interface;
using SingingTool.Model;

namespace SingingTool.Controller
{
    /// <summary>
    /// Sends the user's feedback to the singing service.
    /// </summary>
    public class FeedbackController : BaseController
    {
        private static readonly HttpClient _httpClient = new HttpClient();

        public static FeedbackController Instance { get; } = new FeedbackController();

        public static IFeedbackWinMgr FeedbackWinMgr { private get; set; }

        private FeedbackController() : base()
        {
        }

        /// <summary>
        /// Shows the feedback window and posts what the user filled in, with the user's account
        /// and, when their boxes are checked, the project as JSON and the e-mail address, to the
        /// service's /feedback. A post that fails is logged.
        /// </summary>
        public async Task DoFeedback()
        {
            string viewModelJson = FeedbackWinMgr.ShowFeedbackWindow(out bool isProjectUploadChecked, out bool isUserEmailChecked);
            if (viewModelJson == null)
            {
                return;
            }
            JObject feedback = JObject.Parse(viewModelJson);
            if (isProjectUploadChecked)
            {
                feedback["ProjectJsonStr"] = JsonConvert.SerializeObject(AppModel);
            }
            if (!isUserEmailChecked)
            {
                feedback["UserMail"] = string.Empty;
            }
            feedback["UUID"] = AccountConfig.Default.AccountUUId;
            try
            {
                string url = Model.AppConfig.Default.SingingServiceUrl.TrimEnd('/') + "/feedback";
                using StringContent content = new StringContent(feedback.ToString(Formatting.None), Encoding.UTF8, "application/json");
                using HttpResponseMessage response = await _httpClient.PostAsync(url, content).ConfigureAwait(false);
                response.EnsureSuccessStatusCode();
            }
            catch (Exception e)
            {
                LogController.Instance.LogException(e);
            }
        }
    }
}
