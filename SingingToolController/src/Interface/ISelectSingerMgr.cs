namespace SingingTool.Controller.Interface
{
    /// <summary>
    /// Lets the user pick a singer (App hands in the window that does it).
    /// </summary>
    public interface ISelectSingerMgr
    {
        /// <summary>
        /// The id of the picked singer, or null when the user picked none; the current singer is
        /// shown as the starting choice.
        /// </summary>
        string SelectSinger(string currentAISingerId);
    }
}
