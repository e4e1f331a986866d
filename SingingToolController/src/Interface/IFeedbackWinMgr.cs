namespace SingingTool.Controller.Interface
{
    /// <summary>
    /// Shows the feedback window (App hands in the one that does it).
    /// </summary>
    public interface IFeedbackWinMgr
    {
        /// <summary>
        /// The JSON of the filled feedback view model, or null when the user cancels; tells
        /// whether the user asked for the project to go with it and to be answered by e-mail.
        /// </summary>
        string ShowFeedbackWindow(out bool isProjectUploadChecked, out bool isUserEmailChecked);
    }
}
