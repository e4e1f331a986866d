namespace SingingTool.Controller.Interface
{
    /// <summary>
    /// Shows the sign-in and sign-out windows (App hands in the one that does it); the sign-in
    /// window stores the account's token and expiry in AccountConfig.
    /// </summary>
    public interface ILoginWinMgr
    {
        void ShowLoginWindow();

        void ShowLogoutWindow();
    }
}
