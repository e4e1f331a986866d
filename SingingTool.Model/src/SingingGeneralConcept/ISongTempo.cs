/*
 * A selectable tempo at an integer position, with IsEqual for comparing it against another tempo.
 */
using SingingTool.Library;


namespace SingingTool.Model.SingingGeneralConcept
{
    public interface ISongTempo : IReadOnlySelectable
    {
        int Pos { get; }
        int Tempo { get; }
        bool IsEqual(ISongTempo t1);

    }
}
