namespace SingingTool.Controller.Interface
{
    /// <summary>
    /// Shows the user a warning (App hands in the window that does it).
    /// </summary>
    public interface IWarningMessageMgr
    {
        void ShowWarning(string message);
    }
}
