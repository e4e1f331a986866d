/*
 * Shared track contract in which volume, pan, mute, solo and name are all settable, unlike the
 * get-only members elsewhere here.
 */
using SingingTool.Library;
using SingingTool.Library.UI;


namespace SingingTool.Model
{
    public interface ITrack: IReadOnlySelectable ,IUniqueHashDataProvider
    {
        double Volume { get; set; }
        double Pan { get; set; }
        bool Mute { get; set; }
        string Name { get; set; }
        bool Solo { get; set; }
    }



}
