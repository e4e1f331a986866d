/*
 * Contracts for items that test overlap with another object and carry an overlap flag, either
 * settable or read-only.
 */
namespace SingingTool.Library
{
    public interface IOverlapable
    {
        bool IsOverlapWithOther(object obj);


        bool Overlaped
        {
            get;
            set;
        }
    }

    public interface IReadOnlyOverlapable
    {
        bool Overlaped
        {
            get;
        }
    }
}
