/*
 * Converts between pixels on the editing canvas and note positions for vibrato editing. The three
 * offset methods divide a pixel drag by the horizontal pixels per position unit and pass the
 * result to OffsetVibratoRange. The two rect methods map positions and key rows into visible-area
 * pixels from the provider's zoom and scroll offsets. Rows count down from
 * VisibleTopPianoKeyIndex, so higher keys get smaller y.
 */
using System;
using System.Windows;
using SingingTool.Const;
using SingingTool.Library.UI;
using SingingTool.Model;

namespace SingingTool.Controller
{
    public partial class VibratoParamController
    {
        public void OffsetVibratoStartAndEndPoint(double offsetPix, IScrollZoomInfoProvider info)
        {
            // At 4 pixels per unit, a 120-pixel drag is a 30-unit offset. It is applied to the
            // range recorded when the drag started, so RecordStartVibratoRangeInfo must run first.
            OffsetVibratoRange(offsetPix / info.CurrentHorizontalPixPerUnit(), true, true);
        }

        public void OffsetVibratoStartPoint(double offsetPix, IScrollZoomInfoProvider info)
        {
            OffsetVibratoRange(offsetPix / info.CurrentHorizontalPixPerUnit(), true, false);
        }

        public void OffsetVibratoEndPoint(double offsetPix, IScrollZoomInfoProvider info)
        {
            OffsetVibratoRange(offsetPix / info.CurrentHorizontalPixPerUnit(), false, true);
        }

        /// <summary>
        /// The note's box in visible-area pixels; empty for no note.
        /// </summary>
        public Rect GetBackAreaRectForNote(INote note, IScrollZoomInfoProvider info)
        {
            if (note == null)
            {
                return Rect.Empty;
            }
            double pixPerPos = info.CurrentHorizontalPixPerUnit();
            double pixPerKey = info.CurrentVerticalPixPerUnit();
            // A key one below VisibleTopPianoKeyIndex, with no vertical scroll, starts one row
            // height down.
            return new Rect((note.StartPos - info.CurrentHorizontalOffsetUnit) * pixPerPos,
                (ToolConstValues.VisibleTopPianoKeyIndex - note.KeyIndex - info.CurrentVerticalOffsetUnit) * pixPerKey,
                note.WidthPos * pixPerPos, pixPerKey);
        }

        /// <summary>
        /// The range of the anchor note's vibrato in visible-area pixels, as high as its largest
        /// swing either way around the key (at least the key's row); empty when nothing is edited.
        /// </summary>
        public Rect GetBackAreaRectForVibratoLine(IScrollZoomInfoProvider info)
        {
            if (_anchorNote == null)
            {
                return Rect.Empty;
            }
            double pixPerPos = info.CurrentHorizontalPixPerUnit();
            double pixPerKey = info.CurrentVerticalPixPerUnit();
            GetRangePos(_anchorNote, _range, out int startPos, out int endPos);
            int maxAmp = 0;
            // Begin is included and End is not.
            for (var node = EditingVibrato.AmpLine.Begin; node != EditingVibrato.AmpLine.End; node = node.Next)
            {
                maxAmp = Math.Max(maxAmp, node.Value.Value);
            }
            // The largest curve value is scaled to pitch and then to key rows. The 0.5 floor keeps
            // the box at least one row tall.
            double swingPix = Math.Max(0.5, (double)maxAmp * MaxAmplitude / VibratoStyle.MaxValue / ToolConstValues.PitchSizePerKey) * pixPerKey;
            // The +0.5 puts the swing's centre in the middle of the key's row.
            double centerY = (ToolConstValues.VisibleTopPianoKeyIndex - _anchorNote.KeyIndex + 0.5 - info.CurrentVerticalOffsetUnit) * pixPerKey;
            return new Rect((startPos - info.CurrentHorizontalOffsetUnit) * pixPerPos, centerY - swingPix, (endPos - startPos) * pixPerPos, 2 * swingPix);
        }
    }
}
