/*
 * Names the startup choices made when the main window has loaded.
 */
namespace SingingTool
{
    enum ActionWhenWinLoaded
    {
        NewUserGuidance,        // 显示新用户教程
        OpenProjectFromParam,   // 打开参数中指定的工程
        ShowInitWin,            // 显示启动窗口
    }
}
