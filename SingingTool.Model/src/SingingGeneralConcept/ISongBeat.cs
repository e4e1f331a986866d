/*
 * A selectable beat entry tied to a bar index, carrying its beat size.
 */
using SingingTool.Library;


namespace SingingTool.Model.SingingGeneralConcept
{
  
    public interface ISongBeat : IReadOnlySelectable
    {
        int BarIndex { get; }
        IBeatSize BeatSize { get;}
    }

}
