using SingingTool.Library.UI;

namespace SingingTool.Module.Play
{
    /// <summary>
    /// The window whose scale and scroll the play views (play tag, range flags, play line) follow.
    /// </summary>
    public interface IPlayViewOwner : IScrollZoomInfoProvider
    {
    }
}
