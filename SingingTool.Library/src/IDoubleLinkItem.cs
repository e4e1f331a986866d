/*
 * Contracts for items linked to a previous and a next item of type T, one with setters and one
 * read-only.
 */
namespace SingingTool.Library
{
    public interface IDoubleLinkItem<T>
    {
        T PrevItem
        {
            get;
            set;
        }

        T NextItem
        {
            get;
            set;
        }
    }

    public interface IReadOnlyDoubleLinkItem<T>
    {
        T ReadOnlyPrevItem
        {
            get;
        }

        T ReadOnlyNextItem
        {
            get;
        }
    }
}
