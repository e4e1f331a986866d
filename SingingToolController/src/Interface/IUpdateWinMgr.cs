namespace SingingTool.Controller.Interface
{
    /// <summary>
    /// Shows the update window (App hands in the one that does it).
    /// </summary>
    public interface IUpdateWinMgr
    {
        /// <summary>
        /// A forced update leaves the user no way on with this version; updateUrl is the download.
        /// </summary>
        void ShowUpdateWindow(bool isForce, string updateUrl);
    }
}
