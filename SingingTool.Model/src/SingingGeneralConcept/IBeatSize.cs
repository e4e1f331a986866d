/*
 * Read-only pair of integers X and Y that together form a beat size.
 */
namespace SingingTool.Model.SingingGeneralConcept
{
    public interface IBeatSize
    {
        int X { get; }
        int Y { get; }
    }
}
