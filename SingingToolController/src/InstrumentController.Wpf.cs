/*
 * Wraps the InstrumentController drag-shift, left-edge and width calculations for a WPF view,
 * reading the current horizontal pixels-per-pos scale from the scroll/zoom provider so each result
 * follows the view's present zoom.
 */
using SingingTool.Library.UI;
using SingingTool.Model;

namespace SingingTool.Controller
{
    public partial class InstrumentController
    {
        public void CalcInstrumentMovingDeltaPos(double offsetPix, IInstrumentTrack track, IScrollZoomInfoProvider provider)
        {
            // The drag offset in pixels is divided by this scale and then snapped to the quantize
            // grid.
            CalcInstrumentMovingDeltaPos(offsetPix, track, provider.CurrentHorizontalPixPerUnit());
        }

        public double CalcLeftInPix(IInstrumentTrack track, IScrollZoomInfoProvider provider)
        {
            return CalcLeftInPix(track, provider.CurrentHorizontalPixPerUnit());
        }

        public double CalcWidthInPix(IInstrumentTrack track, IScrollZoomInfoProvider provider)
        {
            return CalcWidthInPix(track, provider.CurrentHorizontalPixPerUnit());
        }
    }
}
