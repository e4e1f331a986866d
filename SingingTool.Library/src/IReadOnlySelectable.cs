/*
 * Read-only view of an item's selection flag, with no setter.
 */
namespace SingingTool.Library
{
    public interface IReadOnlySelectable
    {
        bool Selected
        {
            get;
        }
    }
}
