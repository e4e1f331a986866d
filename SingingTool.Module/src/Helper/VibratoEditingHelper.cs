using System.Windows;
using SingingTool.Controller;
using SingingTool.Library;
using SingingTool.Model;
using SingingTool.Module.EditWin.ParamBoard.Pitch.Vibrato;

namespace SingingTool.Helper
{
    /// <summary>
    /// Opens the vibrato dialog over the window once a note's vibrato button has switched the
    /// input to VibratoEditPreview; the dialog closes itself when the input leaves that mode.
    /// </summary>
    public class VibratoEditingHelper
    {
        private readonly Window _owner;

        public VibratoEditingHelper(Window owner)
        {
            _owner = owner;
            AppController.ChangeLineParamInputMode += AppController_ChangeLineParamInputMode;
        }

        /// <summary>
        /// Modeless, so the vibrato can also be dragged on the piano roll while the dialog is open.
        /// </summary>
        private void AppController_ChangeLineParamInputMode(object sender, ToolEventArgs e)
        {
            if (AppController.Instance.AppStatus.LineParamInputMode == LineParamInputMode.VibratoEditPreview)
            {
                new VibratoEditDlg(VibratoParamController.Instance.EditingVibrato)
                {
                    Owner = _owner,
                    WindowStartupLocation = WindowStartupLocation.CenterOwner
                }.Show();
            }
        }
    }
}
