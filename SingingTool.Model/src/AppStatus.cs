namespace SingingTool.Model
{
    /// <summary>
    /// 声库标注编辑器应用运行时状态
    /// </summary>
    public class AppStatus : IAppStatus
    {
        /// <summary>
        /// Runtime editor state only; it carries no serialization attributes.
        /// </summary>
        private PlaybackStatus _playStatus;

        #region - 属性 -
        /// <summary>
        /// 编辑区面板x坐标轴位置偏移（以pos为单位）
        /// </summary>
        public double EditAreaPosOffset { get; set; }

        /// <summary>
        /// 编辑区面板y坐标轴位置偏移（以key为单位）
        /// </summary>
        public double EditAreaKeyOffset { get; set; }

        /// <summary>
        /// 编辑区面板的宽度（横向能容纳多少个位置）
        /// </summary>
        public double EditAreaWidthInPos { get; set; }

        /// <summary>
        /// 编辑区面板的高度（纵向能容纳多少个按键）
        /// </summary>
        public double EditAreaHeightInKey { get; set; }

        /// <summary>
        /// edit窗口水平方向缩放级别
        /// </summary>
        public int EditWinHorizontalZoomLevel { get; set; }

        /// <summary>
        /// edit窗口垂直方向缩放级别
        /// </summary>
        public int EditWinVerticalZoomLevel { get; set; }

        /// <summary>
        /// 轨道面板x坐标轴位置偏移（以pos为单位）
        /// </summary>
        public double TrackAreaPosOffset { get; set; }

        /// <summary>
        /// 轨道面板y坐标轴位置偏移（以channel为单位）
        /// </summary>
        public double TrackAreaChannelOffset { get; set; }

        /// <summary>
        /// 轨道面板的宽度（横向能容纳多少个位置）
        /// </summary>
        public double TrackAreaWidthInPos { get; set; }

        /// <summary>
        /// 轨道面板的高度（纵向能容纳多少个通道）
        /// </summary>
        public double TrackAreaHeightInChannel { get; set; }

        /// <summary>
        /// track窗口水平方向缩放级别
        /// </summary>
        public int TrackWinHorizontalZoomLevel { get; set; }
        /// <summary>
        /// trac窗口垂直方向缩放级别
        /// </summary>
        public int TrackWinVerticalZoomLevel { get; set; }

        /// <summary>
        /// 音符动作面板发音光标当前位置
        /// </summary>
        public double PlayCursorPos { get; set; }

        /// <summary>
        /// 表示编辑器当前的工作模式
        /// </summary>
        public EditMode EditMode { get; set; }

        /// <summary>
        /// 表示当面工具的类型
        /// </summary>
        public ToolType ToolType { get; set; }

        /// <summary>
        /// 当前音播放状态
        /// </summary>
        public PlaybackStatus PlaybackStatus { get => _playStatus; set => _playStatus = value; }
        /// <summary>
        /// 编辑器当前编辑曲线的类型
        /// </summary>
        public ParamType EditParamType { get; set; }
        /// <summary>
        /// 编辑器当前预览曲线的类型
        /// </summary>
        public ParamType PreviewParamType { get; set; }
        /// <summary>
        /// 编辑参数曲线时的操作方式
        /// </summary>
        public LineParamInputMode LineParamInputMode { get; set; }

        /// <summary>
        /// 曲谱播放模式;
        /// </summary>
        public PlayMode PlayMode { get; set; }
        #endregion
    }
}
