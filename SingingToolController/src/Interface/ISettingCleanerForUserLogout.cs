namespace SingingTool.Controller.Interface
{
    /// <summary>
    /// Clears what the sign-in left in the views (App hands it in).
    /// </summary>
    public interface ISettingCleanerForUserLogout
    {
        void CleanSettings();
    }
}
