/*
 * A single shared instance opens the feedback dialog modally. When the dialog closes with a true
 * result, it returns the filled-in view model serialized to JSON; otherwise it returns null.
 */
using Newtonsoft.Json;
using SingingTool.Controller.Interface;
using SingingTool.Module.Feedback;

namespace SingingTool.Module
{
    /// <summary>
    /// Shows FeedbackWindow and hands back what the user filled in.
    /// </summary>
    public class FeedbackWinMgr : IFeedbackWinMgr
    {
        public static FeedbackWinMgr Instance { get; } = new FeedbackWinMgr();

        private FeedbackWinMgr()
        {
        }

        public string ShowFeedbackWindow(out bool isProjectUploadChecked, out bool isUserEmailChecked)
        {
            var viewModel = new FeedbackViewModel();
            bool isSent = new FeedbackWindow(viewModel).ShowDialog() == true;
            // Both check box states are reported even when the dialog was cancelled.
            isProjectUploadChecked = viewModel.CheckProjectUpload;
            isUserEmailChecked = viewModel.CheckUserEmail;
            return isSent ? JsonConvert.SerializeObject(viewModel) : null;
        }
    }
}
