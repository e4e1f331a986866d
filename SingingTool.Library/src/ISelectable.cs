/*
 * Contract for an item whose selection flag can be read and set.
 */
namespace SingingTool.Library
{
    public interface ISelectable
    {
        bool Selected
        {
            get;
            set;
        }
    }
}
