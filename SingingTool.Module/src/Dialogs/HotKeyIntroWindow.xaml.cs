/*
 * Shows the keyboard and mouse shortcuts. The constructor builds a fixed list of entries, stores
 * it as a window resource under the key HotKeyDataSource, and then loads the XAML. The entries are
 * display text only; nothing here registers or handles the keys.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace SingingTool.Module.Dialogs
{
    /// <summary>
    /// 快捷键说明窗口
    /// </summary>
    public partial class HotKeyIntroWindow : Window
    {
        /// <summary>
        /// The entries are rebuilt each time a window is constructed; nothing is shared between
        /// instances.
        /// </summary>
        public HotKeyIntroWindow()
        {
            // Each entry takes a category, an action description and the key text, in that order.
            // Entries of the same category are kept together, so list order matches the grouping a
            // maintainer sees. The key text is a free-form display string, including arrows and
            // mouse-wheel combinations, and is never parsed. To add a shortcut to the help, add a
            // line here; the window's markup needs no change for a new entry.
            IList<HotKeyIntroViewModel> lst = new List<HotKeyIntroViewModel>() {
                HotKeyIntroViewModel.BuildHotKeyIntroViewModel("文件","新建工程","Ctrl+N"),
                HotKeyIntroViewModel.BuildHotKeyIntroViewModel("文件","打开工程","Ctrl+O"),
                HotKeyIntroViewModel.BuildHotKeyIntroViewModel("文件","保存工程","Ctrl+S"),
                HotKeyIntroViewModel.BuildHotKeyIntroViewModel("文件","工程另存为","Ctrl+Shift+S"),
                HotKeyIntroViewModel.BuildHotKeyIntroViewModel("编辑","撤销","Ctrl+Z"),
                HotKeyIntroViewModel.BuildHotKeyIntroViewModel("编辑","重做","Ctrl+Y"),
                HotKeyIntroViewModel.BuildHotKeyIntroViewModel("编辑","全选","Ctrl+A"),
                HotKeyIntroViewModel.BuildHotKeyIntroViewModel("编辑","剪切","Ctrl+X"),
                HotKeyIntroViewModel.BuildHotKeyIntroViewModel("编辑","复制","Ctrl+C"),
                HotKeyIntroViewModel.BuildHotKeyIntroViewModel("编辑","粘贴","Ctrl+V"),
                HotKeyIntroViewModel.BuildHotKeyIntroViewModel("编辑","删除","Delete"),
                HotKeyIntroViewModel.BuildHotKeyIntroViewModel("编辑","光标切换为画笔","F1"),
                HotKeyIntroViewModel.BuildHotKeyIntroViewModel("编辑","光标切换为鼠标","F2"),
                HotKeyIntroViewModel.BuildHotKeyIntroViewModel("编辑","光标切换为橡皮","F3"),
                HotKeyIntroViewModel.BuildHotKeyIntroViewModel("编辑","把选中的音符上移一格","↑"),
                HotKeyIntroViewModel.BuildHotKeyIntroViewModel("编辑","把选中的音符下移一格","↓"),
                HotKeyIntroViewModel.BuildHotKeyIntroViewModel("编辑","把选中的音符左移一格","←"),
                HotKeyIntroViewModel.BuildHotKeyIntroViewModel("编辑","把选中的音符右移一格","→"),
                HotKeyIntroViewModel.BuildHotKeyIntroViewModel("编辑","页面左右滚动","Shift+鼠标滚轮"),
                HotKeyIntroViewModel.BuildHotKeyIntroViewModel("编辑","页面小节宽度改变","Ctrl+鼠标滚轮"),
                HotKeyIntroViewModel.BuildHotKeyIntroViewModel("编辑","页面小节高度改变","Ctrl+Shift+鼠标滚轮"),
                HotKeyIntroViewModel.BuildHotKeyIntroViewModel("编辑","插入换气","Ctrl+B"),
                HotKeyIntroViewModel.BuildHotKeyIntroViewModel("编辑","一键自动插入换气","Ctrl+Alt+B"),
                HotKeyIntroViewModel.BuildHotKeyIntroViewModel("编辑","插入停顿","Ctrl+P"),
                HotKeyIntroViewModel.BuildHotKeyIntroViewModel("编辑","从当前位置编辑歌词","Ctrl+L"),
                HotKeyIntroViewModel.BuildHotKeyIntroViewModel("编辑","编辑全部歌词","Ctrl+Shift+L"),
                HotKeyIntroViewModel.BuildHotKeyIntroViewModel("编辑","从选中音符向前全选","Shift+←"),
                HotKeyIntroViewModel.BuildHotKeyIntroViewModel("编辑","从选中音符向后全选","Shift+→"),
                HotKeyIntroViewModel.BuildHotKeyIntroViewModel("编辑","选中音符升高八度","Shift+↑"),
                HotKeyIntroViewModel.BuildHotKeyIntroViewModel("编辑","选中音符降低八度","Shift+↓"),
                HotKeyIntroViewModel.BuildHotKeyIntroViewModel("编辑","删除选中音符的停顿/换气","Ctrl+D"),
                HotKeyIntroViewModel.BuildHotKeyIntroViewModel("播放控制","播放/暂停","Space"),
                HotKeyIntroViewModel.BuildHotKeyIntroViewModel("播放控制","停止","Esc"),
                HotKeyIntroViewModel.BuildHotKeyIntroViewModel("模式切换","切换人声和钢琴"," Shift+W"),
                HotKeyIntroViewModel.BuildHotKeyIntroViewModel("模式切换","切换乐谱/参数模式","Shift+S"),
            };
            // The key must exist before the markup loads, because a StaticResource reference is
            // resolved during InitializeComponent and would not find a key that is added
            // afterwards.
            this.Resources.Add("HotKeyDataSource", lst);
            // Loads the window's markup; the resource added on the previous line is already
            // available to it at this point.
            InitializeComponent();
        }
    }
}
