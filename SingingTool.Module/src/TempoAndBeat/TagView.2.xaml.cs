/*
 * Declares owners that lay out moving tag views on a canvas they supply, and owners that report
 * pixels per position and the quantize step.
 */
using System.Windows;
using System.Windows.Controls;


namespace SingingTool.Module.TempoAndBeat
{
    internal interface IMovingTagsOwner
    {
        void LayoutMovingTagIndicators(System.Collections.Generic.IReadOnlyList<TagView> tagIndicatorList);
        Canvas CanvasToPlaceTagIndicators();
    }
    public interface ITempoBeatViewOwner
    {
        double GetPixPerPos();
        int GetQuantizePos();
    }
}
