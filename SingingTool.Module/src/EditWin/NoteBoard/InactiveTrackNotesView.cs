/*
 * Paints the notes of every singing track except the active one as thin bars, so the notes of
 * other tracks show behind the board being edited. Each bar is drawn in the singer's theme color
 * with a semi-transparent black layer over it. A set of static controller events covers model,
 * track, singer, zoom, scroll and refresh changes, and each one only invalidates the view so that
 * OnRender redraws from current state. Geometry comes from the app status for the horizontal and
 * key offsets and from the scroll/zoom provider for pixels per unit.
 */
using SingingTool.Const;
using SingingTool.Controller;
using SingingTool.Library;
using SingingTool.Library.UI;
using SingingTool.Model;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace SingingTool.Module.EditWin.NoteBoard
{
    //アクティブでないトラックの音符を描画するView

    public class InactiveTrackNotesView : FrameworkElement
    {

        /// <summary>
        /// Supplies the pixels-per-key and pixels-per-position scales used to turn note data into
        /// pixels.
        /// </summary>
        private IScrollZoomInfoProvider ScrollZoomInfoProvider = EditWinScrollZoomInfoProvider.Instance;//編集エリア位置・ズーム情報 プロバイダー
        /// <summary>
        /// Parses the theme color string into a new brush for each track on each render.
        /// </summary>
        private BrushConverter _brushConverter = new BrushConverter();//色文字列変換用



        public InactiveTrackNotesView()
        {
            ClipToBounds = true;

            BaseController.ChangeAppModelEvent += AppController_ChangeAppModelEvent;
            BaseController.ChangeActiveSingTrackEvent += AppController_ChangeActiveSingTrackEvent;
            AppController.RefreshEvent += AppController_RefreshEvent;
            BaseController.ChangeEditAreaEvent += EditWinController_ChangeEditAreaEvent;
            BaseController.ChangeEditWinZoomEvent += EditWinController_ChangeEditWinZoomEvent;
            TrackWinController.ChangeSingingTrackAISingerEvent += TrackWinController_ChangeSingingTrackAISingerEvent;
            TrackWinController.ChangeTrackEvent += TrackWinController_ChangeTrackEvent;

        }

        private void TrackWinController_ChangeTrackEvent(object sender, ToolEventArgs e)
        {
            InvalidateVisual();
        }

        private void TrackWinController_ChangeSingingTrackAISingerEvent(object sender, ToolEventArgs e)
        {
            InvalidateVisual();
        }

        private void EditWinController_ChangeEditWinZoomEvent(object sender, ToolEventArgs e)
        {
            InvalidateVisual();
        }

        private void EditWinController_ChangeEditAreaEvent(object sender, ToolEventArgs e)
        {
            InvalidateVisual();
        }

        private void AppController_RefreshEvent(object sender, ToolEventArgs e)
        {
            InvalidateVisual();
        }

        private void AppController_ChangeActiveSingTrackEvent(object sender, ToolEventArgs e)
        {
            InvalidateVisual();
        }

        private void AppController_ChangeAppModelEvent(object sender, ToolEventArgs e)
        {
            InvalidateVisual();
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            base.OnRender(drawingContext);


            // Nothing is drawn when there is no active singing track, even if other tracks exist.
            if (EditWinController.Instance.GetActiveSingingTrack() != null)
            {
                ISingingTrack activetrk = EditWinController.Instance.GetActiveSingingTrack();
                foreach (ITrack trk in EditWinController.Instance.AppModel.ReadOnlyTrackList)
                {
                    // Non-singing tracks are skipped.
                    if (trk != activetrk && trk is ISingingTrack)
                    {
                        RenderTrackNotes(trk as ISingingTrack, drawingContext);

                    }

                }
            }

        }

        private void RenderTrackNotes(ISingingTrack trk, DrawingContext dc)
        {
            string themeColorCode = TrackWinController.Instance.GetSingerThemeColorCode(trk);
            Brush themeColorBrush = (Brush)_brushConverter.ConvertFromString(themeColorCode);

            IAppStatus appstat = EditWinController.Instance.AppStatus;

            // The visible window runs in position units from the edit area offset to offset plus
            // width. Only notes that overlap it are drawn.
            double editLeftBoundPos = appstat.EditAreaPosOffset;
            double editRightBoundPos = editLeftBoundPos + appstat.EditAreaWidthInPos;
            double verticalKeyOffset = appstat.EditAreaKeyOffset;


            double pixPerKey = ScrollZoomInfoProvider.CurrentVerticalPixPerUnit();
            double pixPerPos = ScrollZoomInfoProvider.CurrentHorizontalPixPerUnit();


            foreach (INote note in trk.ReadOnlyNoteList)
            {

                // A note that ends before the window starts is skipped, while one that only partly
                // overlaps is still drawn and then clipped by ClipToBounds.
                if (note.StartPos + note.WidthPos < editLeftBoundPos)
                {
                    continue;
                }
                // The loop stops at the first note that starts past the window, so it relies on
                // ReadOnlyNoteList being ordered by StartPos.
                if (note.StartPos > editRightBoundPos)
                {
                    return;
                }

                RenderNote(themeColorBrush, note, pixPerKey, pixPerPos, editLeftBoundPos, verticalKeyOffset, dc);

            }
        }

        private void RenderNote(Brush themeColorBrush, INote note,double pixPerKey, double pixPerPos, double leftBoundPos, double verticalKeyOffset, DrawingContext dc)
        {
            // Bar thickness in pixels, fixed whatever the vertical zoom.
            double height = 3;

            Rect rect = new Rect();
            // Example: with StartPos 480, a left bound of 400 and 0.1 px per position, X = 8 px.
            rect.X = (note.StartPos - leftBoundPos) * pixPerPos;
            rect.Width = note.WidthPos * pixPerPos;
            // Centres the bar in its key row. With 12 px per key, the bar starts (12 - 3) * 0.5 =
            // 4.5 px below the top of the row.
            rect.Y = CalcNoteYforKeyIndex(note.KeyIndex,pixPerKey, verticalKeyOffset) + (pixPerKey - height) * 0.5;
            rect.Height = height;

            dc.DrawRectangle(themeColorBrush, null, rect);
            // Opaque black at 40% opacity, drawn on top of the same rectangle, darkens the theme
            // color.
            dc.DrawRectangle(_blackMaskBrush, null, rect);

        }

        private double CalcNoteYforKeyIndex(int keyIndex,double pixPerKey, double verticalKeyOffset)
        {
            // Row 0 is VisibleTopPianoKeyIndex minus the scroll offset, and each key lower moves
            // down by pixPerKey. A key one below that row gets Y = pixPerKey.
            return pixPerKey * (ToolConstValues.VisibleTopPianoKeyIndex - keyIndex - verticalKeyOffset);
        }


        private Brush _blackMaskBrush = new SolidColorBrush(Color.FromArgb(255, 0, 0, 0)) { Opacity = 0.4 };
    }




}
