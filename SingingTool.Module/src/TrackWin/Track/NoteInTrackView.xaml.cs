/*
 * A user control for a note in the track that can be bound to hashed data and can repaint its
 * border with a theme colour given as a colour string.
 */
using System.Windows.Controls;
using System.Windows.Media;

using SingingTool.Controller;
using SingingTool.Library;
using SingingTool.Library.UI;

namespace SingingTool.Module.TrackWin.Track
{
    public partial class NoteInTrackView : UserControl, IBindDataView
    {
        /// <summary>
        /// Static, so one converter is shared by every instance.
        /// </summary>
        static BrushConverter _brushConverter = new BrushConverter();

        string _prevColorCode = string.Empty;

        public NoteInTrackView()
        {
            InitializeComponent();
        }
        
        #region IBindDataView
        public IUniqueHashDataProvider BindingData { get; set; }
        public MD5Data DataUniqueHashValue { get; set; }

        /// <summary>
        /// Both binding hooks are empty.
        /// </summary>
        public void OnBindingData()
        {
        }
        public void OnUnbindingData()
        {
        }
        #endregion IBindDataView

        /// <summary>
        /// The colour string is converted by BrushConverter; the brush is replaced only when the
        /// code differs from _prevColorCode.
        /// </summary>
        public void UpdateThemeColor(string colorCode)
        {
            // 目前只有主题色一种，就是当前唱的歌的颜色
            if (!_prevColorCode.Equals(colorCode))
            {
                noteBorder.Background = _brushConverter.ConvertFromString(colorCode) as Brush;
            }
        }

    }
}
