/*
 * All controllers derive from this class and share its static fields, so each singleton sees one
 * project, one editor status and one active track. The project is created on first read and
 * replaced through SetAppModel. SetAppModel also hands it to Model.AppModel.SetCurrentAppModel, so
 * model-side code holds the same object. The active track is cached and checked against the track
 * list on each read, falling back to the first singing track.
 */
using System;
using System.Linq;
using SingingTool.Const;
using SingingTool.Library;
using SingingTool.Library.RedoUndo;
using SingingTool.Model;

namespace SingingTool.Controller
{
    /// <summary>
    /// Holds the one current project, settings and editor state that every controller shares, and
    /// the static events that tell the views about changes of them.
    /// </summary>
    public abstract class BaseController
    {
        private static AppModel _appModel;
        /// <summary>
        /// Created once with the default zooms. It is readonly and SetAppModel does not touch it,
        /// so zoom, tool and modes carry over a project change.
        /// </summary>
        private static readonly AppStatus _appStatus = new AppStatus()
        {
            EditWinHorizontalZoomLevel = ToolConstValues.DefaultEditWinHorizontalZoolLevel,
            EditWinVerticalZoomLevel = ToolConstValues.DefaultEditWinVerticalZoolLevel,
            TrackWinHorizontalZoomLevel = ToolConstValues.DefaultTrackWinHorizontalZoolLevel,
            TrackWinVerticalZoomLevel = ToolConstValues.DefaultTrackWinVerticalZoolLevel,
            EditParamType = ParamType.Pitch,
            PreviewParamType = ParamType.None,
        };
        /// <summary>
        /// May go stale when its track leaves the list; GetActiveSingingTrack checks it before use.
        /// </summary>
        private static ISingingTrack _activeSingingTrack;

        /// <summary>
        /// Static, so a handler attached through any controller hears changes made by every
        /// controller. The payloads are fixed tags, except the active-track event, which carries
        /// the track or null.
        /// </summary>
        public static event EventHandler<ToolEventArgs> ChangeAppModelEvent;
        public static event EventHandler<ToolEventArgs> ChangeActiveSingTrackEvent;
        public static event EventHandler<ToolEventArgs> ChangeEditAreaEvent;
        public static event EventHandler<ToolEventArgs> ChangeEditWinZoomEvent;
        public static event EventHandler<ToolEventArgs> QuantizeChangeEvent;

        protected BaseController()
        {
        }

        public IAppModel AppModel => CurrentAppModel;

        public IAppConfig AppConfig => Model.AppConfig.Default;

        public IAppStatus AppStatus => _appStatus;

        /// <summary>
        /// The project being edited; an empty default project until one is set.
        /// </summary>
        protected static AppModel CurrentAppModel
        {
            get
            {
                // The lazily made empty project is registered with the model side too, as
                // SetAppModel does.
                if (_appModel == null)
                {
                    _appModel = new AppModel();
                    Model.AppModel.SetCurrentAppModel(_appModel);
                }
                return _appModel;
            }
        }

        protected static AppStatus CurrentAppStatus => _appStatus;

        public ISingingTrack GetActiveSingingTrack()
        {
            // A track no longer in the list falls back to the first singing track, or to null if
            // there is none; this fallback raises no ChangeActiveSingTrackEvent.
            if (_activeSingingTrack != null && CurrentAppModel.TrackList.Contains(_activeSingingTrack))
            {
                return _activeSingingTrack;
            }
            _activeSingingTrack = CurrentAppModel.TrackList.OfType<ISingingTrack>().FirstOrDefault();
            return _activeSingingTrack;
        }

        protected void SetActiveSingingTrack(ISingingTrack track)
        {
            // The same reference raises no event; null is accepted and announced like any track.
            if (ReferenceEquals(_activeSingingTrack, track))
            {
                return;
            }
            _activeSingingTrack = track;
            RaiseActiveSingTrackChanged();
        }

        /// <summary>
        /// Replaces the current project as New does: the previous project's file is released, the
        /// history emptied and on its save point; the first singing track becomes active, and
        /// accompaniment read from a file (opened or recovered) gets its sound again.
        /// </summary>
        protected void SetAppModel(AppModel model)
        {
            AppModel old = CurrentAppModel;
            // Setting the same model again keeps its file stream open; only a replaced project
            // releases its file.
            if (!ReferenceEquals(old, model))
            {
                old.ProjectFileStream?.Dispose();
                old.ProjectFileStream = null;
            }
            HistoryMgr.Instance.Clear();
            HistoryMgr.Instance.SetSavePoint();
            // Runs while CurrentAppModel is still the old project, so the new model's path is
            // passed in for the reload.
            foreach (InstrumentTrack track in model.TrackList.OfType<InstrumentTrack>().Where(t => t.WaveByteBuf == null))
            {
                InstrumentController.ReloadSound(track, model.ProjectFilePath);
            }
            // The new model is installed before the events, so handlers read the new project; the
            // model event comes before the active-track event.
            _appModel = model;
            Model.AppModel.SetCurrentAppModel(model);
            _activeSingingTrack = model.TrackList.OfType<ISingingTrack>().FirstOrDefault();
            RaiseAppModelChanged();
            RaiseActiveSingTrackChanged();
        }

        protected void RaiseAppModelChanged()
        {
            ChangeAppModelEvent?.Invoke(this, new ToolEventArgs("app_model_changed"));
        }

        protected void RaiseActiveSingTrackChanged()
        {
            ChangeActiveSingTrackEvent?.Invoke(this, new ToolEventArgs(_activeSingingTrack));
        }

        protected void RaiseEditAreaChanged()
        {
            ChangeEditAreaEvent?.Invoke(this, new ToolEventArgs("edit_area_changed"));
        }

        protected void RaiseEditWinZoomChanged()
        {
            ChangeEditWinZoomEvent?.Invoke(this, new ToolEventArgs("edit_win_zoom_changed"));
        }

        protected void RaiseQuantizeChanged()
        {
            QuantizeChangeEvent?.Invoke(this, new ToolEventArgs("quantize_changed"));
        }
    }
}
